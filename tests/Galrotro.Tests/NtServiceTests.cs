/*
 * Two tests of the service core. The first runs the service core and the program's channel end in
 * two application domains of their own; the test reaches both through marshal-by-reference
 * proxies. The service is started first. The program then initializes and waits for the WLAN
 * security grant. Plugging the modem in must raise a device notice that carries the modem's
 * adapter. The second test starts two renamed copies of sleep, builds a conflict from them and
 * drives ServiceProcess's static methods by reflection, then expects the forcibly shut component's
 * program to exit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.LogEngine;
using Galrotro.NtService.Core;
using QuickstartModem;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>The service, in an application domain of its own: its core started and stopped as 010's NtService does.</summary>
    public class ServiceDomain : MarshalByRefObject
    {
        public void Start()
        {
            // Runs inside the service domain, so install and logger setup act on that domain's
            // base directory and static state before the core starts.
            Galrotro.Setup.Program.Install(AppDomain.CurrentDomain.BaseDirectory, null);
            LoggerProvider.OpenAllLoggers();
            NtServiceCore.OnStart();
        }

        public void Stop()
        {
            NtServiceCore.OnStop();
        }
    }

    /// <summary>The program's end of the channel, opened as 063's StartUp opens it.</summary>
    public class ProgramEnd : MarshalByRefObject
    {
        /// <summary>
        /// Starts unsignalled and is never reset, so a notice that arrives before
        /// WaitForNetworkAdapters is still seen there.
        /// </summary>
        private readonly ManualResetEvent deviceInformationChanged = new ManualResetEvent(false);

        /// <summary>
        /// Assigned in Start; WaitForNetworkAdapters reads it, so Start must run first.
        /// </summary>
        private IL0ProcessToServiceCommunicator service;

        public void Start()
        {
            Galrotro.Setup.Program.Install(AppDomain.CurrentDomain.BaseDirectory, null);
            LoggerProvider.OpenAllLoggers();
            // A false result fails the test inside this domain, before any listening begins.
            Assert.True(BaseConfigurator.Initialize());
            BaseConfigurator.StartListeningIncomingMessagesFromService();
            service = BaseFactory.GetInstanceOf<IL0ProcessToServiceCommunicator>();
            service.DeviceInformationChanged += () => deviceInformationChanged.Set();
        }

        /// <summary>
        /// Asks the service, as StartUp does, to let users receive the WLAN service's notifications, and waits until the
        /// WLAN service's security descriptor grants them to the Users group (BU).
        /// </summary>
        public bool ConfigureWlanApiSecurity()
        {
            BaseConfigurator.ConfigureWlanApiSecurity();
            Assert.True(BaseConfigurator.ConfigureWlanApi(true));
            var wlanApi = BaseFactory.GetInstanceOf<IWin32WlanapiDll>();
            string sddl;
            int access;
            // Polls until the settings call succeeds and the SDDL holds an ACE ending ";;;BU)";
            // SpinUntil gives false after ProgramDomain.Wait, and the caller asserts on that
            // result.
            return SpinWait.SpinUntil(() => wlanApi.CliWlanGetSecuritySettings(out sddl, out access) && sddl.Contains(";;;BU)"), ProgramDomain.Wait);
        }

        /// <summary>Waits for the service's notice of changed devices, then gives the instance IDs of the network adapters it saved.</summary>
        public string[] WaitForNetworkAdapters()
        {
            IL0CurrentDeviceInformation information;
            // Proves only that at least one notice came since Start, because the event stays set.
            Assert.True(deviceInformationChanged.WaitOne(ProgramDomain.Wait));
            Assert.True(service.LoadCurrentDeviceInformation(out information));
            var adapters = new List<IL0NetworkAdapter>();
            information.GetNetworkAdapters(adapters);
            // Only the instance IDs go back to the test's domain, as a plain string array.
            return adapters.ConvertAll(adapter => adapter.InstanceId).ToArray();
        }

        public void Stop()
        {
            // Undoes Start's steps in reverse: the WLAN configuration is switched off first, then
            // the configurator is deinitialized.
            BaseConfigurator.ConfigureWlanApi(false);
            BaseConfigurator.Deinitialize();
        }
    }

    /// <summary>
    /// xUnit does not run tests of one collection in parallel with each other.
    /// </summary>
    [Collection("InstalledEnvironment")]
    public class NtServiceTests
    {
        [Fact]
        public void ProgramOpenedAsStartUpOpensItCommandsTheServiceAndHearsOfThePluggedInModem()
        {
            // A machine's registry holds the device keys (SYSTEM\CurrentControlSet\Enum, Control\Network) that the service
            // opens at its start; on a new machine here the stand-in's plug-in makes them.
            DeviceAdapter.PlugIn("127.0.0.1:8097");
            // Unplugged at once, so the later plug-in reaches a service that is already running as
            // a new arrival.
            DeviceAdapter.Unplug();
            // Both domains copy the test domain's setup, so they load the same assemblies, yet
            // each keeps its own static state.
            AppDomain serviceDomain = AppDomain.CreateDomain("MisaliaService", null, AppDomain.CurrentDomain.SetupInformation);
            AppDomain programDomain = AppDomain.CreateDomain("program", null, AppDomain.CurrentDomain.SetupInformation);
            var service = (ServiceDomain)serviceDomain.CreateInstanceAndUnwrap(typeof(ServiceDomain).Assembly.FullName, typeof(ServiceDomain).FullName);
            var program = (ProgramEnd)programDomain.CreateInstanceAndUnwrap(typeof(ProgramEnd).Assembly.FullName, typeof(ProgramEnd).FullName);
            service.Start();
            try
            {
                program.Start();
                Assert.True(program.ConfigureWlanApiSecurity());

                // The stand-in modem plugged in: the service reads its network adapter, not its API.
                DeviceAdapter.PlugIn("127.0.0.1:8097");
                // Exactly one adapter, the modem's PnP instance ID, must be reported; an extra or
                // missing one fails.
                Assert.Equal(new[] { DeviceAdapter.PnpInstanceId }, program.WaitForNetworkAdapters());
                program.Stop();
            }
            finally
            {
                // The service's OnStop runs in its own domain before the domains are unloaded, the
                // program's first.
                service.Stop();
                DeviceAdapter.Unplug();
                AppDomain.Unload(programDomain);
                AppDomain.Unload(serviceDomain);
            }
        }

        /// <summary>
        /// Only Name and Shutdown vary between components; every other member is fixed.
        /// </summary>
        private sealed class Component : IL0ConflictingApplicationComponent
        {
            public L0ConflictingApplicationComponentType Type => L0ConflictingApplicationComponentType.Application;
            public string Name { get; set; }
            public L0ConflictingApplicationShutdownType Shutdown { get; set; }
            public short ShutdownOrder => 0;
            public L0ConflictingApplicationRestartType Restart => L0ConflictingApplicationRestartType.None;
            public short RestartOrder => 0;
            public void GetVersions(IList<string> versions) { }
        }

        private sealed class Conflict : IL0ConflictingApplication
        {
            public Component[] Components;
            public short Id => 1;
            public string GuiName => "Conflict";
            public L0ConflictingApplicationType Type => L0ConflictingApplicationType.Mobile;
            public string Oem => null;
            public string Os => null;
            public L0ConflictingApplicationShutdownType Shutdown => L0ConflictingApplicationShutdownType.IndividuallyInSequence;
            public L0ConflictingApplicationRestartType Restart => L0ConflictingApplicationRestartType.None;
            public string SpecialDllName => null;
            /// <summary>
            /// Adds the components in array order: the graceful one first, the forced one second.
            /// </summary>
            public void GetComponents(IList<IL0ConflictingApplicationComponent> components) { Array.ForEach(Components, components.Add); }
        }

        [Fact]
        public void DeactivatedConflictClosesItsProgramAndThenKillsTheNextOne()
        {
            // Two programs under names of their own (copies of sleep): the first to be closed, the second killed.
            string[] names = { "gclose" + Process.GetCurrentProcess().Id, "gkill" + Process.GetCurrentProcess().Id };
            // Names carry this process's ID, e.g. ID 4242 gives "gclose4242" and "gkill4242", so
            // GetProcessesByName matches only these copies.
            string[] files = Array.ConvertAll(names, name => Path.Combine(Path.GetTempPath(), name));
            // Overwriting replaces any file of that name already in the temp directory.
            Array.ForEach(files, file => File.Copy("/bin/sleep", file, true));
            // Each sleeps 60 seconds, far longer than the 5 seconds waited below, so an exit
            // within them comes from the deactivation.
            Process[] programs = Array.ConvertAll(files, file => Process.Start(file, "60"));
            try
            {
                // Waits up to 5 seconds until each name matches exactly one process.
                Assert.True(SpinWait.SpinUntil(() => Array.TrueForAll(names, name => Process.GetProcessesByName(name).Length == 1), 5000));
                var conflict = new Conflict { Components = new[] {
                    new Component { Name = names[0], Shutdown = L0ConflictingApplicationShutdownType.CloseGracefully },
                    new Component { Name = names[1], Shutdown = L0ConflictingApplicationShutdownType.CloseMeanly } } };
                // GetMethod finds public methods by name only; a null argument array calls a
                // parameterless static method.
                Type serviceProcess = typeof(NtServiceCore).Assembly.GetType("Galrotro.NtService.Core.ServiceProcess");
                Func<string, object[], object> call = (name, args) => serviceProcess.GetMethod(name).Invoke(null, args);
                // Clears what earlier calls in this process left, so only this conflict counts.
                call("ClearDeactivatedProcessesAndConflicts", null);
                call("SetCurrentConflict", new object[] { conflict });
                Assert.True((bool)call("IsCurrentConflictRunning", null));
                call("DeactivateCurrentConflict", null);
                // Only the second, CloseMeanly program is required to exit.
                Assert.True(programs[1].WaitForExit(5000));
            }
            finally
            {
                // Stops any copy still running and releases its handle before its file is deleted.
                Array.ForEach(programs, program => { if (!program.HasExited) program.Kill(); program.Dispose(); });
                Array.ForEach(files, File.Delete);
            }
        }
    }
}
