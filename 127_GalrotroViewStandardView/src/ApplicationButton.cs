using System;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Model;

using Galrotro.View.Shared;

namespace Galrotro.View.StandardView
{
    internal sealed class ApplicationButton : ImageButton
    {
        /// <summary>
        /// Width and height in pixels, giving a square button.
        /// </summary>
        private const int ApplicationButtonSize = 48;

        internal IProgram Application { get; private set; }

        // Injected dependency needed to be able to use Manage Tooltip API
        private readonly IManagedToolTipLogicModel managedToolTip;

        #region Events

        internal void SetApplication(IProgram application)
        {
            // A null program resets the button: it is hidden and its tooltip removed, so it stays
            // hidden until the next non-null call.
            if (application == null)
            {
                Application = null;
                Visible = false;
                managedToolTip.RemoveToolTip(this);
                return;
            }

            Application = application;
            HoveringBehavior.Appearance.Image = application.HighResolutionImage;
            managedToolTip.SetToolTip(this, application.Tooltip);
            Visible = true;
            // Forces a repaint so the new icon shows at once when one program replaces another.
            Invalidate();
        }

        /// <summary>
        /// Clicks pass to the base handler only while a program is assigned, so a button whose
        /// program was cleared raises no click even if it is still reachable.
        /// </summary>
        protected override void InvokeLeftMouseButtonClick(EventArgs e)
        {
            if (Application == null)
            {
                return;
            }
            base.InvokeLeftMouseButtonClick(e);
        }
        #endregion

        internal ApplicationButton(IManagedToolTipLogicModel managedToolTip)
        {
            this.managedToolTip = managedToolTip;
            
            Size = new Size(ApplicationButtonSize, ApplicationButtonSize);
            Visible = false;                         // There's no need to show this button until it has an action assigned to it.
            Anchor = AnchorStyles.None;         // It'll act as a button in the tabpage, which is considered to be a container.
            Margin = new Padding(10, 0, 10, 0);
            TabStop = true;
        }
    }
}
