using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Factory;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;
using QUALALIA.InstanceProvider.Impl;
using QuickstartModem;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The tray icon's menu: MainPresenter's items, shown by 045's notification area and kept by 067's
    /// SystrayNotification; each item runs its command (048's ConnectionCommand, OpenCommand, ExitCommand).
    /// </summary>
    public partial class MainProgramDomain
    {
        /// <summary>The texts of the items the tray menu shows and lets click (while a progress bar shows, 045 disables the
        /// menu).</summary>
        public string[] TrayMenu()
        {
            return (string[])mainForm.Invoke((Func<string[]>)(() => TrayItems().Where(item => item.Available && item.Enabled).Select(item => item.Text).ToArray()));
        }

        /// <summary>The menu opened at the cursor, as a click on the icon opens it, and the item clicked, which closes it
        /// (045's SystrayIconProvider.OnMenuClosed then asks the icon's mouse handling where the cursor is).</summary>
        /// <returns>false when the menu does not offer the item.</returns>
        public bool ClickTrayItem(string text)
        {
            return SpinWait.SpinUntil(() => TrayMenu().Contains(text), Wait) && (bool)mainForm.Invoke((Func<bool>)(() =>
            {
                GuiFactory.GuiAdapter.NotificationArea.NotificationIcon.ContextMenuStrip.Show(Cursor.Position);
                TrayItems().Single(item => item.Text == text).PerformClick();
                return true;
            }));
        }

        /// <summary>The main window hidden in the tray, then the tray's Open: whether the window shows again.</summary>
        public bool OpenFromTray()
        {
            mainForm.Invoke((Action)mainForm.Hide);
            return ClickTrayItem("Open") && SpinWait.SpinUntil(() => (bool)mainForm.Invoke((Func<bool>)(() => mainForm.Visible)), Wait);
        }

        /// <summary>The tray's Exit: the close that reaches the program's exit handling (067's UserInterface, through the
        /// GUI model's OnFormClosing), held back there, as the program is shared.</summary>
        public CloseReason? ExitFromTray()
        {
            object guiModel = GuiFactory.GuiAdapter;
            FieldInfo exitHandling = guiModel.GetType().GetField("OnFormClosing", BindingFlags.NonPublic | BindingFlags.Instance);
            object handlers = exitHandling.GetValue(guiModel);
            CloseReason? reason = null;
            exitHandling.SetValue(guiModel, (Action<FormClosingEventArgs>)(e => reason = e.CloseReason));
            try
            {
                return ClickTrayItem("Exit") ? reason : null;
            }
            finally
            {
                exitHandling.SetValue(guiModel, handlers);
            }
        }

        /// <summary>Another page selected, then the standard window shown: where a prepay entry starts from.</summary>
        public void LeaveThePrepayPage()
        {
            ShowAdvancedPage("StatusRibbonTab", "StatusPresenter");
            ShowStandardWindow();
        }

        /// <summary>The tray's prepay item, captioned as the Prepay page, clicked.</summary>
        public bool ClickPrepayTrayItem()
        {
            return ClickTrayItem(ObjectFactory.GetObject<ToolStripItem>("PrepayContextMenuItem").Text);
        }

        /// <summary>Whether the advanced window shows the Prepay page (095's PrepayPresenter); then the window is switched
        /// to, as the prepay command shows it over the standard one without a switch that the next switch would undo.</summary>
        public bool PrepayPageShows()
        {
            var page = ObjectFactory.GetObject<IPresenter>("PrepayPresenter");
            bool shown = SpinWait.SpinUntil(() => OnGui(() => page.IsActive && page.ContentControl.Visible), Wait);
            OnGui(() =>
            {
                ObjectFactory.GetObject<ICommand>("SwitchWindowCommand").Execute(L0StartupWindowType.AdvancedWindow);
                return 0;
            });
            return shown;
        }

        private ToolStripItem[] TrayItems()
        {
            return GuiFactory.GuiAdapter.NotificationArea.NotificationIcon.ContextMenuStrip.Items.Cast<ToolStripItem>().ToArray();
        }
    }

    public partial class MainProgramTests
    {
        [Fact]
        public void TheTrayMenusItemsRunTheirCommands()
        {
            MainProgramDomain program = running.Program;
            ModemServer modem = running.Modem;
            Assert.True(program.NetworkIsReady(modem.State.Imsi));
            // Connect reaches the modem through the core, and the item then reads Disconnect, which disconnects.
            Assert.True(program.ClickTrayItem("Connect"), string.Join(" | ", program.TrayMenu()));
            Assert.True(SpinWait.SpinUntil(() => modem.State.ConnectionState == ModemConnectionState.Connected, ProgramDomain.Wait));
            Assert.True(program.ClickTrayItem("Disconnect"));
            Assert.True(SpinWait.SpinUntil(() => modem.State.ConnectionState == ModemConnectionState.Disconnected, ProgramDomain.Wait));
            Assert.True(program.OpenFromTray());
            Assert.Equal(CloseReason.FormOwnerClosing, program.ExitFromTray());
        }

        [Fact]
        public void TheTrayMenusPrepayItemShowsTheAdvancedWindowOnThePrepayPage()
        {
            try
            {
                running.Program.LeaveThePrepayPage();
                Assert.True(running.Program.ClickPrepayTrayItem());
                Assert.True(running.Program.PrepayPageShows());
            }
            finally
            {
                running.Program.ShowStandardWindow();
            }
        }
    }
}
