using System;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Resources;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// The up and down arrows beside an ordered list: a click asks for the selected item to move
    /// one place (MoveSelectedItem); the owner enables each arrow as the item's place allows.
    /// </summary>
    public class UpDownPanel : Panel
    {
        private const int ArrowSpacing = 6;

        private readonly ImageButton upButton;
        private readonly ImageButton downButton;
        public event Action<PriorizationDirection> MoveSelectedItem;

        /// <summary>
        /// The arrows carry no tooltip: the string table holds no text for them.
        /// </summary>
        public UpDownPanel(IManagedToolTipLogicModel managedToolTip)
        {
            upButton = CreateArrow(0, Images.up_button_active_34x28, Images.up_button_mouse_over_34x28, Images.up_button_mouse_down_34x28, Images.up_button_inactive_34x28);
            downButton = CreateArrow(upButton.Bottom + ArrowSpacing, Images.down_button_active_34x28, Images.down_button_mouse_over_34x28, Images.down_button_mouse_down_34x28, Images.down_button_inactive_34x28);
            upButton.LeftMouseButtonClick += (sender, e) => OnMoveSelectedItem(PriorizationDirection.Up);
            downButton.LeftMouseButtonClick += (sender, e) => OnMoveSelectedItem(PriorizationDirection.Down);

            BackColor = Color.Transparent;
            Size = new Size(upButton.Width, downButton.Bottom);
            Controls.Add(upButton);
            Controls.Add(downButton);
        }

        public bool UpEnabled
        {
            get { return upButton.Enabled; }
            set { upButton.Enabled = value; }
        }

        public bool DownEnabled
        {
            get { return downButton.Enabled; }
            set { downButton.Enabled = value; }
        }

        protected virtual void OnMoveSelectedItem(PriorizationDirection direction)
        {
            var handler = MoveSelectedItem;
            if (handler != null)
            {
                handler(direction);
            }
        }

        private static ImageButton CreateArrow(int top, Image image, Image hovering, Image pressed, Image disabled)
        {
            var button = new ImageButton { Location = new Point(0, top), Size = image.Size, Margin = new Padding(0), Enabled = false };
            button.HoveringBehavior.Appearance = new ControlAppearance { Image = image };
            button.HoveringBehavior.HotTrackedAppearance = new ControlAppearance { Image = hovering };
            button.HoveringBehavior.ClickedAppearance = new ControlAppearance { Image = pressed };
            button.HoveringBehavior.DisabledAppearance = new ControlAppearance { Image = disabled };
            return button;
        }
    }
}
