/*
 * Runs the whole program in a second application domain against the modem server and checks the
 * core end to end. RunningProgram is shared by all CoreTests as a class fixture. It starts the
 * modem server, plugs in the adapter pointing at the server's gateway, creates ProgramDomain
 * inside a new domain and starts it; Dispose undoes these steps in reverse. ProgramDomain saves
 * the device information that the service would report, configures the layers in a fixed order,
 * and then starts the remoting server and WWAN management. The tests poll the core through
 * ProgramDomain across the domain boundary. ApiClient, created in a third domain, calls the local
 * API over remoting.
 */
using System;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Base.Internals.CurrentDeviceInformation;
using Galrotro.Core.Contracts;
using Galrotro.Core.CoreInstanceProvider;
using Galrotro.Core.Remoting;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Factory;
using Galrotro.Platform;
using QuickstartModem;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The program, in an application domain of its own (its device access and core are process-wide singletons):
    /// the core started as 063's StartUp starts it, with the local API's server of 083. The NT service is a later
    /// step: the program plays its device manager, which reports the plugged-in modem (its RNDIS adapter and USB
    /// composite device) over 069's service channel.
    /// </summary>
    public class ProgramDomain : MarshalByRefObject
    {
        /// <summary>
        /// One upper bound for every poll in this file.
        /// </summary>
        public static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Assigned when the main communicator raises ProcessStarted; the communicator for that
        /// process is activated at once.
        /// </summary>
        private IL0ServiceToProcessCommunicator serviceEnd;

        private QualaliaRemoting remoting;

        /// <summary>
        /// Looked up again on every access instead of being cached.
        /// </summary>
        private static IL2MobileCore MobileCore
        {
            get { return CoreInstanceProvider.Instance.GetInstanceOf<IL2MobileCore>(); }
        }

        public void Start()
        {
            // Must come first: StartCore is where remoting is assigned, and without it the next
            // line dereferences null.
            StartCore();
            remoting.Initialize();
            remoting.Server.Signal(OpCode.Startup);
            // As on resume (067's PowerBroadcastHandler): the WWAN manager builds the connection from the operator's APN.
            Assert.True(CoreConfigurator.ConfigureWwanManagement(true));
        }

        /// <summary>The start as StartUp makes it, up to the program's own start (067's Program), after the install step.</summary>
        public void StartCore(bool install = true)
        {
            // Passing false starts the core without running the install again.
            if (install)
            {
                Galrotro.Setup.Program.Install(AppDomain.CurrentDomain.BaseDirectory, null);
            }

            ProfilesData.LoadBaseProfiles();
            MisaliaSettings.Profile.UserButtons.Prepare(Resources.Strings.ResourceManager, Resources.Images.ResourceManager, OpcoSettings.Profile, Resources.StringsResolverProxy.GetString(Resources.Strings.MobileConnectHeader));
            ReportingManager.ReportingManager.LoadReporting();

            // Configured first, because the main communicator fetched next comes from it.
            BaseConfigurator.ConfigureCommunicationFromServiceToProcess(true);
            var service = BaseFactory.GetInstanceOf<IL0ServiceToProcessMainCommunicator>();
            service.ProcessStarted += (processId, domain, user) =>
            {
                serviceEnd = service.GetCommunicator(processId);
                serviceEnd.ActivateCommunication();
            };
            // The adapter's instance id is also the composite device's Net child, which ties the
            // RNDIS adapter to the USB composite device.
            var modemAdapter = new NetworkAdapter { InstanceId = DeviceAdapter.PnpInstanceId, Index = 17, UniqueId = new Guid(DeviceAdapter.AdapterGuid), Type = L0NetworkAdapterType.UsbRndis };
            var usbDevice = new CompositeDevice { Manufacturer = "Galrotro", Reference = "QuickStart", ParentInstanceId = DeviceAdapter.ParentInstanceId };
            usbDevice.Children.Add(new Child { InstanceId = DeviceAdapter.PnpInstanceId, Class = "Net" });
            var found = new CurrentDeviceInformation { Timestamp = DateTime.UtcNow };
            found.NetworkAdapters.Add(modemAdapter);
            found.CompositeDevices.Add(usbDevice);
            // The modem's report is saved before the master device manager is configured further
            // down.
            Assert.True(service.SaveCurrentDeviceInformation(found));

            // Order kept here: loaded libraries, base initialisation, business logic, master
            // device manager, then listening for messages from the service.
            Assert.True(CoreConfigurator.ConfigureLoadedLibraries());
            Assert.True(BaseConfigurator.Initialize());
            CoreConfigurator.ConfigureBusinessLogic(true);
            Assert.True(DeviceAccessConfigurator.ConfigureMasterDeviceManager(true, 2000));
            BaseConfigurator.StartListeningIncomingMessagesFromService();
            // Only fetched here; Start initialises it and signals Startup.
            remoting = QualaliaRemoting.GetQualaliaRemoting();
        }

        public void Stop()
        {
            // Reverse of Start: remoting is signalled and exited first, then WWAN management, the
            // device manager, business logic and the base layer. The results are ignored during
            // teardown.
            remoting.Server.Signal(OpCode.Shutdown);
            remoting.Exit();
            CoreConfigurator.ConfigureWwanManagement(false);
            DeviceAccessConfigurator.ConfigureMasterDeviceManager(false, 0);
            CoreConfigurator.ConfigureBusinessLogic(false);
            BaseConfigurator.Deinitialize();
        }

        /// <summary>Waits until the core has read the SIM <paramref name="imsi"/> and is registered on a network.</summary>
        public bool NetworkIsReady(string imsi)
        {
            // SpinUntil polls until the condition holds or Wait runs out, and returns false on
            // timeout instead of throwing, so callers assert its result.
            return SpinWait.SpinUntil(() =>
            {
                IL2CoreSimInfo sim = MobileCore.CurrentSimInfo;
                // CurrentSimInfo stays null until the SIM is read, hence the null check before
                // comparing the IMSI.
                return sim != null && sim.Imsi == imsi && ConnectionState() == State.NetworkIsReady;
            }, Wait);
        }

        /// <summary>The library, IMEI, IMSI, ICCID and network the core holds.</summary>
        public string[] Seen()
        {
            IL2MobileCore mobileCore = MobileCore;
            // Throws if SIM info or connection data is still missing, so call it only after
            // NetworkIsReady. Strings cross the domain boundary by value.
            return new[] { mobileCore.CurrentLibraryName, mobileCore.CurrentDeviceInfo.Imei, mobileCore.CurrentSimInfo.Imsi, mobileCore.CurrentSimInfo.IccId, mobileCore.ReadMobileConnectionData().Network };
        }

        public State ConnectionState()
        {
            ConnectionData data = MobileCore.ReadMobileConnectionData();
            // Missing connection data reads as Unknown instead of throwing.
            return data == null ? State.Unknown : data.ConnectionState;
        }

        /// <summary>Connects as the GUI does: the core asks whether it may connect, and the GUI allows it.</summary>
        public void Connect()
        {
            var logic = CoreInstanceProvider.Instance.GetInstanceOf<IL2CoreLogic>();
            // Declared as null first so that the lambda can refer to itself to unsubscribe.
            Action<ServiceType> allow = null;
            allow = type =>
            {
                // Removed on the first ask, so only this connect is allowed automatically.
                logic.AskForAllowConnect -= allow;
                logic.AllowConnectAnsweredBy(true);
            };
            // Attached before the connect is requested, so the ask cannot arrive unanswered.
            logic.AskForAllowConnect += allow;
            logic.ConnectToCurrentWwanConnection(ServiceType.Mobile);
        }

        public void Disconnect()
        {
            CoreInstanceProvider.Instance.GetInstanceOf<IL2CoreLogic>().DisconnectToCurrentWwanConnection(ServiceType.Mobile, L0DisconnectReason.ByUser);
        }
    }

    /// <summary>Another program (here another application domain) on the local API.</summary>
    public class ApiClient : MarshalByRefObject
    {
        public string[] ReadConnectionData()
        {
            string message;
            // Registers a remoting client channel in this domain; the out message is not checked.
            IConnectionServices services = RemotingFactory.InitRemoting(out message);
            try
            {
                ConnectionData data = services.ReadCurrentConnectionData();
                return new[] { data.Network, data.ConnectionState.ToString() };
            }
            finally
            {
                // Unregistered in finally, even when the call throws, so every call starts with no
                // channel registered.
                RemotingFactory.UnregisterChannel();
            }
        }

        public void SendSms(string to, string text)
        {
            string message;
            IConnectionServices services = RemotingFactory.InitRemoting(out message);
            try
            {
                // A fresh message id for each send.
                services.SendSms(Guid.NewGuid(), to, text, DateTime.Now, SendSmsMode.BypassOutbox);
            }
            finally
            {
                RemotingFactory.UnregisterChannel();
            }
        }
    }

    /// <summary>The stand-in modem plugged in at 127.0.0.1, and the program started against it.</summary>
    public sealed class RunningProgram : IDisposable
    {
        /// <summary>
        /// The modem server listens on a fixed loopback port.
        /// </summary>
        public readonly ModemServer Modem = new ModemServer("http://127.0.0.1:8097/");

        public readonly ProgramDomain Program;

        /// <summary>
        /// Built from this domain's setup, so the program loads the same assemblies and
        /// configuration file.
        /// </summary>
        private readonly AppDomain domain = AppDomain.CreateDomain("program", null, AppDomain.CurrentDomain.SetupInformation);

        public RunningProgram()
        {
            // No connect delay, so a connect completes without waiting on the server.
            Modem.State.ConnectDelay = TimeSpan.Zero;
            Modem.Start();
            // The adapter is plugged in before the program starts and reads its device
            // information.
            DeviceAdapter.PlugIn(Modem.GatewayAddress);
            // The object lives in the program domain; calls on it run there through a proxy.
            Program = (ProgramDomain)domain.CreateInstanceAndUnwrap(typeof(ProgramDomain).Assembly.FullName, typeof(ProgramDomain).FullName);
            Program.Start();
        }

        public void Dispose()
        {
            // Reverse of the constructor: stop the program, unload its domain, unplug the adapter,
            // then stop the server.
            Program.Stop();
            AppDomain.Unload(domain);
            DeviceAdapter.Unplug();
            Modem.Dispose();
        }
    }

    /// <summary>
    /// As a class fixture, one RunningProgram is created before the first test here and disposed
    /// after the last, so each test must leave the network ready for the others.
    /// </summary>
    [Collection("InstalledEnvironment")]
    public class CoreTests : IClassFixture<RunningProgram>
    {
        private readonly RunningProgram running;

        public CoreTests(RunningProgram running)
        {
            this.running = running;
        }

        [Fact]
        public void CoreSeesTheModemAndItsNetworkAndConnectsAndDisconnectsAsTheGuiAsks()
        {
            ModemState modem = running.Modem.State;
            ProgramDomain program = running.Program;
            // Waiting first ensures that Seen finds SIM and connection data.
            Assert.True(program.NetworkIsReady(modem.Imsi));
            Assert.Equal(new[] { "Quickstartsdk", modem.Imei, modem.Imsi, modem.IccId, modem.OperatorName }, program.Seen());

            program.Connect();
            // The server's state is checked first, then the core's own view; both are polled.
            Assert.True(SpinWait.SpinUntil(() => modem.ConnectionState == ModemConnectionState.Connected, ProgramDomain.Wait));
            Assert.True(SpinWait.SpinUntil(() => program.ConnectionState() == State.Connected, ProgramDomain.Wait));

            program.Disconnect();
            Assert.True(SpinWait.SpinUntil(() => modem.ConnectionState == ModemConnectionState.Disconnected, ProgramDomain.Wait));
            // Ends back at NetworkIsReady, the state the other test expects from the shared
            // fixture.
            Assert.True(program.NetworkIsReady(modem.Imsi));
        }

        [Fact]
        public void AnotherProgramReadsTheConnectionDataAndSendsAnSmsThroughTheLocalApi()
        {
            Assert.True(running.Program.NetworkIsReady(running.Modem.State.Imsi));

            // Same setup as this domain, so it can load the test assembly and unwrap ApiClient.
            AppDomain other = AppDomain.CreateDomain("api client", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var client = (ApiClient)other.CreateInstanceAndUnwrap(typeof(ApiClient).Assembly.FullName, typeof(ApiClient).FullName);
                // The client returns strings, so the expected state is compared as text.
                Assert.Equal(new[] { running.Modem.State.OperatorName, State.NetworkIsReady.ToString() }, client.ReadConnectionData());
                client.SendSms("+44700900123", "Sent through the local API");
                // Expects exactly one message, so no other test may send SMS through this
                // fixture's server.
                Assert.True(SpinWait.SpinUntil(() => running.Modem.State.SentMessages.Count == 1, ProgramDomain.Wait));
                ModemSms sent = running.Modem.State.SentMessages[0];
                Assert.Equal(new[] { "+44700900123", "Sent through the local API" }, new[] { sent.Phone, sent.Content });
            }
            finally
            {
                AppDomain.Unload(other);
            }
        }
    }
}
