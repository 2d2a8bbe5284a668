using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// Acts as a custom drop down.
    /// </summary>
    public class DropDownMenu : UltraDropDownButton, IUIElementDrawFilter
    {
        /// <summary>
        /// A drop down menu container generated dynamically.
        /// </summary>
        private readonly PopupMenuContainer container;

        /// <summary>
        /// Raised with the text of a menu item when it is clicked.
        /// </summary>
        public event Action<string> SelectedItemClicked;

        /// <summary>
        /// Gets the text of the first menu item, or an empty string if the
        /// menu holds no items.
        /// </summary>
        public string MenuItemText
        {
            get
            {
                // With no items this gives an empty string rather than throwing on the index.
                if (this.container.Menu.Items.Count < 1)
                    return string.Empty;
                return this.container.Menu.Items[0].Text;
            }
        }

        /// <summary>
        /// Creates an instance of a drop down menu.
        /// </summary>
        public DropDownMenu()
        {
            //Setup user controls properties.
            InitializeComponent();
            //Setup the internal container and object.
            this.container = new PopupMenuContainer();
            // The button opens the generated container as its drop-down, so items added later
            // through the container appear without rebinding.
            this.PopupItem = this.container;
        }

        /// <summary>
        /// Creates a drop down with the specified list of tool strips to add.
        /// </summary>
        /// <param name="menuItems">The menu items to add.</param>
        public DropDownMenu(IEnumerable<IMenuItemTool> menuItems) : this()
        {
            this.container.GenerateMenuStrip(menuItems);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.UseAppStyling = false;
            this.UseOsThemes = DefaultableBoolean.False;
            this.Style = SplitButtonDisplayStyle.DropDownButtonOnly;
            this.ButtonStyle = UIElementButtonStyle.FlatBorderless;
            this.DrawFilter = this;
            this.TabIndex = 0;
            this.Appearance.ForeColorDisabled = System.Drawing.Color.White;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Adds a menu item to the drop down menu.
        /// </summary>
        /// <param name="item">The item to add.</param>
        public void AddMenuItem(ToolStripMenuItem item)
        {
            //Execute the selected item clicked action.
            item.Click += (sender, e) =>
            {
                // Only items added through this overload raise SelectedItemClicked; items added as
                // IMenuItemTool are not wired here.
                if (SelectedItemClicked != null)
                    SelectedItemClicked(item.Text);
            };
            this.container.AddMenuStrip(item);
        }

        /// <summary>
        /// Adds a menu item to the drop down menu.
        /// </summary>
        /// <param name="item">The item to add.</param>
        public void AddMenuItem(IMenuItemTool item)
        {
            this.container.AddMenuStrip(item);
        }

        /// <summary>
        /// A collection of menu items to add to the drop down menu.
        /// </summary>
        /// <param name="menuItems">The items to add.</param>
        public void AddMenuItems(IEnumerable<IMenuItemTool> menuItems)
        {
            //Add the menu items.
            this.container.GenerateMenuStrip(menuItems);
        }

        /// <summary>
        /// Clears the drop down menu.
        /// </summary>
        /// <returns>The number of menu items removed.</returns>
        public int ClearMenu()
        {
            return this.container.ClearMenu();
        }

        /// <summary>
        /// A method invoked that allows for custom drawing on the drop down 
        /// control.
        /// </summary>
        /// <param name="drawPhase">The draw phase being performed.</param>
        /// <param name="drawParams">The parameters to use when performing the custom drawing.</param>
        /// <returns>True if the draw occurred, and false if it did not.</returns>
        public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
        {
            // The exact type is compared, so subclasses of SplitButtonUIElement are drawn
            // normally.
            if (drawParams.Element.GetType() == typeof(SplitButtonUIElement))
            {
                var arrow = Images.Account_Arrow;
                // The arrow sits 3 pixels in from the bottom-right corner; for a 100x30 client
                // area and a 10x6 arrow it lands at (87, 21).
                int verticalOffset = this.ClientRectangle.Bottom - arrow.Size.Height - 3;
                int horizontalOffset = this.ClientRectangle.Right - arrow.Size.Width - 3;
                var arrowRect = new System.Drawing.Rectangle(horizontalOffset, verticalOffset,
                                                             arrow.Size.Width, arrow.Size.Height);
                drawParams.DrawImage(arrow, arrowRect, true, null);
                // Returning true tells the filter that this phase was drawn here, so the default
                // drawing for it is skipped.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the drawing phases to filter for custom drawing.
        /// </summary>
        /// <param name="drawParams">The parameters for custom drawing.</param>
        /// <returns>A mask of the phases that require custom drawing.</returns>
        public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
        {
            //If the object is a split button element, return the phases 
            //to filter.  These will get passed in to DrawElement.
            if (drawParams.Element.GetType() == typeof(SplitButtonUIElement))
            {
                // Only these two phases reach DrawElement for the split button; every other
                // element is left to its default drawing.
                return DrawPhase.AfterDrawBackColor | DrawPhase.BeforeDrawChildElements;
            }
            else
            {
                return DrawPhase.None;
            }
        }
    }
}
