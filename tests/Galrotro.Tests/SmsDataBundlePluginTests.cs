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
    /// A plug-in host (an application domain of its own) as the program is one, for the SMS data-bundle plug-in: the
    /// test operator profile's program, loaded by file through 112's QualaliaPlugin and started as the menus start
    /// it, on a window thread. The plug-in chooses its dialog by the user's operator (HKCU VF_PLMN); the test operator
    /// (00101) is none of its, so the host is put on one of its networks first.
    /// </summary>
    public class SmsDataBundlePluginHost : MarshalByRefObject
    {
        /// <summary>The running program's start made the install: the host loads the profiles as a later start does
        /// (a second install would renew the install time, and this load would then set the user up anew under the
        /// running core).</summary>
        public SmsDataBundlePluginHost()
        {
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

        /// <summary>The open windows: type, title and texts of each, as each window's own thread reads them.</summary>
        public string[] Windows()
        {
            var windows = new List<string>();
            foreach (Form form in OpenForms())
            {
                // A window closing meanwhile is no longer open: its thread may end without answering.
                try
                {
                    IAsyncResult read = form.BeginInvoke(new Func<string>(() => form.Visible ? form.GetType().Name + "|" + form.Text + "|" + Texts(form) : null));
                    string window = read.AsyncWaitHandle.WaitOne(5000) ? (string)form.EndInvoke(read) : null;
                    if (window != null)
                    {
                        windows.Add(window);
                    }
                }
                catch (InvalidOperationException)
                {
                }
            }

            return windows.ToArray();
        }

        /// <summary>Clicks the button <paramref name="button"/> of the open window of type <paramref name="type"/>, on the
        /// window's thread as a user's click comes. (Mono's Invoke runs the click on the caller's thread while the window's
        /// handle is still being made: the add-on dialog's timer then waited on the test's thread, which pumps no messages.)</summary>
        public void Click(string type, string button)
        {
            Form form = OpenForms().First(f => f.GetType().Name == type);
            form.EndInvoke(form.BeginInvoke(new Action(() => ((Button)All(form).First(c => c.Name == button)).PerformClick())));
        }

        /// <summary>Closes every open window, as a user would.</summary>
        public void CloseAll()
        {
            foreach (Form form in OpenForms())
            {
                try
                {
                    form.Invoke(new Action(form.Close));
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        /// <summary>The windows with a handle. Their threads add and remove them while the list is read: it is read
        /// again when it changed meanwhile.</summary>
        private static List<Form> OpenForms()
        {
            while (true)
            {
                try
                {
                    return Application.OpenForms.Cast<Form>().Where(form => form.IsHandleCreated).ToList();
                }
                catch (InvalidOperationException)
                {
                }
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

    /// <summary>The SMS data-bundle plug-in (011) against the program and the stand-in modem.</summary>
    [Collection("InstalledEnvironment")]
    public class SmsDataBundlePluginTests : IClassFixture<RunningProgram>
    {
        private readonly RunningProgram running;

        public SmsDataBundlePluginTests(RunningProgram running)
        {
            this.running = running;
        }

        // The plug-in host domain is not unloaded: unloading finalizes its forms' X11 buffers, which ends Mono's runner.

        [Fact]
        public void SmsDataBundleSendsThePurchaseSmsAndShowsTheOperatorsAnswer()
        {
            Assert.True(running.Program.NetworkIsReady(running.Modem.State.Imsi));
            var plugins = (SmsDataBundlePluginHost)AppDomain.CreateDomain("plug-in host", null, AppDomain.CurrentDomain.SetupInformation)
                .CreateInstanceAndUnwrap(typeof(SmsDataBundlePluginHost).Assembly.FullName, typeof(SmsDataBundlePluginHost).FullName);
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
