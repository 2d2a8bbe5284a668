/*
 * Base user control for option pages that loads an icon image by resource name and carries two
 * title strings. If the resource lookup returns null, the name is logged as a GUI error and the
 * control is still built.
 */
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using Galrotro.Resources;

namespace Galrotro.View.Options {
    public class UserControlBase : System.Windows.Forms.UserControl {
        protected Image iconImage;
        protected Point headerLocation = new Point(14, 3);

        public UserControlBase() {
        }

        internal UserControlBase(string image) {
            iconImage = (Image)Images.ResourceManager.GetObject(image);
            if (iconImage == null) {
                Galrotro.LogEngine.Logger.GetLogger(Base.Contracts.CommonStrings.GuiLoggerName, Base.Contracts.CommonStrings.GuiLoggerId).Log(
                 TraceLevel.Error, "UserControlBase: " + image);
            }
        }
        public string OptionsTitle { get; set; }

        public string OptionsFirstTitle { get; set; }
    }
}
