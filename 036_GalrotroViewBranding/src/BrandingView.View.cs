/*
 * Implements IView explicitly, so code holding this control as an IView reads and sets the
 * control's own Visible and Enabled.
 */
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Branding
{
    partial class BrandingView : IView
    {
        bool IView.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }
    }
}
