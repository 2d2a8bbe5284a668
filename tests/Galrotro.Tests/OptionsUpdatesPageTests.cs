using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Platform;
using QUALALIA.InstanceProvider.Impl;
using QuickstartModem;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The Options dialog's updates page (095's UpdatesPresenter on 094's UpdatesModel, whose internet check is 047's
    /// EnhancedConnectionDetection): it shows the update interval of the user's profile, and its Check now checks the
    /// internet first.
    /// </summary>
    public partial class MainProgramDomain
    {
        /// <summary>The profile's update interval set to another one, then the Options dialog opened: the interval set and
        /// the one the updates page shows; the dialog is cancelled and the interval set back.</summary>
        public string[] UpdatesPageInterval()
        {
            var core = ObjectFactory.GetObject<ICoreInstanceProvider>("CoreInstanceProvider").GetInstanceOf<IL2CoreGuiSeparation>();
            UpdateMode before = core.MisaliaSettingsProfileUpdateMobileConnectUpdate;
            UpdateMode chosen = before == UpdateMode.Monthly ? UpdateMode.Never : UpdateMode.Monthly;
            core.MisaliaSettingsProfileUpdateMobileConnectUpdate = chosen;
            try
            {
                Form dialog = OptionsShow();
                string shown = (string)OptionsInvoke((Func<string>)(() => OptionsPages(dialog).OfType<IUpdatesView>().Single().Updates.ToString()));
                OptionsClick(dialog, "btnCancel");
                OptionsClose(dialog);
                return new[] { chosen.ToString(), shown };
            }
            finally
            {
                OptionsCancel("OptionView");
                core.MisaliaSettingsProfileUpdateMobileConnectUpdate = before;
            }
        }

        /// <summary>The updates page's Check now clicked while connected, the internet check pointed at a name that never
        /// resolves (RFC 6761), whatever this machine's network: whether the product's no-internet message shows; the box
        /// and the dialog are closed and the check's host set back.</summary>
        public bool CheckUpdatesNowWithoutInternet()
        {
            var detection = ObjectFactory.GetObject<Galrotro.Contracts.Model.IEnhancedInternetDetection>("EnhancedConnectionDetection");
            // The check asks its service manager (067's) for the connected service.
            var services = (Galrotro.Gui.Interfaces.Adapter.IServiceManager)detection.GetType().GetProperty("ServiceManager").GetValue(detection, null);
            if (!SpinWait.SpinUntil(() => services.GetConnectedService() != null, Wait))
            {
                throw new TimeoutException("the program has no connected service");
            }

            string host = detection.AnchorPointHostName;
            detection.AnchorPointHostName = "internet.invalid";
            try
            {
                string text = (string)OptionsInvoke((Func<string>)(() => EnvironmentData.GetInstance().Languages.ReadMessage(MessageID.NoConnectionWalledGarden).Text));
                Form dialog = OptionsShow();
                OptionsInvoke((Action)(() =>
                {
                    Control page = OptionsPages(dialog).Single(c => c is IUpdatesView);
                    dialog.Controls.OfType<ListBox>().Single().SelectedIndex = page.Parent.Controls.IndexOf(page);
                }));
                OptionsClick(dialog, "btnCheck");
                Form box = null;
                bool shown = SpinWait.SpinUntil(() => (box = OptionsMessageBox(text)) != null, Wait);
                if (shown)
                {
                    OptionsClick(box, "button0");
                }

                OptionsClick(dialog, "btnCancel");
                OptionsClose(dialog);
                return shown;
            }
            finally
            {
                OptionsCancel("MessageBoxExForm", "OptionView");
                detection.AnchorPointHostName = host;
            }
        }
    }

    public partial class MainProgramTests
    {
        [Fact]
        public void TheOptionsUpdatesPageShowsTheProfilesUpdateInterval()
        {
            string[] interval = running.Program.UpdatesPageInterval();
            Assert.Equal(interval[0], interval[1]);
        }

        [Fact]
        public void TheUpdatesPagesCheckNowWithoutInternetShowsTheNoInternetMessage()
        {
            MainProgramDomain program = running.Program;
            ModemServer modem = running.Modem;
            Assert.True(program.NetworkIsReady(modem.State.Imsi), "network");
            program.ShowStandardWindow();
            Assert.True(SpinWait.SpinUntil(() => program.Texts().Contains("Connect"), ProgramDomain.Wait), string.Join(" | ", program.Texts()));
            program.ClickConnectButton();
            try
            {
                Assert.True(SpinWait.SpinUntil(() => program.Texts().Contains("Disconnect"), ProgramDomain.Wait), string.Join(" | ", program.Texts()));
                Assert.True(program.CheckUpdatesNowWithoutInternet());
            }
            finally
            {
                if (program.Texts().Contains("Disconnect"))
                {
                    program.ClickConnectButton();
                }

                SpinWait.SpinUntil(() => modem.State.ConnectionState == ModemConnectionState.Disconnected, ProgramDomain.Wait);
            }
        }
    }
}
