using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Resources;
using Galrotro.View.Shared;
using QuickstartModem;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The Status page's connected mobile row (095's ConnectionStatusControl on 105's MainConnection): its throughput,
    /// time connected and volume, which the core counts from the stand-in modem's bytes (085's CurrentNetwork answer).
    /// </summary>
    public partial class MainProgramDomain
    {
        /// <summary>The connected mobile row's downlink and uplink speed, time connected and volume, as its elements read
        /// them; none while no mobile row is connected.</summary>
        public string[] ConnectedMobileRowTraffic()
        {
            Control page = ShowAdvancedPage("StatusRibbonTab", "StatusPresenter");
            return OnGui(() => Controls(page).OfType<ListItem<IMainConnection>>().Select(row => row.Item)
                .Where(connection => connection != null && connection.ServiceMode == ServiceType.Mobile && connection.State == State.Connected)
                .SelectMany(connection => new[] { connection.DownlinkSpeed, connection.UplinkSpeed, connection.ConnectionTime.ToString(), connection.CurrentDataTransfer }).ToArray());
        }
    }

    public partial class MainProgramTests
    {
        [Fact]
        public void TheStatusPagesConnectedMobileRowShowsTheModemsThroughputTimeAndVolume()
        {
            MainProgramDomain program = running.Program;
            ModemServer modem = running.Modem;
            try
            {
                Assert.True(program.NetworkIsReady(modem.State.Imsi));
                program.ShowStandardWindow();
                Assert.True(SpinWait.SpinUntil(() => program.Texts().Contains("Connect"), ProgramDomain.Wait));
                program.ClickConnectButton();
                // The modem sends 48000 bytes a second down and 8000 up: both speeds shown, the downlink's the higher,
                // a time connected, and a volume (1024 bytes a unit step) of some of the bytes the modem has counted.
                string[] traffic = null;
                Func<string, double> number = text => double.Parse(text.Split(' ')[0], CultureInfo.InvariantCulture);
                Assert.True(SpinWait.SpinUntil(() => (traffic = program.ConnectedMobileRowTraffic()).Length == 4 && number(traffic[0]) > number(traffic[1]) && number(traffic[1]) > 0
                    && traffic[0].Split(' ')[1] == traffic[1].Split(' ')[1] && TimeSpan.Parse(traffic[2]) > TimeSpan.Zero && number(traffic[3]) > 0, ProgramDomain.Wait),
                    string.Join(" | ", traffic ?? new string[0]));
                ulong bytes = modem.State.CurrentDownload + modem.State.CurrentUpload;
                string unit = traffic[3].Split(' ')[1];
                double shown = number(traffic[3]) * Math.Pow(1024, Array.IndexOf(new[] { Strings.LabelUnitB, Strings.UsagePrefVolumeKB, Strings.UsagePrefVolumeMB, Strings.UsagePrefVolumeGB }, unit));
                Assert.True(shown <= bytes, traffic[3] + " of the modem's " + bytes + " bytes");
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
    }
}
