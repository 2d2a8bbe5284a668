/*
 * A fixed-height panel that holds a drop-down menu filling it, with the button text mirrored into
 * a tooltip. Items can be added as plain text, as text with an image, or as tool items, and all go
 * straight to the drop-down menu. The drop-down's selection event is raised again as
 * SelectedItemClicked, with this button as sender. The constructor stores the tooltip model before
 * building the drop-down, which Text and every add method rely on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinEditors;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
    public class MenuButton : Panel
    {
        private readonly IManagedToolTipLogicModel managedToolTip;

        private DropDownMenu dropDownMenu;

        /// <summary>
        /// Backing delegate for the explicit event accessors, so the drop-down handler can read and
        /// invoke it directly.
        /// </summary>
        private Action<MenuButton, string> selectedItemClicked;

        public event Action<MenuButton, string> SelectedItemClicked
        {
            add { selectedItemClicked += value; }
            remove { selectedItemClicked -= value; }
        }

        public Image Image { get; set; }

        public string Text
        {
            get { return dropDownMenu.Text; }
            set
            {
                dropDownMenu.Text = value;
                // Setting Text also sets the tooltip to the same string, so the tooltip model must
                // not be null.
                managedToolTip.SetToolTip(dropDownMenu, value);
            }
        }

        public MenuButton(IManagedToolTipLogicModel managedToolTip)
        {
            this.managedToolTip = managedToolTip;
            InitializeComponent();
        }

        public void AddItem(string text)
        {
            // Null or empty text adds nothing; otherwise the button's own Image, which may be
            // null, becomes the item image.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            AddItem(text, Image);
        }

        public void AddItem(string text, Image image)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            var menuItem = new ToolStripMenuItem(text);
            
            menuItem.TextImageRelation = TextImageRelation.Overlay;
            // Display style depends on the image argument, so an item image is shown even while
            // the button has none.
            menuItem.DisplayStyle = image == null ? ToolStripItemDisplayStyle.Text : ToolStripItemDisplayStyle.ImageAndText;
            menuItem.BackColor = Color.Transparent;
            menuItem.ImageTransparentColor = Color.Transparent;
            menuItem.Image = image == null ? null : image;
            menuItem.ImageScaling = ToolStripItemImageScaling.SizeToFit;

            menuItem.ImageAlign = ContentAlignment.MiddleLeft;
            menuItem.TextAlign = ContentAlignment.MiddleLeft;
            
            dropDownMenu.AddMenuItem(menuItem);
        }

        public void AddItem(IMenuItemTool menuToolItem)
        {
            if (menuToolItem == null)
            {
                return;
            }

            dropDownMenu.AddMenuItem(menuToolItem);
        }

        public void AddItems(IEnumerable<IMenuItemTool> menuItems)
        {
            if (menuItems == null)
            {
                return;
            }

            dropDownMenu.AddMenuItems(menuItems);
        }

        public int ClearMenu()
        {
            return dropDownMenu.ClearMenu();
        }

        private void InitializeDropDownMenu()
        {
            // Sized from the panel minus 2 pixels; InitializeComponent has already set 150x26, so
            // the menu starts at 148x24.
            dropDownMenu = new DropDownMenu
            {
                Appearance =
                {
                    BackColor = Galrotro.View.Shared.Appearance.HoverColor,
                    TextHAlign = Infragistics.Win.HAlign.Left
                },
                HotTrackAppearance = { BackColor = Galrotro.View.Shared.Appearance.HoverColor },
                PressedAppearance = { BackColor = Galrotro.View.Shared.Appearance.PressedColor },
                ForeColor = Galrotro.View.Shared.Appearance.ForeColor,
                Font = Galrotro.View.Shared.Appearance.Fonts.SmallBold,
                AutoSize = false,
                Visible = true,
                Size = new Size(this.Size.Width - 2, this.Size.Height - 2),
                Location = new Point(0,0),
                Anchor = AnchorStyles.Left
            };

            Controls.Add(dropDownMenu);

            // The handler copies the event delegate to a local before the null check, so an
            // unsubscribe cannot null it between the check and the call.
            dropDownMenu.SelectedItemClicked += value =>
            {
                //forward the event
                var action = selectedItemClicked;
                if (action != null)
                {
                    action(this, value);
                }
            };
        }

        /// <summary>
        /// Width may range from 0 to 340 while height is pinned at 26; these sizes must be set
        /// before InitializeDropDownMenu, which reads Size.
        /// </summary>
        private void InitializeComponent()
        {
            Dock = DockStyle.Left;
            Anchor = AnchorStyles.Top;
            Size = new Size(150, 26);
            AutoSize = false;
            MinimumSize = new Size(0, 26);
            MaximumSize = new Size(340, 26);
            ForeColor = Color.Transparent;

            InitializeDropDownMenu();
        }
    }
}
