/*
 * A title bar control that shows the application name on the left and, on the right, a switch-view
 * button and an optional account drop-down. Setting AccountMenuItems rebuilds the drop-down.
 * OnPaint then reruns its setup, draws a 2-pixel divider left of each visible right-hand control
 * and shrinks the name box to end before them. Clicking the switch button raises Switch and then
 * executes the injected command with the other view type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.View;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.Resources;
using Galrotro.View.ManagedToolTip;
using Galrotro.View.Shared;

namespace Galrotro.View.TitleBar
{
    public class TitleBar : UserControl, ITitleView, IUserControl, ISwitchView
    {
        static readonly UserInterfaceLog logger = UserInterfaceLog.GetLogger();

        private const string VfName = "Galrotro";
        private DropDownMenu accountMenu;
        private HoverableButton switchButton;
        private NotFocusableRichTextBox rtfProductName;
        private readonly ICommand switchWindowCommand;

        public event EventHandler<GenericEventArgs<StartupWindowType>> Switch;
        public StartupWindowType ViewType { get; private set; }

        /// <summary>
        /// Backed by the button's visibility, which also decides whether the account menu leaves
        /// room for the button.
        /// </summary>
        public bool AllowSwitching
        {
            get
            {
                return switchButton.Visible;
            }
            set
            {
                switchButton.Visible = value;
            }
        }

        public UserControl UserControl
        {
            get { return this; }
        }

        public TitleBar(StartupWindowType viewType, ICommand switchWindowCommand)
        {
            ViewType = viewType;
            this.switchWindowCommand = switchWindowCommand;

            InitializeComponent();
        }

        /// <summary>
        /// Places the name box at the left and sizes the switch button to its preferred text width
        /// at 24 pixels high, pinned to the right edge. Its label and tooltip depend on whether the
        /// view type is AdvancedView.
        /// </summary>
        private void InitializeComponent()
        {

            rtfProductName = new NotFocusableRichTextBox
            {
                Font = Appearance.Fonts.Title,
                Visible = true,
                Multiline = false,
                WordWrap = false,
                BorderStyle = BorderStyle.None,
                ReadOnly = true,
                TabStop = false,
                ForeColor = Appearance.TitleBarForeColor,
                BackColor = Appearance.TitleBarBackColor,
                Text = OpcoSettings.Profile.DisplayNames.ApplicationName,
                Location = new Point(Left + 5, 0),
                Cursor = Cursors.Default
            };

            rtfProductName.MakeBold(VfName);

            switchButton = new HoverableButton
            {
                ForeColor = Appearance.TitleBarForeColor,
                Font = Appearance.Fonts.SmallBold,
                Size = new Size(75, 24),
                Anchor = AnchorStyles.Right,
                Text = ViewType == StartupWindowType.AdvancedView ?
                    Strings.AdvancedView : Strings.StandardView
            };

            switchButton.Size = new Size(switchButton.GetPreferredSize(Size.Empty).Width, 24);
            switchButton.Location = new Point(Width - switchButton.Width, 0);

            //Focusable setup for the switch the button (needed to keep the focus on the switch button after perform a mouse over).
            var focusable_behavior = new FocusableBehavior();
            focusable_behavior.OnGetShowFocusCues += response => response(ShowFocusCues);
            focusable_behavior.Attach(switchButton);
            
            switchButton.LeftMouseButtonClick += SwitchView;

            var hovering_behavior = new HoveringBehavior()
            {
                Appearance = new ControlAppearance
                {
                    BackColor = Appearance.TitleBarBackColor,
                },
                HotTrackedAppearance = new ControlAppearance
                {
                    BackColor = Appearance.TitleBarBackColorHover,
                },
                ClickedAppearance = new ControlAppearance
                {
                    BackColor = Appearance.TitleBarBackColorPress,
                }
            };

            hovering_behavior.Attach(switchButton);

            string tooltipText = ViewType == StartupWindowType.AdvancedView ? Strings.TooltipAdvancedButton : Strings.TooltipStandardButton;
            ManagedToolTipHandler.Instance.ToolTip.SetToolTip(switchButton, tooltipText);

            Height = 24;
            MinimumSize = new Size(0, 24);

            BackColor = Appearance.TitleBarBackColor;
            ForeColor = Appearance.TitleBarForeColor;
            Controls.Add(rtfProductName);
            Controls.Add(switchButton);

            ResumeLayout(false);
        }

        private void InitializeAccountMenu()
        {
            if (accountMenu == null)
            {
                return;
            }

            // Only the advanced view styles and positions the menu. Other view types add it with
            // its default look and location.
            if (ViewType == StartupWindowType.AdvancedView)
            {
                accountMenu.Text = OpcoSettings.Profile.DisplayNames.AccountMenuName;
                accountMenu.Appearance.BackColor = Appearance.TitleBarBackColor;
                accountMenu.HotTrackAppearance.BackColor = Appearance.TitleBarBackColorHover;
                accountMenu.PressedAppearance.BackColor = Appearance.TitleBarBackColorPress;
                accountMenu.ForeColor = Appearance.TitleBarForeColor;
                accountMenu.Font = Appearance.Fonts.SmallBold;
                accountMenu.AutoSize = true;

                int switchButtonWidth = 0;
                if (AllowSwitching)
                {
                    switchButtonWidth = switchButton.Width + 2;
                }

                // Right-aligned to the left of the button plus a 2-pixel gap. For example, Width
                // 800, a 75-pixel button and a 100-pixel menu give X = 800 - 77 - 100 = 623.
                accountMenu.Location = new Point(Width - switchButtonWidth - accountMenu.Width, 0);
                accountMenu.Anchor = AnchorStyles.Right;

                ManagedToolTipHandler.Instance.ToolTip.SetToolTip(accountMenu, Strings.TooltipMyAccountButton);
            }

            this.Controls.Add(accountMenu);
        }

        private void SwitchView(object sender, EventArgs e)
        {
            // GuidedView switches to AdvancedView, and any other type switches to GuidedView.
            StartupWindowType startupWindowType = ViewType == StartupWindowType.GuidedView ?
                StartupWindowType.AdvancedView : StartupWindowType.GuidedView;

            logger.Log(System.Diagnostics.TraceLevel.Info, "Switching between views: => {0}", startupWindowType);

            // Listeners hear of the switch before the command runs.
            if (Switch != null)
            {
                Switch(this, new GenericEventArgs<StartupWindowType>(startupWindowType));
            }

            switchWindowCommand.Execute(startupWindowType);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Runs on every paint, so the menu's position follows the current Width and
            // AllowSwitching.
            InitializeAccountMenu();

            int x = Width;
            if (switchButton != null && switchButton.Visible)
            {
                x = switchButton.Location.X;
                DrawDivider(e.Graphics, switchButton.Location.X - 2);
            }

            if (accountMenu != null && accountMenu.Visible)
            {
                // Checked last, so when both controls are visible the menu's X wins.
                x = accountMenu.Location.X;
                DrawDivider(e.Graphics, accountMenu.Location.X - 2);
            }

            // The width works out to Left + x - 15. With Left 0 and the menu at 623, the name box
            // is 608 pixels wide.
            var mNameBound = new Rectangle(Left + 5, 0, Left + x - 15, Height);
            rtfProductName.Size = mNameBound.Size;
        }

        private void DrawDivider(Graphics g, int x)
        {
            using (Brush br = new SolidBrush(ForeColor))
            {
                g.FillRectangle(br, x, 0, 2, Height);
            }
        }

        public IEnumerable<IMenuItemTool> AccountMenuItems
        {
            set
            {
                // Null or empty input only hides an existing menu; it is not removed or replaced.
                if (value == null)
                {
                    HideAccountMenu();
                    return;
                }

                IList<IMenuItemTool> tools = new List<IMenuItemTool>(value);
                if (tools.Count == 0)
                {
                    HideAccountMenu();
                    return;
                }

                // The old drop-down is taken off the control before a new one is built from value.
                if (accountMenu != null)
                {
                    Controls.Remove(accountMenu);
                }

                accountMenu = new DropDownMenu(value);

                InitializeAccountMenu();
            }
        }

        private void HideAccountMenu()
        {
            if (accountMenu != null)
            {
                accountMenu.Visible = false;
            }
        }
    }
}
