using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Gui.Factory;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.View.Shared;
using QUALALIA.InstanceProvider.Impl;
using QuickstartModem;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The advanced window's Usage page as the ribbon's tab selects it: 130's presenter and view on 094's UsageModel,
    /// which asks 067's ServiceManager for the connection's bytes (the core's count from the Quick Start SDK, which
    /// reads the modem's counters) and checks the user's limit (112's Usage); its Limits tools run 094's commands
    /// through the objects configuration's CommandFactory entries.
    /// </summary>
    public partial class MainProgramDomain
    {
        /// <summary>Another tab selected, then the Usage tab, as their tab buttons select them (the page counts anew
        /// when it is activated). Returns at once: a limit's warning is modal on the GUI thread.</summary>
        public void SelectUsagePage()
        {
            Infragistics.Win.UltraWinToolbars.Ribbon ribbon = ObjectFactory.GetObject<Toolbar>("Toolbar").Ribbon;
            mainForm.BeginInvoke((Action)(() =>
            {
                ribbon.SelectedTab = ribbon.Tabs.First(tab => tab.Key != "UsageRibbonTab");
                ribbon.SelectedTab = ribbon.Tabs["UsageRibbonTab"];
            }));
        }

        /// <summary>The mobile usage the page's usage control shows, selected as a click selects it: its text and its
        /// volume in bytes (from the unit the usage shows); null while the page shows none.</summary>
        public string[] ShownMobileUsage()
        {
            Control page = ObjectFactory.GetObject<IPresenter>("UsagePresenter").ContentControl;
            return (string[])mainForm.Invoke((Func<string[]>)(() =>
            {
                Control control = page.Controls.Cast<Control>().FirstOrDefault(c => (c.GetType().GetProperty("Usage", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(c, null) as IUsage)?.ConnectionTypeIsMobile == true);
                if (control == null)
                {
                    return null;
                }

                var usage = (IUsage)control.GetType().GetProperty("Usage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control, null);
                if (ObjectFactory.GetObject<IUsageModel>("UsageModel").SelectedUsage != usage)
                {
                    typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0) });
                }

                double bytes = usage.ActualUsage * Math.Pow(1024, usage.LimitUnit == LimitUnit.Megabyte ? 2 : 3);
                return new[] { usage.ActualUsageString, bytes.ToString("R", CultureInfo.InvariantCulture), usage.LimitUnit.ToString() };
            }));
        }

        /// <summary>The Limits group's Warnings tool ("warn when exceeded") as its command runs.</summary>
        public void SetUsageWarning(bool warnWhenExceeded)
        {
            var tool = (IKeyObject)ObjectFactory.GetObject<Toolbar>("Toolbar").Tools["UsageRibbonTab.Limits.Warnings"];
            mainForm.Invoke((Action)(() => CommandFactory.PerformCommand(tool, new Option<WarningOptions>(null, WarningOptions.WarnWhenExceeded, warnWhenExceeded))));
        }

        /// <summary>The Limits group's Limit tool as its command runs, in the unit the page shows.</summary>
        public void SetUsageLimit(int limit)
        {
            var tool = (IKeyObject)ObjectFactory.GetObject<Toolbar>("Toolbar").Tools["UsageRibbonTab.Limits.Limit"];
            mainForm.Invoke((Action)(() => CommandFactory.PerformCommand(tool, new Option<int>(null, limit, true))));
        }

        /// <summary>The texts of the message box the program shows (072's MessageBoxEx), closed then with its button;
        /// null when none shows within <paramref name="wait"/>.</summary>
        public string[] CloseMessageBox(TimeSpan wait)
        {
            Form box = null;
            if (!SpinWait.SpinUntil(() => (box = OpenForms().FirstOrDefault(f => f.Name == "MessageBoxExForm" && f.Visible)) != null, wait))
            {
                return null;
            }

            // A box that is closing has no buttons left.
            string[] texts = (string[])box.Invoke((Func<string[]>)(() =>
            {
                Button button = box.Controls.OfType<Button>().FirstOrDefault();
                button?.PerformClick();
                return button == null ? new string[0] : new[] { box.Text }.Concat(box.Controls.Cast<Control>().Select(c => c.Text)).ToArray();
            }));
            SpinWait.SpinUntil(() => box.IsDisposed || !box.Visible, wait);
            return texts;
        }
    }

    public partial class MainProgramTests
    {
        [Fact]
        public void TheUsagePageCountsTheModemsBytesAndALimitSetOnItWarns()
        {
            MainProgramDomain program = running.Program;
            ModemServer modem = running.Modem;
            ulong downloadRate = modem.State.DownloadRate;
            Assert.True(program.NetworkIsReady(modem.State.Imsi), "network");
            // The connect button is the standard window's.
            program.ShowStandardWindow();
            Assert.True(SpinWait.SpinUntil(() => program.ConnectionNames().Any(name => name.StartsWith(modem.State.OperatorName + " ")), ProgramDomain.Wait),
                string.Join(" | ", program.ConnectionNames().Concat(program.Texts())));
            Assert.True(SpinWait.SpinUntil(() => program.Texts().Contains("Connect"), ProgramDomain.Wait), string.Join(" | ", program.Texts()));
            // The modem is told to count 64 MB a second while connected.
            modem.State.DownloadRate = 64 * 1024 * 1024;
            program.ClickConnectButton();
            try
            {
                Assert.True(SpinWait.SpinUntil(() => modem.State.ConnectionState == ModemConnectionState.Connected, ProgramDomain.Wait), "modem " + modem.State.ConnectionState);
                Assert.True(SpinWait.SpinUntil(() => program.Texts().Contains("Disconnect"), ProgramDomain.Wait), string.Join(" | ", program.Texts()));

                // The page shows the bytes the modem counted: between its count a few polls before and after.
                string[] shown = null;
                ulong before = 0, after = 0;
                Assert.True(SpinWait.SpinUntil(() =>
                {
                    before = modem.State.CurrentDownload + modem.State.CurrentUpload;
                    program.SelectUsagePage();
                    CloseMessageBoxes(program);
                    shown = program.ShownMobileUsage();
                    after = modem.State.CurrentDownload + modem.State.CurrentUpload;
                    return shown != null && double.Parse(shown[1], CultureInfo.InvariantCulture) > 0;
                }, ProgramDomain.Wait), shown == null ? "no mobile usage shown" : string.Join(" | ", shown));
                double bytes = double.Parse(shown[1], CultureInfo.InvariantCulture);
                Assert.InRange(bytes, before - 5.0 * (modem.State.DownloadRate + modem.State.UploadRate), after);

                // A limit of 1 (in the unit the page shows) with its warning on: once the count passes it, the page's
                // next count warns.
                program.SetUsageWarning(true);
                program.SetUsageLimit(1);
                string[] boxes = null;
                Assert.True(SpinWait.SpinUntil(() =>
                {
                    program.SelectUsagePage();
                    boxes = CloseMessageBoxes(program);
                    return boxes.Any(text => text.StartsWith("You have reached your mobile usage limit: ", StringComparison.Ordinal));
                }, ProgramDomain.Wait), "no warning: " + string.Join(" | ", boxes));
            }
            finally
            {
                modem.State.DownloadRate = downloadRate;
                program.SetUsageWarning(false);
                if (program.Texts().Contains("Disconnect"))
                {
                    program.ClickConnectButton();
                    SpinWait.SpinUntil(() => modem.State.ConnectionState == ModemConnectionState.Disconnected, ProgramDomain.Wait);
                }
            }
        }

        /// <summary>Closes the message boxes the page shows (the disclaimer on its bill's names shows each time it
        /// opens, as the profile has it): their texts.</summary>
        private static string[] CloseMessageBoxes(MainProgramDomain program)
        {
            var texts = new System.Collections.Generic.List<string>();
            string[] box;
            while ((box = program.CloseMessageBox(TimeSpan.FromSeconds(2))) != null)
            {
                texts.AddRange(box);
            }

            return texts.ToArray();
        }
    }
}
