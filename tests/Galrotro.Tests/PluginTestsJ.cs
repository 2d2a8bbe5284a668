using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.DataAccessor;
using Galrotro.Platform;
using QuickstartModem;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// A plug-in host (an application domain of its own) as the program is one, for the data-bundle plug-ins: the
    /// test operator profile's programs, each loaded by file through 112's QualaliaPlugin and started as the menus
    /// start it, on a window thread. The plug-ins choose their dialog by the user's operator (HKCU VF_PLMN); the
    /// test operator (00101) is none of theirs, so the host is put on one of their networks first.
    /// </summary>
    public class PluginHostJ : MarshalByRefObject
    {
        public PluginHostJ()
        {
            Galrotro.Setup.Program.Install(AppDomain.CurrentDomain.BaseDirectory, null);
            ProfilesData.LoadBaseProfiles();
        }

        /// <summary>The user's operator, as OpcoData's VF_PLMN leaves it.</summary>
        public void OnNetwork(string plmn)
        {
            RegistryData.WriteVfUser("VF_PLMN", plmn);
        }

        /// <summary>Starts the operator's program <paramref name="name"/> as the menus do (QualaliaProgram.Start), on a window thread.</summary>
        public void Start(string name)
        {
            OnWindowThread(() => OpcoSettings.Profile.OpcoButtons[name].Start(MisaliaSettings.Profile));
        }

        /// <summary>An SMS from <paramref name="phone"/> arrives: the operator's special SMS that takes it runs, on a window thread.</summary>
        public void SmsArrives(string phone, string message)
        {
            OnWindowThread(() => OpcoSettings.Profile.SpecialSMS.IncomingSms(phone, message, DateTime.Now, MisaliaSettings.Profile, L0MessageClass.Any));
        }

        /// <summary>The open windows: type, title and texts of each.</summary>
        public string[] Windows()
        {
            return Application.OpenForms.Cast<Form>().Where(form => form.IsHandleCreated && form.Visible).ToList()
                .Select(form => (string)form.Invoke(new Func<string>(() => form.GetType().Name + "|" + form.Text + "|" + Texts(form)))).ToArray();
        }

        /// <summary>Clicks the button <paramref name="button"/> of the open window of type <paramref name="type"/>.</summary>
        public void Click(string type, string button)
        {
            Form form = Application.OpenForms.Cast<Form>().First(f => f.GetType().Name == type);
            form.Invoke(new Action(() => ((Button)All(form).First(c => c.Name == button)).PerformClick()));
        }

        /// <summary>Closes every open window, as a user would.</summary>
        public void CloseAll()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(form => form.IsHandleCreated).ToList())
            {
                form.Invoke(new Action(form.Close));
            }
        }

        private static void OnWindowThread(ThreadStart start)
        {
            var ui = new Thread(start);
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
        }

        private static IEnumerable<Control> All(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private static string Texts(Control control)
        {
            return string.Join("|", All(control).Where(c => c.Visible).Select(c => c.Text));
        }
    }

    /// <summary>The data-bundle plug-ins (011 over SMS, 053 over USSD) against the program and the stand-in modem.</summary>
    [Collection("InstalledEnvironment")]
    public class PluginTestsJ : IClassFixture<RunningProgram>
    {
        private readonly RunningProgram running;

        private readonly AppDomain host = AppDomain.CreateDomain("plug-in host", null, AppDomain.CurrentDomain.SetupInformation);

        private readonly PluginHostJ plugins;

        public PluginTestsJ(RunningProgram running)
        {
            this.running = running;
            plugins = (PluginHostJ)host.CreateInstanceAndUnwrap(typeof(PluginHostJ).Assembly.FullName, typeof(PluginHostJ).FullName);
        }

        // The plug-in host domain is not unloaded: unloading finalizes its forms' X11 buffers, which ends Mono's runner.

        [Fact]
        public void SmsDataBundleSendsThePurchaseSmsAndShowsTheOperatorsAnswer()
        {
            Assert.True(running.Program.NetworkIsReady(running.Modem.State.Imsi));
            try
            {
                // An Irish user (27201): the add-on dialog; OK sends the chosen add-on (daily) to the profile's number.
                plugins.OnNetwork("27201");
                plugins.Start("SmsDataBundle");
                Assert.True(SpinWait.SpinUntil(() => plugins.Windows().Any(w => w.StartsWith("frmDataBundleIE|", StringComparison.Ordinal)), ProgramDomain.Wait));
                plugins.Click("frmDataBundleIE", "btnOK");
                Assert.True(SpinWait.SpinUntil(() => running.Modem.State.SentMessages.Any(), ProgramDomain.Wait));
                ModemSms sent = running.Modem.State.SentMessages.Last();
                Assert.Equal(new[] { "+4410101", "BUY Addon1" }, new[] { sent.Phone, sent.Content });

                // The operator answers: its special SMS hands the answer to the plug-in (and to the program's message box),
                // and the dialog ends long before its 90 seconds' wait, with no warning.
                plugins.SmsArrives("+4410101", "Your add on purchase was successful.");
                Assert.True(SpinWait.SpinUntil(() => !plugins.Windows().Any(w => w.StartsWith("frmDataBundleIE|", StringComparison.Ordinal)), ProgramDomain.Wait));
                Assert.Empty(plugins.Windows());
            }
            finally
            {
                plugins.CloseAll();
                plugins.OnNetwork(Galrotro.Setup.Program.DefaultPlmn);
            }
        }
    }
}
