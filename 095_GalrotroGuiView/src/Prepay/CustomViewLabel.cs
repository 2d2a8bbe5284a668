/*
 * Styles a label for a custom view tool from shared appearance settings, with 20-pixel side
 * margins and right-to-left layout under right-to-left UI cultures.
 */
using System.Windows.Forms;
using System.Threading;
using Galrotro.View.Shared;
using Appearance = Galrotro.View.Shared.Appearance;

namespace Galrotro.Gui.View.Prepay
{
    internal class CustomViewLabel : AntiAliasedLabel
    {
        private const int LeftMargin = 20;

        internal CustomViewLabel(string caption)
        {
            InitializeComponent(caption);
        }

        private void InitializeComponent(string caption)
        {
            AutoSize = true;
            Font = Appearance.Fonts.Normal;
	        Text = caption;
	        ForeColor = Appearance.ForeColor;
	        BackColor = Appearance.ControlBackColor;
	        TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
	        Anchor = AnchorStyles.Left;

            Margin = new Padding(LeftMargin, 0, LeftMargin, 0);

	        if (Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft)
	        {
                RightToLeft = RightToLeft.Yes;
            }
        }
    }
}
