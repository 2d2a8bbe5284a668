using System;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Contracts.View;
using Galrotro.Resources;
using Galrotro.View.ManagedToolTip;
using Galrotro.View.Shared;

namespace Galrotro.View.TitleBar
{
    /// <summary>
    /// This title strip holds the product name, an optional account menu and a view switch button,
    /// with dividers painted between them.
    /// </summary>
    public class View : UserControl, ITitleView, IUserControl, ISwitchView
    {
        // Logger in with class owner type used to qualify logging context
        private static readonly UserInterfaceLog logger = UserInterfaceLog.GetLogger();

        // Portion of the product name that is displayed in bold
        private const string VfName = "Galrotro";

        // DropDownMenu for My Account Menu
        private DropDownMenu accountMenu;

        // Button control field responsible for switching between standard and advanced view types.
        private HoverableButton switchButton;

        // Embedded control responsible for displaying the application full name on the title bar
        private NotFocusableRichTextBox rtfProductName;

        /// <summary>
        /// Delegate to handle switching between standard and advanced views
        /// Note: It will be subscribed by the form controller
        /// </summary>
        public event EventHandler<Galrotro.Data.GenericEventArgs<Galrotro.Data.StartupWindowType>> Switch;

        /// <summary>
        /// returns the current view type
        /// </summary>
        public Galrotro.Data.StartupWindowType ViewType { get; private set; }

        /// <summary>
        /// Represents this control as a UserControl
        /// </summary>
        public UserControl UserControl { get { return this; } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewType">View Type</param>
        public View(Galrotro.Data.StartupWindowType viewType)
        {
            // Initialize View Type
            ViewType = viewType;

            // Initialize the title
            InitializeComponent();
        }

        /// <summary>
        /// Method to initialize the title bar Ui
        /// </summary>
        private void InitializeComponent()
        {
            // Initialize productname
            this.rtfProductName = new NotFocusableRichTextBox();
            this.rtfProductName.Font = Galrotro.View.Shared.Appearance.Fonts.Title;
            this.rtfProductName.Visible = true;
            this.rtfProductName.Multiline = false;
            this.rtfProductName.WordWrap = false;
            this.rtfProductName.BorderStyle = BorderStyle.None;
            this.rtfProductName.ReadOnly = true;
            this.rtfProductName.TabStop = false;
            this.rtfProductName.ForeColor = Galrotro.View.Shared.Appearance.TitleBarForeColor;
            this.rtfProductName.BackColor = Galrotro.View.Shared.Appearance.TitleBarBackColor;
            this.rtfProductName.Text = Galrotro.DataAccessor.OpcoSettings.Profile.DisplayNames.ApplicationName;
            this.rtfProductName.Location = new Point(Left + 5, 0);
            this.rtfProductName.Cursor = Cursors.Default;

            // Make "Galrotro" portion of product name bold
            this.rtfProductName.MakeBold(VfName);

            // Initialize switch view button
            String tooltip;
            this.switchButton = new HoverableButton()
            {
                ForeColor = Appearance.TitleBarForeColor,
                Font = Appearance.Fonts.SmallBold,
                Size = new System.Drawing.Size(75, 24),
                Anchor = AnchorStyles.Right,
                Text = (ViewType == Galrotro.Data.StartupWindowType.BasicView) ?
                        Galrotro.Resources.Strings.AdvancedView : Galrotro.Resources.Strings.StandardView,
            };

            // Adjust the button height
            this.switchButton.Size = new Size(this.switchButton.GetPreferredSize(Size.Empty).Width, 24);
            // Update switch button location
            this.switchButton.Location = new Point(this.Width - switchButton.Width, 0);

            // Add focus behavior
            var focusBehavior = new FocusableBehavior();
            focusBehavior.OnGetShowFocusCues += response => response(ShowFocusCues);
            focusBehavior.Attach(this.switchButton);

            // Subscribe to the mouse left click event
            this.switchButton.LeftMouseButtonClick += SwitchView;

            // Add hovering behavior
            var hoverBehaviour = new HoveringBehavior()
            {
                Appearance = new Infragistics.Win.Appearance
                {
                    BackColor = Appearance.TitleBarBackColor
                },
                HotTrackedAppearance = new Infragistics.Win.Appearance
                {
                    BackColor = Appearance.TitleBarBackColorHover
                },
                ClickedAppearance = new Infragistics.Win.Appearance
                {
                    BackColor = Appearance.TitleBarBackColorPress
                }
            };
            hoverBehaviour.Attach(this.switchButton);

            // Show tooltip for switch button
            tooltip = this.ViewType == Galrotro.Data.StartupWindowType.BasicView ?
                        Galrotro.Resources.Strings.TooltipAdvancedButton : Galrotro.Resources.Strings.TooltipStandardButton;
            Galrotro.View.ManagedToolTip.ManagedToolTipHandler.Instance.ToolTip.SetToolTip(switchButton, tooltip);

            // Adjust titlebar properties
            this.Height = 24;
            this.MinimumSize = new Size(0, 24);
            this.BackColor = Appearance.TitleBarBackColor;
            this.ForeColor = Appearance.TitleBarForeColor;

            // Add the two controls to the control collection
            this.Controls.Add(this.rtfProductName);
            this.Controls.Add(this.switchButton);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Does nothing until AccountMenuItems has created a menu. It is called both from that
        /// setter and from OnPaint.
        /// </summary>
        private void InitializeAccountMenu()
        {
            // Create the Galrotro my account menu in standard view
            if (this.accountMenu == null)
            {
                // return if there is no account menu.
                return;
            }

            // Styling, position and tooltip apply only in BasicView. In other view types the menu
            // is added with its own defaults.
            if (ViewType == Galrotro.Data.StartupWindowType.BasicView)
            {
                this.accountMenu.Text = Strings.MyAccount;
                this.accountMenu.Appearance.BackColor = Appearance.TitleBarBackColor;
                this.accountMenu.HotTrackAppearance.BackColor = Appearance.TitleBarBackColorHover;
                this.accountMenu.PressedAppearance.BackColor = Appearance.TitleBarBackColorPress;
                this.accountMenu.ForeColor = Appearance.TitleBarForeColor;
                this.accountMenu.Font = Appearance.Fonts.SmallBold;
                this.accountMenu.AutoSize = true;
                // The menu sits 2 px left of the switch button so the divider drawn at
                // switchButton.X - 2 fills that gap. For example, with Width 600, button 80 and
                // menu 90, the menu goes to X 428.
                this.accountMenu.Location = new Point((this.Width - (this.switchButton.Width)) - this.accountMenu.Width - 2, 0);
                this.accountMenu.Anchor = AnchorStyles.Right;

                // Show tooltip for account menu
                ManagedToolTipHandler.Instance.ToolTip.SetToolTip(accountMenu, Strings.TooltipMyAccountButton);
            }

            // Add the dynamic my account Menu.
            this.Controls.Add(this.accountMenu);
        }

        /// <summary>
        /// Method to switch between standard and advanced view types
        /// </summary>
        /// <param name="sender">control broadcasting the event</param>
        /// <param name="e">EventArgs</param>
        private void SwitchView(object sender, EventArgs e)
        {
            // Check if eventHandler has been initialized
                if (Switch != null)
                {
                    // Switch view
                    var newView = (ViewType == Galrotro.Data.StartupWindowType.StandardView) ?
                                          Galrotro.Data.StartupWindowType.BasicView :
                                          Galrotro.Data.StartupWindowType.StandardView;
                    // The target view is logged before raising Switch. ViewType itself is not
                    // changed here, so it stays as constructed.
                    logger.Log(System.Diagnostics.TraceLevel.Info, "Switching between views: => {0}", newView);

                    // Trigger switch events
                    this.Switch(this, new Data.GenericEventArgs<Galrotro.Data.StartupWindowType>(newView));
                }
        }

        /// <summary>
        /// Paints the titlebar
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // This runs on every paint, so the account menu is restyled, repositioned against the
            // current width and added to Controls again each time.
            base.OnPaint(e);

            // Initialize the account menu
            this.InitializeAccountMenu();

            // Adjust the width for the richtext box to include "My Account" menu.
            var rect = (this.accountMenu != null && this.accountMenu.Visible) ? new Rectangle(
                        Left + 5,
                        0,
                        Left + this.accountMenu.Location.X - 15,
                        Height) : new Rectangle(
                        Left + 5,
                        0,
                        Left + this.switchButton.Location.X - 15,
                        Height);
            // The name box stops 15 px before the left edge of the account menu, or of the switch
            // button when no visible menu exists. For example, with Left 0 and the menu at X 300,
            // the box spans x 5 to 290. That leaves room for the divider drawn at 298.
            this.rtfProductName.Size = rect.Size;

            // Draw switch view divider
            DrawDivider(e.Graphics, this.switchButton.Location.X - 2);

            // Draw My Account view divider
            if (this.accountMenu != null && this.accountMenu.Visible)
            {
                // A hidden menu gets no divider, matching the name box width above.
                DrawDivider(e.Graphics, this.accountMenu.Location.X - 2);
            }
        }

        /// <summary>
        /// Draws the divider between the controls and the account menu
        /// </summary>
        /// <param name="g">A graphics object</param>
        /// <param name="x">The x position of the divider</param>
        private void DrawDivider(Graphics g, int x)
        {
            // The brush takes the current ForeColor and is disposed after each divider.
            using (var pen = new SolidBrush(this.ForeColor))
            {
                // The divider is a 2 px wide bar spanning the full height, ending just left of the
                // given x plus 2.
                g.FillRectangle(pen, x, 0, 2, this.Height);
            }    
        }

        #region IMyAccount Members

        public System.Collections.Generic.IEnumerable<Galrotro.Contracts.View.IMenuItemTool> AccountMenuItems
        {
            // A null or empty sequence only hides the existing menu. It stays in Controls and
            // keeps its old items.
            set
            {
                // Hide menu if I was given a null
                if (value == null)
                {
                    this.HideAccountMenu();
                    return;
                }

                // Check to see if there are no items to add.
                System.Collections.Generic.IList<Galrotro.Contracts.View.IMenuItemTool> items =
                    new System.Collections.Generic.List<Galrotro.Contracts.View.IMenuItemTool>(value);
                // The copied list is used only for this count. The menu itself is built from the
                // original sequence.
                if (items.Count == 0)
                {
                    HideAccountMenu();
                    return;
                }

                // Remove Previous accountMenu
                if (this.accountMenu != null)
                {
                    // The old menu is removed before the replacement so two menus never overlap at
                    // the same location.
                    this.Controls.Remove(accountMenu);
                }

                // Create the new account menu
                this.accountMenu = new DropDownMenu(value);
                // In BasicView the menu is positioned here using the current control width. The
                // next paint repositions it again.
                this.InitializeAccountMenu();
            }
        }

        private void HideAccountMenu()
        {
            if (this.accountMenu != null)
            {
                // Only visibility changes here. OnPaint then widens the name box up to the switch
                // button.
                this.accountMenu.Visible = false;
            }
        }

        #endregion
    }
}
