/*
 * Exposes a custom view tool through IToolAdapter so the button instance manager can show or hide
 * it and replace its label text; SetCaption changes only the label, not the image tooltip.
 */
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.Gui.View.Prepay
{
    internal class CustomViewToolAdapter : IToolAdapter
    {
        private readonly CustomViewTool customViewTool;

        internal CustomViewToolAdapter(CustomViewTool customViewTool)
        {
            this.customViewTool = customViewTool;
        }

        public void SetVisible(bool visible)
        {
            customViewTool.Visible = visible;
        }

        public void SetCaption(string caption)
        {
            customViewTool.Label.Text = caption;
        }
    }
}
