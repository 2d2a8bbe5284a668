/*
 * Drives the device-access layer end to end: each test installs the program into the runner's
 * folder, then takes handlers from DeviceAccessFactory and checks what they report. The main test
 * starts a ModemServer on a local HTTP address, plugs its gateway into the device adapter,
 * registers and starts the Quickstartsdk library, and selects the one device found. It then
 * connects, disconnects, sends and receives SMS, reselects the device while the gateway is
 * missing, and hangs up while the modem names no network, checking each step on the device objects
 * and on the modem's recorded state. Other tests cover a GPS start with no NMEA port and refusal
 * of unknown or empty library names. The last test runs an SDK that answers a stop with
 * WrongStatus, inside an application domain of its own reached through a MarshalByRefObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Factory;
using Galrotro.Jalnetia.Contracts;
using Microsoft.Win32;
using QuickstartModem;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The device-access objects as the program gets them, with the Quickstart SDK that 088 loads from
    /// Bin\, against the stand-in modem plugged in at 127.0.0.1.
    /// </summary>
    [Collection("InstalledEnvironment")]
    public class DeviceAccessTests
    {
        /// <summary>
        /// Upper bound for the SpinWait and event waits below; the device poll loop keeps to about
        /// the same bound with 60 tries of 500 ms.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

        [Fact]
        public void QuickstartModemIsReadConnectedAndSendsAndReceivesSms()
        {
            // Every test calls Install first, so each can run alone and in any order.
            Galrotro.Setup.Program.Install(AppDomain.CurrentDomain.BaseDirectory, null);

            // The finally below unplugs the adapter before this using block disposes the server.
            using (var modem = new ModemServer("http://127.0.0.1:8097/"))
            {
                modem.State.ConnectDelay = TimeSpan.Zero;
                // The server is started and its gateway plugged in before any SDK call, and the
                // finally's Unplug undoes the plug-in even when an assertion fails.
                modem.Start();
                DeviceAdapter.PlugIn(modem.GatewayAddress);
                try
                {
                    var providers = DeviceAccessFactory.GetInstanceOf<IMobileDeviceAccessProviders>();
                    // True only for a library that can be loaded;
                    // SdkLibraryWithoutItsFileOrNameIsRefusedAndCannotBeSelected shows the false
                    // case.
                    Assert.True(providers.AddLibraryAtStartup("Quickstartsdk"));
                    providers.SetDefaultLibraryAtStartup("Quickstartsdk");

                    var device = DeviceAccessFactory.GetInstanceOf<IL1MobileDeviceAccess>();
                    var started = new ManualResetEventSlim();
                    // The handler tests Status, not the change it is passed, so any SdkChanged
                    // raised once the handler is Started releases the wait.
                    device.SdkChanged += change => { if (device.Status == L1SdkHandlerStatus.Started) started.Set(); };
                    Assert.True(device.StartSdk());
                    // A timed-out wait still passes when Status is already Started, so the outcome
                    // does not hang on an event being raised.
                    Assert.True(started.Wait(Wait) || device.Status == L1SdkHandlerStatus.Started);

                    var devices = new List<string>();
                    // Stops as soon as GetSupportedDevices adds an id; while it adds none,
                    // GetDeviceDescriptions is asked again before the next 500 ms try.
                    for (int i = 0; i < 60 && devices.Count == 0; i++)
                    {
                        device.GetSupportedDevices(devices);
                        if (devices.Count == 0)
                        {
                            device.GetDeviceDescriptions();
                            Thread.Sleep(500);
                        }
                    }
                    string id = Assert.Single(devices);
                    Assert.True(device.SelectDevice(id, id, "Quickstartsdk"));
                    // SIM and network data arrive after selection, so they are polled until the
                    // IMSI and operator name match the modem's state.
                    Assert.True(SpinWait.SpinUntil(() => device.SimInfo != null && device.SimInfo.Imsi == modem.State.Imsi && device.NetworkInfo != null && device.NetworkInfo.Name == modem.State.OperatorName, Wait));

                    Assert.Equal(modem.State.Imei, device.DeviceInfo.Imei);
                    Assert.Equal(modem.State.IccId, device.SimInfo.IccId);
                    Assert.Equal(modem.State.Roaming, device.NetworkInfo.Roaming);

                    // The core connects with the operator profile's APN; this SDK connects with a profile only.
                    long request;
                    Assert.True(device.Connect(new ConnectionPreference { ApnName = "internet" }, out request));
                    // Both sides must report Connected: first the modem's own state, then the
                    // device's ConnectionInfo.
                    Assert.True(SpinWait.SpinUntil(() => modem.State.ConnectionState == ModemConnectionState.Connected, Wait));
                    Assert.True(SpinWait.SpinUntil(() => device.ConnectionInfo.State == L1ConnectionState.Connected, Wait));

                    var disconnected = new ManualResetEventSlim();
                    // Only a successful DisconnectingFinished sets the event; a failed one leaves
                    // the wait to time out.
                    device.DisconnectingFinished += (success, requestId) => { if (success) disconnected.Set(); };
                    Assert.True(device.Disconnect(out request));
                    Assert.True(disconnected.Wait(Wait));
                    Assert.Equal(ModemConnectionState.Disconnected, modem.State.ConnectionState);

                    var sms = DeviceAccessFactory.GetInstanceOf<IL1SmsHandler>();
                    var sent = new ManualResetEventSlim();
                    IL1SentSmsInfo sentInfo = null;
                    // The handler stores the info before setting the event, so sentInfo is filled
                    // once the wait returns true.
                    sms.SendingSmsCompleted += info => { sentInfo = info; sent.Set(); };
                    sms.SendSms(Guid.NewGuid(), "+44700900123", "Hello from the test", "+44700900000", L1SmsMessageClass.None);
                    Assert.True(sent.Wait(Wait));
                    // Exactly one message must reach the modem, with the number and text as sent.
                    ModemSms held = Assert.Single(modem.State.SentMessages);
                    Assert.Equal("+44700900123", held.Phone);
                    Assert.Equal("Hello from the test", held.Content);

                    // A text with a word processor's manual line break (U+000B) cannot be read back from its XML: the send
                    // is reported failed, not left unanswered.
                    sent.Reset();
                    // The shared event was reset just above, so the wait that follows waits for
                    // this second send only.
                    sms.SendSms(Guid.NewGuid(), "+44700900123", "Line one\u000Bline two", "+44700900000", L1SmsMessageClass.None);
                    Assert.True(sent.Wait(Wait));
                    Assert.False(sentInfo.Success);
                    // Still one held message: the failed send added nothing to the modem.
                    Assert.Single(modem.State.SentMessages);

                    IL1ReceivedSmsInfo received = null;
                    var arrived = new ManualResetEventSlim();
                    // Subscribed before ReceiveSms is called, so the arrival cannot be raised
                    // before a handler is attached.
                    sms.SmsReceived += info => { received = info; arrived.Set(); };
                    modem.State.ReceiveSms("+44700900456", "Reply to the test");
                    Assert.True(arrived.Wait(Wait));
                    Assert.Equal("+44700900456", received.SenderNumber);
                    Assert.Equal("Reply to the test", received.MessageText);

                    // A selection of no supported device drops the modem; selected again, while its adapter has no gateway
                    // for the first seconds, it is waited for and polled again, and only the polling reports a connect as done.
                    device.SelectDevice("USB\\NO_SUCH_DEVICE", "USB\\NO_SUCH_DEVICE", "Quickstartsdk");
                    Thread.Sleep(2500);
                    // Opens the adapter's TCP/IP interface key under HKLM for writing and deletes
                    // its DhcpDefaultGateway value, so the adapter has no gateway when the device
                    // is selected again; this needs write access to that key.
                    using (RegistryKey tcpip = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters\Interfaces\" + DeviceAdapter.AdapterGuid, true))
                    {
                        tcpip.DeleteValue("DhcpDefaultGateway");
                    }
                    // A pool thread restores the gateway three seconds later while SelectDevice
                    // runs on this thread, so the selection meets the adapter without a gateway
                    // first.
                    ThreadPool.QueueUserWorkItem(notUsed => { Thread.Sleep(3000); DeviceAdapter.PlugIn(modem.GatewayAddress); });
                    Assert.True(device.SelectDevice(id, id, "Quickstartsdk"));
                    Assert.True(SpinWait.SpinUntil(() => device.SimInfo != null && device.SimInfo.Imsi == modem.State.Imsi, Wait));
                    Assert.True(device.Connect(new ConnectionPreference { ApnName = "internet" }, out request));
                    Assert.True(SpinWait.SpinUntil(() => device.ConnectionInfo != null && device.ConnectionInfo.State == L1ConnectionState.Connected, Wait));

                    // A connection that the modem reports while it names no network: the connect and the disconnect are
                    // each done, so the next connect is taken.
                    var failed = new List<L1MobileFunctionType>();
                    // The list is locked because the event may be raised on another thread; it is
                    // read under the same lock after the reconnect.
                    device.MobileFunctionFailed += type => { lock (failed) failed.Add(type); };
                    bool hungUp = false;
                    var hangUpDone = new ManualResetEventSlim();
                    // A second DisconnectingFinished handler; unlike the first, it records a
                    // failure as well as a success and sets its event either way.
                    device.DisconnectingFinished += (success, requestId) => { hungUp = success; hangUpDone.Set(); };
                    Assert.True(device.Disconnect(out request));
                    Assert.True(hangUpDone.Wait(Wait));
                    // Reset after the first hang-up so that each later wait waits for a new
                    // DisconnectingFinished.
                    hangUpDone.Reset();
                    // Kept so the name can be put back after each case that empties it.
                    string operatorName = modem.State.OperatorName;
                    Assert.True(device.Connect(new ConnectionPreference { ApnName = "internet" }, out request));
                    Assert.True(SpinWait.SpinUntil(() => modem.State.ConnectionState == ModemConnectionState.Connected, Wait));
                    // An empty name while connected is the modem naming no network.
                    modem.State.OperatorName = string.Empty;
                    Thread.Sleep(2500);
                    Assert.True(device.Disconnect(out request));
                    Assert.True(hangUpDone.Wait(Wait));
                    Assert.True(hungUp);
                    modem.State.OperatorName = operatorName;
                    Thread.Sleep(2500);
                    Assert.True(device.Connect(new ConnectionPreference { ApnName = "internet" }, out request));
                    Assert.True(SpinWait.SpinUntil(() => device.ConnectionInfo != null && device.ConnectionInfo.State == L1ConnectionState.Connected, Wait));
                    // Checked only after the last reconnect, so no Connect failure may have been
                    // reported anywhere in the no-network case.
                    lock (failed) Assert.DoesNotContain(L1MobileFunctionType.Connect, failed);

                    // A hang-up during which the modem loses its network is done when the modem stops reporting the
                    // connection.
                    hangUpDone.Reset();
                    // The four-second delay holds the connection in Disconnecting long enough for
                    // the network loss to fall inside the hang-up.
                    modem.State.DisconnectDelay = TimeSpan.FromSeconds(4);
                    Assert.True(device.Disconnect(out request));
                    // The name is emptied only once Disconnecting is seen, so the loss happens
                    // during the hang-up and not before it.
                    Assert.True(SpinWait.SpinUntil(() => device.ConnectionInfo != null && device.ConnectionInfo.State == L1ConnectionState.Disconnecting, Wait));
                    modem.State.OperatorName = string.Empty;
                    Assert.True(hangUpDone.Wait(Wait));
                    Assert.True(hungUp);
                    modem.State.OperatorName = operatorName;

                    device.StopSdk();
                }
                finally
                {
                    DeviceAdapter.Unplug();
                }
            }
        }

        [Fact]
        public void GpsStartWithoutAnNmeaPortReportsOnlyAFailure()
        {
            Galrotro.Setup.Program.Install(AppDomain.CurrentDomain.BaseDirectory, null);
            var location = DeviceAccessFactory.GetInstanceOf<IL1LocationHandler>();
            var results = new List<bool>();
            // Held in a variable so the finally can remove the same delegate from Started.
            Action<bool> started = result => results.Add(result);
            location.Started += started;
            try
            {
                // No device of this machine has a GPS or NMEA port.
                location.Start();
                // Read right after Start returns: the failure has to be reported synchronously,
                // once, and only as false.
                Assert.Equal(new[] { false }, results);
            }
            finally
            {
                location.Started -= started;
            }
        }

        [Fact]
        public void SdkLibraryWithoutItsFileOrNameIsRefusedAndCannotBeSelected()
        {
            Galrotro.Setup.Program.Install(AppDomain.CurrentDomain.BaseDirectory, null);
            var providers = DeviceAccessFactory.GetInstanceOf<IMobileDeviceAccessProviders>();

            // An unknown name is refused both as a startup library and as the current one; an
            // empty name throws instead of returning false.
            Assert.False(providers.AddLibraryAtStartup("Notinstalledsdk"));
            Assert.False(providers.SetCurrentLibrary("Notinstalledsdk"));
            Assert.Throws<ArgumentException>(() => providers.AddLibraryAtStartup(string.Empty));
        }

        [Fact]
        public void StopThatFindsTheSdkNotRunningEndsTheStop()
        {
            Galrotro.Setup.Program.Install(AppDomain.CurrentDomain.BaseDirectory, null);
            // The device access is process-wide: this SDK gets a domain of its own.
            AppDomain domain = AppDomain.CreateDomain("device access", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // The object is created inside the new domain and reached through a proxy, so its
                // factory calls use that domain's device access.
                var sdk = (SdkNotRunningAtStop)domain.CreateInstanceAndUnwrap(typeof(SdkNotRunningAtStop).Assembly.FullName, typeof(SdkNotRunningAtStop).FullName);
                Assert.Equal(L1SdkHandlerStatus.NotStarted, sdk.StartAndStop());
            }
            finally
            {
                // Unloading in the finally drops the domain's device access whether or not the
                // assertion passed.
                AppDomain.Unload(domain);
            }
        }

        /// <summary>An SDK that starts, and answers a stop with WrongStatus as one that is not running.</summary>
        public class SdkNotRunningAtStop : MarshalByRefObject, IJalnetiaManager, IJalnetiaRequestResult
        {
            public object State { get; private set; }
            public JalnetiaError Error { get; private set; }
            public JalnetiaErrorDescription ErrorDescription { get { return JalnetiaErrorDescription.None; } }
            public Version ContractsVersion { get { return new Version(1, 0); } }
            /// <summary>
            /// Only OnStart and OnStop keep subscribers; the other events have empty accessors, so
            /// handlers attached to them are dropped.
            /// </summary>
            public event JalnetiaActionWithResult<IList<IJalnetiaDeviceDescription>> OnStart;
            public event Action<IJalnetiaRequestResult> OnStop;
            public event JalnetiaActionWithResult<IList<IJalnetiaDeviceDescription>> OnGetDeviceDescriptions { add { } remove { } }
            public event JalnetiaActionWithResult<IJalnetiaDevice> OnDeviceSelected { add { } remove { } }
            public event JalnetiaActionWithResult<IJalnetiaDevice> OnResume { add { } remove { } }
            public event Action<IJalnetiaRequestResult> OnPause { add { } remove { } }

            /// <summary>
            /// OnStart is raised within Start, with an empty device list and this object as the
            /// result.
            /// </summary>
            public void Start(object state) { State = state; OnStart(new List<IJalnetiaDeviceDescription>(), this); }
            /// <summary>
            /// Error is set before OnStop is raised, so the stop handler reads WrongStatus from
            /// this result.
            /// </summary>
            public void Stop(object state) { State = state; Error = JalnetiaError.WrongStatus; OnStop(this); }
            public void Start(string deviceInstanceId, object state) { }
            public void Pause(object state) { }
            public void Resume(object state) { }
            public void SelectDevice(string deviceInstanceId, object state) { }
            public void GetDeviceDescriptions(object state) { }

            /// <summary>
            /// Attaches this object as the SDK, starts and stops it, and returns the status; the
            /// test expects NotStarted after the WrongStatus answer.
            /// </summary>
            public L1SdkHandlerStatus StartAndStop()
            {
                var device = DeviceAccessFactory.GetInstanceOf<IL1MobileDeviceAccess>();
                // Attached before StartSdk so the start and stop requests reach this object's
                // Start and Stop.
                device.AttachToObjects(this);
                device.StartSdk();
                device.StopSdk();
                return device.Status;
            }
        }
    }
}
