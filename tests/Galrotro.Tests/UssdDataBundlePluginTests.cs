using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Data;
using Galrotro.Platform;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>The user's operator in the running program, as the plug-ins read it.</summary>
    public partial class MainProgramDomain
    {
        /// <summary>The user's operator (HKCU VF_PLMN), as OpcoData's VF_PLMN leaves it.</summary>
        public void OnNetwork(string plmn)
        {
            RegistryData.WriteVfUser("VF_PLMN", plmn);
        }
    }

    /// <summary>
    /// The USSD data-bundle plug-in (053) from its profile entry in the running program: it sends through the program's own
    /// remoting server (Utilities.RemotingInterface, which 083's QualaliaRemoting sets in the program), so it runs there.
    /// </summary>
    public partial class MainProgramTests
    {
        [Fact]
        public void UssdDataBundleSendsTheEntrysCodeAndShowsTheNetworksAnswerAsItsChoices()
        {
            MainProgramDomain program = running.Program;
            Assert.True(program.NetworkIsReady(running.Modem.State.Imsi));
            try
            {
                // A user on 62002: the entry's code "*125#" goes by USSD through the core to the modem, and the answer's
                // lines are the dialog's choices; the program's start returns when the dialog closes.
                program.OnNetwork("62002");
                var start = new Thread(() => program.StartOperatorProgram("BuyDataBundle")) { IsBackground = true };
                start.Start();
                Assert.True(SpinWait.SpinUntil(() => running.Modem.State.LastUssdRequest == "*125#", ProgramDomain.Wait), running.Modem.State.LastUssdRequest);
                // The stand-in network's answer "Unknown service code *125#": its number ("Unknown") is the choice's tag, the rest its text.
                Assert.True(SpinWait.SpinUntil(() => program.CloseWindowShowing("service code *125#") != null, ProgramDomain.Wait));
                Assert.True(start.Join(ProgramDomain.Wait));
            }
            finally
            {
                program.OnNetwork(Galrotro.Setup.Program.DefaultPlmn);
            }
        }
    }

    /// <summary>
    /// 053's bundle choice (frmSelectOptionZA) alone, in a plug-in host of its own: its Buy goes through
    /// Utilities.RemotingInterface, which the host sets to a network that answers each USSD request with one reply and code.
    /// </summary>
    public class UssdOptionDialogHost : MarshalByRefObject
    {
        /// <summary>Shows the choice and clicks Buy; returns the title of the box that then ends it, or null when none
        /// shows within <paramref name="seconds"/>.</summary>
        public string Buy(string reply, UssdResultCode code, int seconds)
        {
            Utilities.RemotingInterface = (IConnectionServices)new UssdNetwork(reply, code).GetTransparentProxy();
            Assembly plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Bin", "Galrotro.Plugin.UssdDataBundle.dll"));
            var ui = new Thread(() =>
            {
                var dialog = (Form)Activator.CreateInstance(plugin.GetType("Galrotro.Plugin.UssdDataBundle.frmSelectOptionZA"));
                dialog.GetType().GetProperty("SendPattern").SetValue(dialog, "*125*%PARAM%#");
                dialog.GetType().GetProperty("Simu").SetValue(dialog, plugin.GetType("Galrotro.Plugin.UssdDataBundle.Simulation").GetMethod("GetInstance").Invoke(null, new object[] { "DataBundle" }));
                dialog.Controls["opt1"].Tag = "1";
                dialog.Shown += (s, e) => ((Button)dialog.Controls["btnOK"]).PerformClick();
                dialog.ShowDialog();
            }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Form box = null;
            SpinWait.SpinUntil(() =>
            {
                try
                {
                    box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.IsHandleCreated);
                }
                catch (InvalidOperationException)
                {
                }

                return box != null;
            }, seconds * 1000);
            return box == null ? null : (string)box.Invoke(new Func<string>(() => { string title = box.Text; box.Close(); return title; }));
        }

        private class UssdNetwork : RealProxy
        {
            private readonly string reply;

            private readonly UssdResultCode code;

            public UssdNetwork(string reply, UssdResultCode code) : base(typeof(IConnectionServices))
            {
                this.reply = reply;
                this.code = code;
            }

            /// <summary>SendReceiveUssd(type, text, timeout, out code) is the dialog's only call.</summary>
            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                return new ReturnMessage(reply, new object[] { call.Args[0], call.Args[1], call.Args[2], code }, 4, call.LogicalCallContext, call);
            }
        }
    }

    [Collection("InstalledEnvironment")]
    public class UssdDataBundleOptionTests
    {
        // The plug-in host domain is not unloaded: unloading finalizes its forms' X11 buffers, which ends Mono's runner.

        [Fact]
        public void UssdDataBundleBuyEndsWhenTheNetworkEndsTheSession()
        {
            var host = (UssdOptionDialogHost)AppDomain.CreateDomain("plug-in host", null, AppDomain.CurrentDomain.SetupInformation)
                .CreateInstanceAndUnwrap(typeof(UssdOptionDialogHost).Assembly.FullName, typeof(UssdOptionDialogHost).FullName);

            // A result code the dialog lists no case for: the purchase failed, and the dialog says so at once.
            Assert.Equal("Select once-off data bundle", host.Buy("Service not available", UssdResultCode.Terminated, 10));
        }
    }
}
