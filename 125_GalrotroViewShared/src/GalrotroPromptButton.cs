/*
 * Sets up a button that passes two connect images to the base constructor, then gives it small
 * bold white text with no vertical text offset, plus its own images for the hover and pressed
 * states.
 */
using System.Drawing;

namespace Galrotro.View.Shared
{
    public class GalrotroPromptButton : GalrotroButton
    {
        public GalrotroPromptButton() : base(Resources.Images.Connect_button_active_147x31, Resources.Images.Connect_button_inactive_147x31)
        {
            this.Initialize();
        }

        private void Initialize()
        {
            this.Font           = Appearance.Fonts.SmallBold;
            this.ForeColor      = Color.White;
            this.Visible        = true;
            this.TextOffsetY    = 0;
            
            this.HoverImage     = Resources.Images.Connect_button_mouse_over_147x31;
            this.PressedImage   = Resources.Images.Connect_button_mouse_down_147x31;
        }
    }
}
