using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>CallCommand's USSD dialog from its profile entry (a program of its own: a USSD request still open in the core, as SendUssd's, holds the next one back).</summary>
    [Collection("InstalledEnvironment")]
    public class CallCommandDialogTests : IClassFixture<RunningProgram>
    {
        private readonly RunningProgram running;

        private readonly AppDomain host = AppDomain.CreateDomain("plug-in host", null, AppDomain.CurrentDomain.SetupInformation);

        private readonly PluginHost plugins;

        public CallCommandDialogTests(RunningProgram running)
        {
            this.running = running;
            plugins = (PluginHost)host.CreateInstanceAndUnwrap(typeof(PluginHost).Assembly.FullName, typeof(PluginHost).FullName);
        }

        // The plug-in host domain is not unloaded: unloading finalizes its forms' X11 buffers, which ends Mono's runner.

        [Fact]
        public void CallCommandsDialogSendsTheEntrysCodeAndShowsTheAnswer()
        {
            Assert.True(running.Program.NetworkIsReady(running.Modem.State.Imsi));

            // The entry's parameter "*101#": the dialog sends it through VMCAPI and the core, and shows the network's answer.
            string[] seen = plugins.RunAndAnswer("program", "CallCommand", 40);

            Assert.Equal("*101#", running.Modem.State.LastUssdRequest);
            string dialog = Assert.Single(seen);
            Assert.StartsWith("FormUssdDialog|", dialog);
            Assert.Matches(@"\|Data used: \d+ bytes", dialog);
        }
    }

    /// <summary>An operator's program started in the running program as its shortcut bar starts it, and the windows the program then shows.</summary>
    public partial class MainProgramDomain
    {
        /// <summary>The operator's program <paramref name="name"/> started on the window's thread as the shortcut bar starts it (QualaliaProgram.Start).</summary>
        public void StartOperatorProgram(string name)
        {
            mainForm.Invoke((Action)(() => Galrotro.DataAccessor.OpcoSettings.Profile.OpcoButtons[name].Start(Galrotro.DataAccessor.MisaliaSettings.Profile)));
        }

        /// <summary>The operator's prepaid top-up as its "TopUp" entry asks for it (082's QualaliaProgramStart): the voucher window
        /// (124's frmVoucherCode through 094's PrepayTopUpModel), shown modal on the window's thread.</summary>
        public void RequestTopUp()
        {
            mainForm.BeginInvoke((Action)(() => Galrotro.Core.CoreInstanceProvider.CoreInstanceProvider.Instance.GetInstanceOf<Galrotro.Core.Contracts.IL2CoreGuiSeparation>().VoucherData.RequestPrepaidTopUp()));
        }

        /// <summary>The voucher window's code typed in and its OK button pressed (a null code only looks for the window); false while the window is not shown.</summary>
        public bool EnterVoucher(string code)
        {
            return (bool)mainForm.Invoke((Func<bool>)(() =>
            {
                Form window = OpenForms().FirstOrDefault(form => form.GetType().Name == "frmVoucherCode" && form.Visible);
                if (window == null || code == null)
                {
                    return window != null;
                }

                Controls(window).First(control => control.Name == "txtVoucherCode").Text = code;
                var ok = (Button)window.GetType().GetField("btnOK", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(window);
                ok.PerformClick();
                return true;
            }));
        }

        /// <summary>The first window other than the main window that shows <paramref name="text"/>, read (title and texts) and closed; null while none does.</summary>
        public string CloseWindowShowing(string text)
        {
            return (string)mainForm.Invoke((Func<string>)(() =>
            {
                Form window = OpenForms().FirstOrDefault(form => form != mainForm && form.Visible && Texts(form).Any(t => t != null && t.Contains(text)));
                if (window == null)
                {
                    return null;
                }

                string texts = string.Join("|", Texts(window));
                window.Close();
                return texts;
            }));
        }
    }

    public partial class MainProgramTests
    {
        [Fact]
        public void SendUssdInTheRunningProgramSendsItsCodeToTheModemAndTheWindowShowsTheAnswer()
        {
            MainProgramDomain program = running.Program;
            Assert.True(program.NetworkIsReady(running.Modem.State.Imsi));

            // SendUssd's program: its parameter "*100#" through VMCAPI and the core to the modem.
            program.StartOperatorProgram("SendUssd");
            Assert.True(SpinWait.SpinUntil(() => running.Modem.State.LastUssdRequest == "*100#", ProgramDomain.Wait), running.Modem.State.LastUssdRequest);

            // The answer reaches the window with the core's next event data: the Unsolicited message shows it.
            string balance = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Your balance is {0:0.00}", running.Modem.State.Balance);
            Assert.True(SpinWait.SpinUntil(() => program.CloseWindowShowing(balance) != null, ProgramDomain.Wait), balance);
        }

        [Fact]
        public void TheVoucherWindowSendsTheTopUpCodeByUssdAndTheAnswerShows()
        {
            MainProgramDomain program = running.Program;
            Assert.True(program.NetworkIsReady(running.Modem.State.Imsi));

            // The profile's voucher: USSD "*123*" + "%CODE%#", taken as accepted when the answer starts with "Top-up" (shown as it is).
            program.RequestTopUp();
            Assert.True(SpinWait.SpinUntil(() => program.EnterVoucher("1234567890"), ProgramDomain.Wait));
            Assert.True(SpinWait.SpinUntil(() => running.Modem.State.LastUssdRequest == "*123*1234567890#", TimeSpan.FromSeconds(60)), running.Modem.State.LastUssdRequest);
            // The voucher takes the answer: its window closes and the answer shows as it is.
            Assert.True(SpinWait.SpinUntil(() => !program.EnterVoucher(null), ProgramDomain.Wait));
            Assert.True(SpinWait.SpinUntil(() => program.CloseWindowShowing("Top-up of 10.00 done.") != null, ProgramDomain.Wait));
        }
    }
}
