using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.DataAccessor;
using Galrotro.Platform;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// A plug-in host (here an application domain of its own) as the program is one: the test operator profile's
    /// entries, each loaded by file through 112's QualaliaPlugin (a program's plug-in started as the shortcut bar and
    /// the menus start it, an incoming SMS's plug-in as the SMS handling runs it). The windows a plug-in opens are
    /// read and closed as a user would.
    /// </summary>
    public class PluginHost : MarshalByRefObject
    {
        public PluginHost()
        {
            Galrotro.Setup.Program.Install(AppDomain.CurrentDomain.BaseDirectory, null);
            ProfilesData.LoadBaseProfiles();
        }

        /// <summary>Starts the operator's program <paramref name="name"/> as the shortcut bar does (QualaliaProgram.Start).</summary>
        public object StartProgram(string name)
        {
            QualaliaProgram program = OpcoSettings.Profile.OpcoButtons[name];
            program.Start(MisaliaSettings.Profile);
            return program.Plugin.Plugin.GetType().FullName;
        }

        /// <summary>An SMS from <paramref name="phone"/> arrives: the operator's special SMS that takes it runs its plug-in.</summary>
        public bool SmsArrives(string phone, string message)
        {
            return OpcoSettings.Profile.SpecialSMS.IncomingSms(phone, message, DateTime.Now, MisaliaSettings.Profile, L0MessageClass.Any) != null;
        }

        /// <summary>
        /// The network panel of a connection view, as the program's plug-in <paramref name="name"/> leaves it for the
        /// device model <paramref name="model"/> when the last used one was <paramref name="lastModel"/>.
        /// </summary>
        public bool NetworkPanelEnabled(string name, string model, string lastModel)
        {
            RegistryData.WriteLastRecentlyUsed("Model", lastModel);
            QualaliaPlugin plugin = OpcoSettings.Profile.OpcoButtons[name].Plugin;
            if (plugin.State == L0PluginState.NotActivated)
            {
                plugin.Activate();
            }

            plugin.Param = model;
            using (var view = new Form())
            {
                var group = new Panel();
                var panelNetwork = new Panel { Name = "panelNetwork" };
                group.Controls.Add(panelNetwork);
                view.Controls.Add(group);
                Assert.Null(plugin.Execute(view, MisaliaSettings.Profile));
                return panelNetwork.Enabled;
            }
        }

        /// <summary>
        /// Starts the program <paramref name="arg"/> ("program") or lets an SMS from <paramref name="arg"/> arrive ("sms") on a
        /// window thread; each window that opens meanwhile is read (type, title, texts) and closed. The USSD dialog is read
        /// once it shows the answer; the APN check's dialog is left to close itself at the end of its check.
        /// </summary>
        public string[] RunAndAnswer(string what, string arg, int seconds)
        {
            var seen = new List<string>();
            var done = new ManualResetEvent(false);
            var ui = new Thread(() =>
            {
                try
                {
                    if (what == "program")
                    {
                        StartProgram(arg);
                    }
                    else
                    {
                        SmsArrives(arg, "Your data bundle is active. See http://127.0.0.1/bundle");
                    }
                }
                catch (Exception ex)
                {
                    lock (seen)
                    {
                        seen.Add("Exception|" + ex);
                    }
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            DateTime until = DateTime.Now.AddSeconds(seconds);
            var closed = new HashSet<Form>();
            while (DateTime.Now < until)
            {
                Thread.Sleep(500);
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (closed.Contains(form) || !form.IsHandleCreated)
                    {
                        continue;
                    }

                    string texts = (string)form.Invoke(new Func<string>(() => form.GetType().Name + "|" + form.Text + "|" + Texts(form)));
                    if ((form.GetType().Name == "FormUssdDialog" && !texts.Contains("|Data used") || form.GetType().Name == "frmApnChecker") && DateTime.Now < until.AddSeconds(-2))
                    {
                        continue;
                    }

                    lock (seen)
                    {
                        seen.Add(texts);
                    }

                    closed.Add(form);
                    form.Invoke(new Action(form.Close));
                }

                if (seen.Count > 0 && !ui.IsAlive && Application.OpenForms.Count == 0)
                {
                    break;
                }
            }

            ui.Join(TimeSpan.FromSeconds(5));
            lock (seen)
            {
                return seen.ToArray();
            }
        }

        private static string Texts(Control control)
        {
            return string.Join("|", control.Controls.Cast<Control>().Select(c => c.Text + (c.Controls.Count > 0 ? "|" + Texts(c) : string.Empty)));
        }
    }

    /// <summary>The plug-ins that need no modem: loaded from their profile entries in a plug-in host.</summary>
    [Collection("InstalledEnvironment")]
    public class PluginTests
    {
        private readonly AppDomain host = AppDomain.CreateDomain("plug-in host", null, AppDomain.CurrentDomain.SetupInformation);

        private readonly PluginHost plugins;

        public PluginTests()
        {
            plugins = (PluginHost)host.CreateInstanceAndUnwrap(typeof(PluginHost).Assembly.FullName, typeof(PluginHost).FullName);
        }

        // The plug-in host domain is not unloaded: unloading finalizes its forms' X11 buffers, which ends Mono's runner.

        [Fact]
        public void ShowMessageBoxExShowsTheOperatorsSmsInItsBox()
        {
            string[] seen = plugins.RunAndAnswer("sms", "+4410100", 30);

            // Parameter "title;icon;buttons" of the profile's entry: the title, no icon, OK.
            string box = Assert.Single(seen);
            Assert.StartsWith("Form|Test Network|", box);
            Assert.Contains("Your data bundle is active.", box);
        }

        [Fact]
        public void MobileConnectionProfileViewLocksTheNetworkPanelForTheSameDeviceModelOnly()
        {
            Assert.False(plugins.NetworkPanelEnabled("MobileConnectionProfileView", "QuickStart", " quickstart "));
            Assert.True(plugins.NetworkPanelEnabled("MobileConnectionProfileView", "QuickStart", "Other modem"));
        }

        [Fact]
        public void MbbGuiConfigurationLoadsFromItsProgramAndDoesNothing()
        {
            Assert.Equal("Galrotro.Plugin.MbbGuiConfiguration.MbbGuiConfiguration", plugins.StartProgram("MbbGuiConfiguration"));
        }
    }

    /// <summary>The plug-ins that work through the program: the program running against the stand-in modem.</summary>
    [Collection("InstalledEnvironment")]
    public class ProgramPluginTests : IClassFixture<RunningProgram>
    {
        private readonly RunningProgram running;

        private readonly AppDomain host = AppDomain.CreateDomain("plug-in host", null, AppDomain.CurrentDomain.SetupInformation);

        private readonly PluginHost plugins;

        public ProgramPluginTests(RunningProgram running)
        {
            this.running = running;
            plugins = (PluginHost)host.CreateInstanceAndUnwrap(typeof(PluginHost).Assembly.FullName, typeof(PluginHost).FullName);
        }

        // The plug-in host domain is not unloaded: unloading finalizes its forms' X11 buffers, which ends Mono's runner.

        [Fact]
        public void ApnCheckerTriesTheProfilesApnsOrFirstAsksToUnplugTheLanWhileAnotherNetworkIsUp()
        {
            bool lanUp = NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up &&
                n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.NetworkInterfaceType != NetworkInterfaceType.Tunnel);
            Assert.True(running.Program.NetworkIsReady(running.Modem.State.Imsi));
            string[] seen = plugins.RunAndAnswer("program", "ApnChecker", 60);

            if (lanUp)
            {
                // The checker asks the user (OK, Cancel) to unplug the LAN before it tries any APN; Cancel ends the check.
                Assert.Contains(seen, s => s.StartsWith("MessageBoxForm|" + CommonStrings.DefaultDisplayNameMainApplication + "|", StringComparison.Ordinal));
                Assert.DoesNotContain(seen, s => s.StartsWith("frmApnChecker|", StringComparison.Ordinal));
                Assert.NotEqual(QuickstartModem.ModemConnectionState.Connected, running.Modem.State.ConnectionState);
            }
            else
            {
                // No other network: the dialog connects with the profile's APNs in turn through VMCAPI and the core; the anchor
                // server (the code's preset) does not answer through them, so the outcome (OK alone) says none connects, and
                // the connection is ended.
                Assert.Equal(new[] { "MessageBoxForm|" + CommonStrings.DefaultDisplayNameMainApplication + "|OK" }, seen);
                Assert.NotEqual(0UL, running.Modem.State.TotalDownload);
                Assert.True(SpinWait.SpinUntil(() => running.Modem.State.ConnectionState == QuickstartModem.ModemConnectionState.Disconnected, ProgramDomain.Wait));
            }
        }
    }
}
