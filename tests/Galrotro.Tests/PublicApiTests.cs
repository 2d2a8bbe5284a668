using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Galrotro.Data;
using Galrotro.Model.TaskBar;
using QUALALIA;
using QuickstartModem;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>A plug-in or another program (here another application domain) on 018's VMCAPI.</summary>
    public class VmcApiCaller : MarshalByRefObject
    {
        public string[] ReadConnectionDataAndSendSms(string to, string text)
        {
            using (var api = new VMCAPI())
            {
                ConnectionData data = api.ReadConnectionData();
                api.SendSMS(to, text, false);
                return new[] { data.Network, data.ConnectionState.ToString() };
            }
        }
    }

    /// <summary>The GUI's taskbar (054) in an application domain of its own: its remote access for the jump list.</summary>
    public class TaskbarDomain : MarshalByRefObject
    {
        private readonly List<string> functions = new List<string>();

        public void Start()
        {
            // The IPC server as 054's TaskbarPresenter opens it (the rest of the presenter needs the Windows 7 taskbar).
            // The plug-in is loaded as 045 loads it, from the Bin folder.
            Type presenter = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Bin", TaskBarRemoteAccess.TaskBarAssemblyName)).GetType("Galrotro.View.Taskbar.TaskbarPresenter");
            presenter.GetMethod("InitRemoteAccess", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(FormatterServices.GetUninitializedObject(presenter), null);
            TaskBarRemoteAccess.SwitchToFunctionalTab += function => { lock (functions) { functions.Add(function); } };
        }

        public string[] Functions()
        {
            lock (functions)
            {
                return functions.ToArray();
            }
        }
    }

    [Collection("InstalledEnvironment")]
    public class PublicApiTests : IClassFixture<RunningProgram>
    {
        private readonly RunningProgram running;

        public PublicApiTests(RunningProgram running)
        {
            this.running = running;
        }

        [Fact]
        public void VmcApiReadsTheConnectionDataAndSendsAnSmsThroughTheProgram()
        {
            Assert.True(running.Program.NetworkIsReady(running.Modem.State.Imsi));

            AppDomain other = AppDomain.CreateDomain("plug-in", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var caller = (VmcApiCaller)other.CreateInstanceAndUnwrap(typeof(VmcApiCaller).Assembly.FullName, typeof(VmcApiCaller).FullName);
                Assert.Equal(new[] { running.Modem.State.OperatorName, State.NetworkIsReady.ToString() }, caller.ReadConnectionDataAndSendSms("+44700900124", "Sent through VMCAPI"));
                Assert.True(SpinWait.SpinUntil(() => running.Modem.State.SentMessages.Any(m => m.Content == "Sent through VMCAPI"), ProgramDomain.Wait));
                Assert.Equal("+44700900124", running.Modem.State.SentMessages.First(m => m.Content == "Sent through VMCAPI").Phone);
            }
            finally
            {
                AppDomain.Unload(other);
            }
        }

        [Fact]
        public void MisaliaApiRefusesACallerWithoutItsKey()
        {
            // A caller key is the application id, a salt and the MD5 that the library checks; no key is made here.
            string key = "MyLocati" + "0123456789abcdef" + new string('0', 32);
            Assert.Null(Galrotro.MisaliaApi.MisaliaApi.GetPositioningApi(key));
            Assert.Null(Galrotro.MisaliaApi.MisaliaApi.GetalvoZoApi(key));
        }

        [Fact]
        public void JumplistExecuterPassesItsArgumentsToTheTaskbar()
        {
            AppDomain gui = AppDomain.CreateDomain("gui", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var taskbar = (TaskbarDomain)gui.CreateInstanceAndUnwrap(typeof(TaskbarDomain).Assembly.FullName, typeof(TaskbarDomain).FullName);
                taskbar.Start();

                RunJumplistExecuter("Sms new");

                Assert.Equal(new[] { "Sms new" }, taskbar.Functions());
            }
            finally
            {
                AppDomain.Unload(gui);
            }
        }

        [Fact]
        public void JumplistExecuterEndsWithoutACrashWhenTheProgramDoesNotRun()
        {
            // A jump-list task run while no program serves the taskbar's remote access.
            Assert.Equal(0, RunJumplistExecuter("Connect"));
        }

        /// <summary>Runs the executer as a jump-list task runs it: <c>Bin\Galrotro.JumplistExecuter.Exe</c> with the task's arguments; returns its exit code.</summary>
        private static int RunJumplistExecuter(string arguments)
        {
            string bin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Bin");
            var start = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName, "\"" + Path.Combine(bin, TaskBarRemoteAccess.JumpListExecuter) + "\" " + arguments)
            {
                WorkingDirectory = bin,
                UseShellExecute = false,
            };
            using (Process executer = Process.Start(start))
            {
                Assert.True(executer.WaitForExit(30000));
                return executer.ExitCode;
            }
        }
    }
}
