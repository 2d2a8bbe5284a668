/*
 * Draws a 24-pixel title strip with the product name on the left, a view-switch button on the
 * right and, optionally, an account drop-down just left of that button. The constructor builds the
 * name box and switch button. The account menu is created when AccountMenuItems is assigned and is
 * laid out by InitializeAccountMenu, which OnPaint also calls on every repaint. OnPaint draws
 * 2-pixel dividers left of the visible right-hand controls and shrinks the name box so it ends
 * before them. A switch click raises Switch and then runs the switch command.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;
using Appearance = Galrotro.View.Shared.Appearance;

namespace Galrotro.Gui.View.TitleBar
{

    internal class TitleBar : UserControl, ITitleView, IUserControl, ISwitchView
    {
        #region Fields

        /// <summary>
        /// Text made bold inside the product name shown in the rich text box.
        /// </summary>
        private const string VfName = "Galrotro";
        private static readonly UserInterfaceLog logger = UserInterfaceLog.GetLogger();

        private DropDownMenu accountMenu;
        private HoverableButton switchButton;
        private NotFocusableRichTextBox rtfProductName;
        private readonly ICommand switchWindowCommand;
        private readonly IL2CoreGuiSeparation _coreGuiSeparation;
        private readonly IManagedToolTipLogicModel managedToolTip;

        #endregion

        #region Events
        public event Action<L0StartupWindowType> Switch;
        #endregion

        #region Properties
        public L0StartupWindowType ViewType { get; private set;}

        public bool AllowSwitching
        {
            get { return this.switchButton.Visible; }
            set { this.switchButton.Visible = value; }
        }

        public UserControl UserControl
        {
            get { return this; }
        }

        #endregion

        #region ctor
        internal TitleBar(L0StartupWindowType viewType, ICommand switchWindowCommand, IManagedToolTipLogicModel managedToolTip, ICoreInstanceProvider coreInstanceProvider)
        {
            ViewType = viewType;
            this.switchWindowCommand = switchWindowCommand;
            // Must be set before InitializeComponent runs, because that method reads the display
            // application name from it.
            _coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            this.managedToolTip = managedToolTip;

            InitializeComponent();
        }
        #endregion

        #region MethodsN
        /// <summary>
        /// The switch button's label and tooltip depend on ViewType (L0 gets the advanced-view
        /// texts, any other type the standard-view ones). Its width is reset to its preferred width
        /// for that label, and it is placed flush with the right edge and anchored there.
        /// </summary>
        private void InitializeComponent()
        {
            this.rtfProductName = new NotFocusableRichTextBox();

            this.rtfProductName.Font = Appearance.Fonts.Title;
            this.rtfProductName.Visible = true;
            this.rtfProductName.Multiline = false;
            this.rtfProductName.WordWrap = false;
            this.rtfProductName.BorderStyle = BorderStyle.None;
            this.rtfProductName.ReadOnly = true;
            this.rtfProductName.TabStop = false;
            this.rtfProductName.ForeColor = Appearance.TitleBarForeColor;
            this.rtfProductName.BackColor = Appearance.TitleBarBackColor;
            this.rtfProductName.Text = _coreGuiSeparation.OpcoProfileDisplayApplicationName;
            this.rtfProductName.Location = new Point(this.Left + 5, 0);
            this.rtfProductName.Cursor = System.Windows.Forms.Cursors.Default;
            this.rtfProductName.MakeBold(VfName);

            this.switchButton = new HoverableButton
                                    {
                                        ForeColor = Appearance.TitleBarForeColor,
                                        Font = Appearance.Fonts.SmallBold,
                                        Size = new Size(75, 24),
                                        Anchor = AnchorStyles.Right,
                                        Text = this.ViewType == L0StartupWindowType.L0 ? Resources.Strings.AdvancedView : Resources.Strings.StandardView
                                    };
            this.switchButton.Size = new Size(this.switchButton.GetPreferredSize(Size.Empty).Width, 24);
            this.switchButton.Location = new Point(this.Width - this.switchButton.Width, 0);

            var focusableBehavior = new FocusableBehavior();
            focusableBehavior.OnGetShowFocusCues += response => response(this.ShowFocusCues);
            focusableBehavior.Attach(this.switchButton);

            this.switchButton.LeftMouseButtonClick += SwitchView;

            new HoveringBehavior
            {
                Appearance = new ControlAppearance { BackColor = Appearance.TitleBarBackColor },
                HotTrackedAppearance = new ControlAppearance { BackColor = Appearance.TitleBarBackColorHover },
                ClickedAppearance = new ControlAppearance { BackColor = Appearance.TitleBarBackColorPress }
            }.Attach(this.switchButton);

            var toolTipText = this.ViewType == L0StartupWindowType.L0 ? Resources.Strings.TooltipAdvancedButton : Resources.Strings.TooltipStandardButton;
            this.managedToolTip.SetToolTip(this.switchButton, toolTipText);
            this.Height = 24;
            this.MinimumSize = new Size(0, 24);
            this.BackColor = Appearance.TitleBarBackColor;
            this.ForeColor = Appearance.TitleBarForeColor;

            this.Controls.Add(this.rtfProductName);

            this.Controls.Add(this.switchButton);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Runs from the AccountMenuItems setter and again on every paint. Only the L0 view styles
        /// and positions the menu; in other views it is added with its default appearance and
        /// location.
        /// </summary>
        private void InitializeAccountMenu()
        {
            if (this.accountMenu == null) return;

            if (this.ViewType == L0StartupWindowType.L0)
            {
                this.accountMenu.Text = _coreGuiSeparation.OpcoProfileDisplayAccountMenuName;
                this.accountMenu.Appearance.BackColor = Appearance.TitleBarBackColor;
                this.accountMenu.HotTrackAppearance.BackColor = Appearance.TitleBarBackColorHover;
                this.accountMenu.PressedAppearance.BackColor = Appearance.TitleBarBackColorPress;
                this.accountMenu.ForeColor = Appearance.TitleBarForeColor;
                this.accountMenu.Font = Appearance.Fonts.SmallBold;
                this.accountMenu.Size = new Size(this.accountMenu.GetPreferredSize(Size.Empty).Width, 24);

                int switchOffset = 0;
                if (AllowSwitching)
                {
                    switchOffset = this.switchButton.Width + 2;
                }

                // Example: with Width 600, a visible switch button 80 wide and a menu 90 wide, the
                // offset is 82, so the menu starts at X = 600 - 82 - 90 = 428.
                this.accountMenu.Location = new Point(this.Width - switchOffset - this.accountMenu.Width, 0);
                this.accountMenu.Anchor = AnchorStyles.Right;
                
                this.managedToolTip.SetToolTip(this.accountMenu, Resources.Strings.TooltipMyAccountButton);
            }
            this.Controls.Add(this.accountMenu);

        }

        private void SwitchView()
        {
            // L1 switches to L0, and any other type switches to L1.
            L0StartupWindowType viewType = (this.ViewType == L0StartupWindowType.L1) ? L0StartupWindowType.L0 : L0StartupWindowType.L1;

            logger.Log(TraceLevel.Info, "Switching between views: => {0}", viewType);

            // Subscribers hear of the new view type before the switch command executes.
            if (this.Switch != null)
            {
                this.Switch(viewType);
            }

            this.switchWindowCommand.Execute(viewType);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            this.InitializeAccountMenu();

            // minimumRight ends at the left edge of the leftmost visible right-hand control. The
            // account menu is checked second because it sits left of the switch button.
            int minimumRight = this.Width;
            if (this.switchButton != null && this.switchButton.Visible)
            {
                minimumRight = this.switchButton.Location.X;
                this.DrawDivider(e.Graphics, this.switchButton.Location.X - 2);
            }
            
            if (this.accountMenu != null && this.accountMenu.Visible)
            {
                minimumRight = this.accountMenu.Location.X;
                this.DrawDivider(e.Graphics, this.accountMenu.Location.X - 2);
            }

            // Example: with Left 0 and the menu at 428, the name box becomes 0 + 428 - 15 = 413
            // wide, leaving room for the divider at 426.
            Rectangle newTextRect = new Rectangle(Left + 5, 0, this.Left + minimumRight - 15, this.Height);
            this.rtfProductName.Size=newTextRect.Size;
        }

        private void DrawDivider(Graphics g, int x)
        {
            using (SolidBrush brushForeColor = new SolidBrush(this.ForeColor))
            {
                g.FillRectangle(brushForeColor, x, 0, 2, this.Height);
            }
        }

        public IEnumerable<IMenuItemTool> AccountMenuItems
        {
            set
            {
                // Null or empty input only hides an existing menu; it does not remove it from
                // Controls.
                if (value == null)
                {
                    this.HideAccountMenu();
                    return;
                }

                IList<IMenuItemTool> menuItems = new List<IMenuItemTool>(value);
                if (menuItems.Count < 1)
                {
                    this.HideAccountMenu();
                    return;
                }

                // The previous menu control is removed before being replaced, so only the newest
                // one stays among the child controls.
                if (accountMenu != null)
                {
                    this.Controls.Remove(this.accountMenu);
                }
                this.accountMenu = new DropDownMenu(value);
                InitializeAccountMenu();
            }
        }

        private void HideAccountMenu()
        {
            if (this.accountMenu == null) return;

            this.accountMenu.Visible = false;
        }

        #endregion
    }
}
