using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Gui.Factory;
using QuickstartModem;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The main program in an application domain of its own with MobileBroadband.exe.config: the core started as
    /// StartUp starts it (ProgramDomain.StartCore), then Program's start (067's Program.Run: StartInvisiblePart, which
    /// builds the GUI through 092's GuiFactory and the objects configuration, and the visible part, which starts the
    /// poll of the modem and runs the main window) on a GUI thread.
    /// </summary>
    public partial class MainProgramDomain : ProgramDomain
    {
        private Form mainForm;

        private Thread guiThread;

        private Exception failure;

        /// <returns>false when Program.Run ended without a failure before the window showed: the program asked for its
        /// restart (067's OnCurrentLibraryInfoChanged: the core chose the modem's library while the GUI started); this
        /// process then ends as RunFirstStart's does.</returns>
        public bool StartProgram()
        {
            guiThread = new Thread(() =>
            {
                try
                {
                    new QUALALIA.ApplicationHost.Impl.Program().Run();
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            // A background thread: the program a test closes may stay in its tray (the profile's exit mode), and the runner still ends.
            guiThread.IsBackground = true;
            guiThread.SetApartmentState(ApartmentState.STA);
            guiThread.Start();
            // Exceptions that cross back to the test's domain are serializable ones (xunit's are not).
            if (!SpinWait.SpinUntil(() => !guiThread.IsAlive || (mainForm = GuiFactory.GuiAdapter?.MainForm) != null && mainForm.IsHandleCreated, TimeSpan.FromSeconds(150)))
            {
                throw new TimeoutException("the main window was not shown within 150 s");
            }

            if (failure != null)
            {
                throw new InvalidOperationException("Program.Run failed before the main window was shown: " + failure);
            }

            if (!guiThread.IsAlive)
            {
                EndProcess();
                return false;
            }

            return true;
        }

        /// <summary>The install step and the start of a new user: the user's profile is made from the setup folder's
        /// template and the operator profile's buttons, not read from the one an earlier run saved (087's
        /// CheckAgainstOpCo keeps a saved button's destinations while the operator stays the same).</summary>
        public void StartCoreForANewUser()
        {
            Galrotro.Setup.Program.Install(AppDomain.CurrentDomain.BaseDirectory, null);
            File.Delete(Galrotro.Platform.EnvironmentData.GetInstance().FileSystem.MobileConnectProfileFileName);
            StartCore(false);
        }

        /// <summary>The first start after the install: Program.Run makes its first-start check (067's OpcoEulaChecker) and ends.</summary>
        public bool RunFirstStart()
        {
            var run = new Thread(() =>
            {
                try
                {
                    new QUALALIA.ApplicationHost.Impl.Program().Run();
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            run.SetApartmentState(ApartmentState.STA);
            run.Start();
            bool ended = run.Join(TimeSpan.FromSeconds(150)) && failure == null;
            EndProcess();
            return ended;
        }

        /// <summary>The program's process ends here: its channels to and from the service and its remoting servers (the
        /// taskbar's jump-list server among them) close. (Left open in this process, the first start's channel to the
        /// service kept the service end of the next start from hearing of that start.)</summary>
        public void EndProcess()
        {
            Galrotro.Base.Factory.BaseConfigurator.Deinitialize();
            Galrotro.Base.Factory.BaseConfigurator.ConfigureCommunicationFromServiceToProcess(false);
            foreach (System.Runtime.Remoting.Channels.IChannel channel in System.Runtime.Remoting.Channels.ChannelServices.RegisteredChannels)
            {
                System.Runtime.Remoting.Channels.ChannelServices.UnregisterChannel(channel);
            }
        }

        /// <summary>The texts the main window shows, its own and its controls' (none before it is shown).</summary>
        public string[] Texts()
        {
            return !mainForm.IsHandleCreated ? new string[0] : (string[])mainForm.Invoke((Func<string[]>)(() => Texts(mainForm).ToArray()));
        }

        /// <summary>The names of the connections the main window paints (095's PreferredConnectionControl).</summary>
        public string[] ConnectionNames()
        {
            return !mainForm.IsHandleCreated ? new string[0] : (string[])mainForm.Invoke((Func<string[]>)(() => ConnectionNames(mainForm).ToArray()));
        }

        /// <summary>A left click on the standard window's connect button (095's PreferredConnectionControl); its text after the click.</summary>
        public string ClickConnectButton()
        {
            return (string)mainForm.Invoke((Func<string>)(() =>
            {
                Control button = Controls(mainForm).First(control => control is Galrotro.View.Shared.ConnectButton);
                typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0) });
                return button.Text;
            }));
        }

        /// <summary>The program's jump list as the taskbar (the Code Pack stand-in) shows it, built by the program's taskbar
        /// (054, loaded by 045's NotificationPresenter): each task's title, the program it starts and its arguments.</summary>
        public string[][] JumpListTasks()
        {
            object taskbar = QUALALIA.InstanceProvider.Impl.ObjectFactory.GetObject<Galrotro.Model.TaskBar.TaskBarModel>("TaskBarModel").Taskbar;
            object presenter = taskbar.GetType().GetField("jumpList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(taskbar);
            object jumpList = presenter.GetType().GetField("_jumpList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(presenter);
            var tasks = (System.Collections.IEnumerable)jumpList.GetType().GetProperty("ShownTasks").GetValue(jumpList, null);
            return tasks.Cast<object>().Where(task => task.GetType().Name == "JumpListLink")
                .Select(task => new[] { "Title", "Path", "Arguments" }.Select(name => (string)task.GetType().GetProperty(name).GetValue(task, null)).ToArray()).ToArray();
        }

        /// <summary>What the mobile profile's dialog (015's MobileConnectionProfileView, the priorities dialog's Edit of a mobile
        /// profile) takes when it opens: the core's NicData, which from then on reads the modem adapter's IPv6 binding through
        /// 068's netcfg COM class at each Connecting.</summary>
        public void TakeNicDataAsTheMobileProfilesDialogDoes()
        {
            QUALALIA.InstanceProvider.Impl.ObjectFactory.GetObject<Galrotro.Core.Contracts.ICoreInstanceProvider>("CoreInstanceProvider").GetInstanceOf<Galrotro.Core.Contracts.IL2NicData>();
        }

        public void CloseProgram()
        {
            if (mainForm != null && mainForm.IsHandleCreated)
            {
                mainForm.Invoke((Action)mainForm.Close);
                guiThread.Join(Wait);
            }
        }

        /// <summary>The program's open windows, read on its window's thread (the list changes as windows open and close).</summary>
        private Form[] OpenForms()
        {
            return (Form[])mainForm.Invoke((Func<Form[]>)(() => Application.OpenForms.Cast<Form>().ToArray()));
        }

        private static IEnumerable<Control> Controls(Control control)
        {
            return new[] { control }.Concat(control.Controls.Cast<Control>().SelectMany(Controls));
        }

        private static IEnumerable<string> Texts(Control control)
        {
            return new[] { control.Text }.Concat(control.Controls.Cast<Control>().SelectMany(Texts));
        }

        private static IEnumerable<string> ConnectionNames(Control control)
        {
            object connection = control.GetType().GetProperty("MainConnection", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(control, null);
            string painted = connection == null ? null : (string)connection.GetType().GetProperty("ConnectionName").GetValue(connection, null);
            return new[] { painted }.Where(text => text != null).Concat(control.Controls.Cast<Control>().SelectMany(ConnectionNames));
        }
    }

    /// <summary>
    /// The stand-in modem plugged in, the install's first start (its first-start check, then its end), and the next start
    /// with its main window: the program the main program's tests share.
    /// </summary>
    public sealed class RunningMainProgram : IDisposable
    {
        public readonly ModemServer Modem = new ModemServer("http://127.0.0.1:8097/");

        public readonly MainProgramDomain Program;

        private readonly bool started;

        public RunningMainProgram()
        {
            Modem.Start();
            DeviceAdapter.PlugIn(Modem.GatewayAddress);
            try
            {
                // The first start after the install makes the first-start check and ends (for a device of the Quick Start SDK
                // the product's own rule asks no EULA); the next start shows the main window.
                MainProgramDomain firstStart = CreateDomain("first start");
                firstStart.StartCoreForANewUser();
                Assert.True(firstStart.RunFirstStart());
                // A start whose program asks for its restart ends; the relaunched program starts once more.
                for (int start = 0; !started; start++)
                {
                    Assert.True(start < 2, "the program asked for its restart twice");
                    Program = CreateDomain("main program");
                    Program.StartCore(false);
                    started = Program.StartProgram();
                }
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        private MainProgramDomain CreateDomain(string name)
        {
            var setup = AppDomain.CurrentDomain.SetupInformation;
            setup.ConfigurationFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MobileBroadband.exe.config");
            return (MainProgramDomain)AppDomain.CreateDomain(name, null, setup).CreateInstanceAndUnwrap(typeof(MainProgramDomain).Assembly.FullName, typeof(MainProgramDomain).FullName);
        }

        public void Dispose()
        {
            if (started)
            {
                Program.CloseProgram();
                Program.Stop();
                Program.EndProcess();
            }

            // The program's domains are not unloaded: unloading finalizes their forms' X11 buffers, which ends Mono's runner.
            DeviceAdapter.Unplug();
            Modem.Dispose();
        }
    }

    /// <summary>The main program's tests, in the files of their jobs, share one running program.</summary>
    [Collection("InstalledEnvironment")]
    public partial class MainProgramTests : IClassFixture<RunningMainProgram>
    {
        private readonly RunningMainProgram running;

        public MainProgramTests(RunningMainProgram running)
        {
            this.running = running;
        }

        [Fact]
        public void TheWindowShowsTheModemsOperatorAndItsButtonConnectsAndDisconnects()
        {
            MainProgramDomain program = running.Program;
            ModemServer modem = running.Modem;
            Assert.True(program.NetworkIsReady(modem.State.Imsi));
            // The connection the modem is registered on, as the core names it (the operator's name for the modem's
            // carrier, with the radio technology the modem reports), painted beside the operator's branding.
            Assert.True(SpinWait.SpinUntil(() => program.ConnectionNames().Any(name => name.StartsWith(modem.State.OperatorName + " ")), ProgramDomain.Wait),
                string.Join(" | ", program.ConnectionNames().Concat(program.Texts())));
            // Connect and Disconnect from the window's button reach the modem through the core.
            Assert.True(SpinWait.SpinUntil(() => program.Texts().Contains("Connect"), ProgramDomain.Wait));
            program.ClickConnectButton();
            Assert.True(SpinWait.SpinUntil(() => modem.State.ConnectionState == ModemConnectionState.Connected, ProgramDomain.Wait));
            Assert.True(SpinWait.SpinUntil(() => program.Texts().Contains("Disconnect"), ProgramDomain.Wait));
            program.ClickConnectButton();
            Assert.True(SpinWait.SpinUntil(() => modem.State.ConnectionState == ModemConnectionState.Disconnected, ProgramDomain.Wait));
        }

        /// <summary>Enter on the window's connect button with the focus on it clicks it once: each click connects or disconnects.</summary>
        [Fact]
        public void EnterOnAFocusedConnectButtonClicksItOnce()
        {
            using (var form = new Form())
            {
                var button = new Galrotro.View.Shared.ConnectButton(Galrotro.Resources.Images.Connect_button_active_121x39, Galrotro.Resources.Images.Connect_button_inactive_121x39);
                int clicks = 0;
                button.LeftMouseButtonClick += (sender, e) => clicks++;
                form.Controls.Add(button);
                form.Show();
                button.Focus();
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { new KeyEventArgs(Keys.Return) });
                Assert.Equal(1, clicks);
            }
        }

        /// <summary>Once the mobile profile's dialog has taken the IPv6 setting, each Connecting reads it: under Mono the netcfg
        /// class counts as not registered (on x86-64 its activation ended the program at Connecting).</summary>
        [Fact]
        public void OnceTheMobileProfilesDialogTookTheIpv6SettingTheModemConnectsAndDisconnects()
        {
            MainProgramDomain program = running.Program;
            ModemServer modem = running.Modem;
            program.TakeNicDataAsTheMobileProfilesDialogDoes();
            Assert.True(program.NetworkIsReady(modem.State.Imsi));
            RunJumpListTask(program, "Connect");
            Assert.True(SpinWait.SpinUntil(() => modem.State.ConnectionState == ModemConnectionState.Connected, ProgramDomain.Wait));
            RunJumpListTask(program, "Disconnect");
            Assert.True(SpinWait.SpinUntil(() => modem.State.ConnectionState == ModemConnectionState.Disconnected, ProgramDomain.Wait));
        }

        /// <summary>The jump list's Connect, then its Disconnect, then its Prepay, each run as the taskbar runs a task: 050's
        /// executer with the task's arguments, which hands them to the running program's taskbar.</summary>
        [Fact]
        public void AJumpListTaskAsTheTaskbarRunsItRunsItsCommandInTheRunningProgram()
        {
            MainProgramDomain program = running.Program;
            ModemServer modem = running.Modem;
            Assert.True(program.NetworkIsReady(modem.State.Imsi));
            RunJumpListTask(program, "Connect");
            Assert.True(SpinWait.SpinUntil(() => modem.State.ConnectionState == ModemConnectionState.Connected, ProgramDomain.Wait));
            RunJumpListTask(program, "Disconnect");
            Assert.True(SpinWait.SpinUntil(() => modem.State.ConnectionState == ModemConnectionState.Disconnected, ProgramDomain.Wait));
            // A page's task: the advanced window shows on that page (the task's command runs on the GUI thread).
            program.LeaveThePrepayPage();
            RunJumpListTask(program, "Prepay");
            Assert.True(program.PrepayPageShows());
            program.ShowStandardWindow();
        }

        private static void RunJumpListTask(MainProgramDomain program, string title)
        {
            string[] task = null;
            Assert.True(SpinWait.SpinUntil(() => (task = program.JumpListTasks().FirstOrDefault(t => t[0] == title)) != null, ProgramDomain.Wait),
                string.Join(" | ", program.JumpListTasks().Select(t => t[0])));
            var executer = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName, "\"" + task[1] + "\" " + task[2])
            {
                WorkingDirectory = Path.GetDirectoryName(task[1]),
                UseShellExecute = false,
            };
            using (Process run = Process.Start(executer))
            {
                Assert.True(run.WaitForExit(30000));
            }
        }

        [Fact]
        public void TheApplicationMenusOptionsToolOpensTheOptionsDialogWithTheProfilesStartMode()
        {
            // Its start-and-exit page shows the profile's start mode.
            string[] options = running.Program.OpenOptions();
            Assert.Contains("Start options", options);
            Assert.Contains("Language", options);
            Assert.Equal(options[options.Length - 1], options[options.Length - 2]);
        }
    }
}
