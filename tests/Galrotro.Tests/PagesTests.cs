using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;
using QUALALIA.InstanceProvider.Impl;
using QuickstartModem;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The advanced window's pages as the objects configuration builds them (MainPresenter's StatusPresenter and
    /// DevicePresenter, the ribbon's tools through the CommandFactory), and the standard window's title bar, branding
    /// and shortcut bar.
    /// </summary>
    public partial class MainProgramDomain
    {
        private T OnGui<T>(Func<T> work)
        {
            return (T)mainForm.Invoke(work);
        }

        /// <summary>The title bar's switch to the advanced window (its SwitchWindowCommand) and the ribbon tab
        /// <paramref name="tab"/> selected there: the content of the page MainPresenter activates.</summary>
        private Control ShowAdvancedPage(string tab, string presenter)
        {
            OnGui(() =>
            {
                ObjectFactory.GetObject<ICommand>("SwitchWindowCommand").Execute(L0StartupWindowType.AdvancedWindow);
                ObjectFactory.GetObject<IFunctionSelector>("AdvancedView").SetSelectedFunction(tab);
                return 0;
            });
            var page = ObjectFactory.GetObject<IPresenter>(presenter);
            if (!SpinWait.SpinUntil(() => OnGui(() => page.IsActive && page.ContentControl.Visible), Wait))
            {
                throw new InvalidOperationException(presenter + " was not activated");
            }

            return page.ContentControl;
        }

        /// <summary>Back to the standard window, as the advanced window's title bar switches.</summary>
        public void ShowStandardWindow()
        {
            OnGui(() =>
            {
                ObjectFactory.GetObject<ICommand>("SwitchWindowCommand").Execute(L0StartupWindowType.StandardWindow);
                return 0;
            });
        }

        /// <summary>The rows the Status page lists (095's ConnectionStatusControl): service, name and state of each.</summary>
        public string[] StatusPageRows()
        {
            Control page = ShowAdvancedPage("StatusRibbonTab", "StatusPresenter");
            return OnGui(() => Controls(page).OfType<ListItem<IMainConnection>>().Select(row => row.Item).Where(connection => connection != null)
                .Select(connection => connection.ServiceMode + "|" + connection.ConnectionName + "|" + connection.State + "|" + connection.StateDescription).ToArray());
        }

        /// <summary>The Status page's Always Best Connected tool <paramref name="key"/> clicked; the core's switching
        /// mode and the one the user's profile holds after it.</summary>
        public SwitchingBehaviourMode[] ClickAbcTool(string key)
        {
            ShowAdvancedPage("StatusRibbonTab", "StatusPresenter");
            // A click on the ribbon's state tool (Infragistics' StateButtonTool.PerformClick): it toggles its state and
            // runs the command the CommandFactory maps its key to.
            object tool = ObjectFactory.GetObject<Toolbar>("Toolbar").Tools[key];
            OnGui(() => tool.GetType().GetMethod("PerformClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tool, null));
            var core = ObjectFactory.GetObject<ICoreInstanceProvider>("CoreInstanceProvider");
            return new[] { core.GetInstanceOf<IL2CoreLogic>().AbcSwitchingMode, core.GetInstanceOf<IL2CoreGuiSeparation>().UserProfileSwitchingSwitchingMode };
        }

        public SwitchingBehaviourMode OnButtonAbcSwitchingMode()
        {
            return ObjectFactory.GetObject<ICoreInstanceProvider>("CoreInstanceProvider").GetInstanceOf<IL2CoreLogic>().OnButtonAbcSwitchingMode;
        }

        /// <summary>The devices the Devices page lists (095's DeviceControl), and whether each shows its settings button.</summary>
        public string[] DevicesPageRows()
        {
            Control page = ShowAdvancedPage("DevicesRibbonTab", "DevicePresenter");
            return OnGui(() => Controls(page).OfType<OrderedListItem<IGuiDevice>>()
                .Select(row => row.Item.Name + "|" + (row.IsButtonVisible ? "settings" : "")).ToArray());
        }

        /// <summary>The Devices page's settings button of the device <paramref name="name"/> clicked: the texts of the
        /// settings window that opens; the window is then closed (its close box).</summary>
        public string[] OpenDeviceSettings(string name)
        {
            Control page = ShowAdvancedPage("DevicesRibbonTab", "DevicePresenter");
            Button edit = OnGui(() => Controls(page).OfType<OrderedListItem<IGuiDevice>>().First(row => row.Item.Name == name).Controls.OfType<Button>().Single());
            // Where a user clicks: the middle of the Edit button, which no other part of the row may cover.
            OnGui(() =>
            {
                var point = new System.Drawing.Point(edit.Left + edit.Width / 2, edit.Top + edit.Height / 2);
                if (edit.Parent.GetChildAtPoint(point) != edit)
                {
                    throw new InvalidOperationException("the Edit button is covered by " + edit.Parent.GetChildAtPoint(point));
                }

                return 0;
            });
            mainForm.BeginInvoke((Action)edit.PerformClick);
            Form dialog = null;
            if (!SpinWait.SpinUntil(() => (dialog = OnGui(() => OpenForms().FirstOrDefault(f => f.GetType().Name.StartsWith("DeviceSettings") && f.Visible))) != null, Wait))
            {
                throw new InvalidOperationException("no device settings window opened");
            }

            var texts = (string[])dialog.Invoke((Func<string[]>)(() =>
            {
                string[] shown = Texts(dialog).Where(text => !string.IsNullOrEmpty(text)).ToArray();
                dialog.Close();
                return shown;
            }));
            if (!SpinWait.SpinUntil(() => !OnGui(() => dialog.Visible), Wait))
            {
                throw new InvalidOperationException("the device settings window did not close");
            }

            return texts;
        }

        /// <summary>What the standard window's title bar (095's TitleBar) and branding (036's BrandingView) show: the
        /// product name, the account menu's items (none while it is hidden), the operator's name and whether a logo is drawn.
        /// The standard window is shown first (a test before may have left the advanced one shown).</summary>
        public string[] TitleBarAndBranding()
        {
            ShowStandardWindow();
            return OnGui(() =>
            {
                var titleBar = ObjectFactory.GetObject<Control>("StandardTitleBar");
                var accountMenu = Controls(titleBar).OfType<DropDownMenu>().SingleOrDefault();
                var branding = ObjectFactory.GetObject<Control>("StandardBrandingView");
                Func<string, object> field = name => branding.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(branding);
                return new[]
                {
                    "title:" + titleBar.Controls[0].Text,
                    "account menu:" + (accountMenu != null && accountMenu.Visible ? string.Join(",", ((PopupMenuContainer)accountMenu.PopupItem).Menu.Items.Cast<ToolStripItem>().Select(item => item.Text)) : null),
                    "operator:" + ((Control)field("labelOpCoName")).Text,
                    "logo:" + (((PictureBox)field("pictureBoxLogo")).Image != null),
                };
            });
        }

        /// <summary>A click on the standard window's shortcut <paramref name="text"/> (017's ProgramShortcut in the
        /// shortcut bar that 095's ShortcutPresenter fills from the operator profile's programs).</summary>
        public string[] ClickShortcut(string text)
        {
            return OnGui(() =>
            {
                Control[] shortcuts = Controls(mainForm).Where(control => control.GetType().Name == "ProgramShortcut").ToArray();
                Control shortcut = shortcuts.FirstOrDefault(control => control.Text == text);
                if (shortcut != null)
                {
                    typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(shortcut, new object[] { EventArgs.Empty });
                }

                return shortcuts.Select(control => control.Text).ToArray();
            });
        }
    }

    public partial class MainProgramTests
    {
        [Fact]
        public void TheStatusPageListsTheMobileWiFiAndLanConnectionsWithTheirState()
        {
            MainProgramDomain program = running.Program;
            ModemServer modem = running.Modem;
            try
            {
                Assert.True(program.NetworkIsReady(modem.State.Imsi));
                // The mobile row follows the core's state (after an earlier disconnect it may still read Disconnecting).
                string[] rows = null;
                Assert.True(SpinWait.SpinUntil(() => (rows = program.StatusPageRows()).Any(row => row.StartsWith(ServiceType.Mobile + "|" + modem.State.OperatorName) && row.Contains("|" + State.NetworkIsReady + "|")), ProgramDomain.Wait),
                    string.Join(" / ", rows));
                Assert.True(new[] { ServiceType.Mobile, ServiceType.WLAN, ServiceType.LAN }.All(type => rows.Any(row => row.StartsWith(type + "|"))), string.Join(" / ", rows));
                // Connected from the standard window's button: the mobile row follows.
                program.ShowStandardWindow();
                Assert.True(SpinWait.SpinUntil(() => program.Texts().Contains("Connect"), ProgramDomain.Wait));
                program.ClickConnectButton();
                Assert.True(SpinWait.SpinUntil(() => modem.State.ConnectionState == ModemConnectionState.Connected, ProgramDomain.Wait));
                Assert.True(SpinWait.SpinUntil(() => program.StatusPageRows().Any(row => row.StartsWith(ServiceType.Mobile + "|") && row.Contains("|" + State.Connected + "|")), ProgramDomain.Wait),
                    string.Join(" / ", program.StatusPageRows()));
            }
            finally
            {
                program.ShowStandardWindow();
                if (modem.State.ConnectionState != ModemConnectionState.Disconnected)
                {
                    Assert.True(SpinWait.SpinUntil(() => program.Texts().Contains("Disconnect"), ProgramDomain.Wait));
                    program.ClickConnectButton();
                    Assert.True(SpinWait.SpinUntil(() => modem.State.ConnectionState == ModemConnectionState.Disconnected, ProgramDomain.Wait));
                }
            }
        }

        [Fact]
        public void TheStatusPagesAbcToolsSwitchAlwaysBestConnectedOffAndOn()
        {
            MainProgramDomain program = running.Program;
            try
            {
                SwitchingBehaviourMode on = program.OnButtonAbcSwitchingMode();
                Assert.NotEqual(SwitchingBehaviourMode.Off, on);
                Assert.Equal(new[] { SwitchingBehaviourMode.Off, SwitchingBehaviourMode.Off }, program.ClickAbcTool("StatusRibbonTab.Abc.Off"));
                Assert.Equal(new[] { on, on }, program.ClickAbcTool("StatusRibbonTab.Abc.On"));
            }
            finally
            {
                program.ShowStandardWindow();
            }
        }

        [Fact]
        public void TheDevicesPageListsTheModemAndItsEditButtonOpensItsSettings()
        {
            MainProgramDomain program = running.Program;
            try
            {
                // The stand-in modem, as its device library names it, with its settings button.
                Assert.Contains("Quick Start USB Modem|settings", program.DevicesPageRows());
                // Its Edit button opens the device's settings window (124's DeviceSettingsBase) with its pages.
                string[] settings = program.OpenDeviceSettings("Quick Start USB Modem");
                Assert.True(new[] { "Mobile device settings", "Network preferences", "Power management", "PIN" }.All(settings.Contains), string.Join(" / ", settings));
            }
            finally
            {
                program.ShowStandardWindow();
            }
        }

        [Fact]
        public void TheTitleBarShowsTheAccountMenuAndTheBrandingTheOperatorsNameAndLogo()
        {
            // The account menu (095's AccountMenuPresenter shows it once the profile's programs for it are listed: only
            // the one whose destination names MyAccountMenu) and the test operator's name and the logo placeholder (094's Branding).
            string[] shown = running.Program.TitleBarAndBranding();
            Assert.Equal(new[] { "account menu:Buy a data bundle", "operator:Test Network", "logo:True" }, shown.Skip(1));
            Assert.NotEqual("title:", shown[0]);
        }

        [Fact]
        public void TheShortcutBarsBalanceBySmsSendsTheProfilesMessageToTheModem()
        {
            MainProgramDomain program = running.Program;
            Assert.True(program.NetworkIsReady(running.Modem.State.Imsi));
            string[] shortcuts = null;
            Assert.True(SpinWait.SpinUntil(() => (shortcuts = program.ClickShortcut("Balance by SMS")).Contains("Balance by SMS"), ProgramDomain.Wait), string.Join(" / ", shortcuts));
            Assert.True(SpinWait.SpinUntil(() => running.Modem.State.SentMessages.Any(m => m.Phone == "+4410200"), ProgramDomain.Wait));
            Assert.Equal("BALANCE", running.Modem.State.SentMessages.Last(m => m.Phone == "+4410200").Content);
        }
    }
}
