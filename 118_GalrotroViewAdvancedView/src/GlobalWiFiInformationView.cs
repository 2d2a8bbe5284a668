/*
 * Message view that drops the base message header in both constructors and shows the system
 * Information icon, converted to a bitmap, as its image.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.View.AdvancedView
{
    internal sealed class GlobalWiFiInformationView : GlobalWiFiMessageView
    {
        public GlobalWiFiInformationView(string message) : base(message)
        {
            RemoveMessageHeader();
        }

        public GlobalWiFiInformationView(string message, string title) : base(message, title)
        {
            RemoveMessageHeader();
        }

        #region Behavior 
        protected override void DetermineDisplayedImage()
        {
            DisplayImage = SystemIcons.Information.ToBitmap();
        }
        
        #endregion
    }
}
