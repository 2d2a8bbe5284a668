/*
 * Keeps one process-wide handler that discovers the installed VPN clients, binds connect,
 * disconnect and check actions for the selected one, and follows its connection state.
 * EstablishSupportedVpnClients builds the client list. Every operation then calls Bind, which
 * writes delegates into the shared container for the selected client, the user's own VPN program,
 * or an executable-driven client described in the global settings. StartVpnMonitoring watches a
 * registry value or polls on a timer. UpdateStatus turns state changes into VpnMessageEvent
 * notifications, and VpnInstallationEvent follows each rediscovery.
 */
namespace Galrotro.Core.Internals.Vpn
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Threading;
    using Microsoft.Win32;

    using Galrotro.Base.Contracts;
    using Galrotro.Core.Contracts;
    using Galrotro.Core.Interfaces;
    using Galrotro.Data;
    using Galrotro.DataAccessor;
    using Galrotro.DeviceAccess.Contracts;
    using Galrotro.LogEngine;

    /// <summary>
    /// Finds the installed VPN clients, connects and disconnects the one the profile selects (or the
    /// "other" VPN program) and follows its state. One instance per process.
    /// </summary>
    internal sealed class VpnHandler : IVpnHandlerEx
    {
        internal delegate void ClientToCall();

        internal delegate void ClientToDisconnect();

        internal delegate bool ClientToCheck();

        /// <summary>
        /// Guards creation of the single instance when GetObject is called from several threads at
        /// once.
        /// </summary>
        private static readonly object instanceLock = new object();
        private static VpnHandler instance;

        private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.VpnHandler);
        private readonly IL0GlobalSettings globalSettings;
        private readonly IWin32NortelapiDll nortelApi;
        private readonly IL1DialUpHandler dialUpHandler;
        private readonly IL1MicrosoftVpnHandler microsoftVpn;
        private readonly VpnFortinetWrapper fortinet = new VpnFortinetWrapper();
        private VpnAnyConnectWrapper anyConnect;
        private VpnClientContainer container = new VpnClientContainer();
        /// <summary>
        /// Starts as NotConfigured. EstablishSupportedVpnClients, StartVpnMonitoring, ConnectVpn,
        /// UpdateStatus, SetVpnStatus and DeselectVpn all overwrite it.
        /// </summary>
        private VpnIndicator vpnStatus = VpnIndicator.NotConfigured;
        private RegistryMonitor statusMonitor;
        private Timer statusTimer;
        /// <summary>
        /// The last state the monitoring saw. UpdateStatus raises a message only when a new reading
        /// differs from it.
        /// </summary>
        private bool lastConnected;

        private VpnHandler(IL0GlobalSettings globalSettings, IWin32NortelapiDll nortelApi, IL1DialUpHandler dialUpHandler, IL1MicrosoftVpnHandler microsoftVpn)
        {
            this.globalSettings = globalSettings;
            this.nortelApi = nortelApi;
            this.dialUpHandler = dialUpHandler;
            this.microsoftVpn = microsoftVpn;
            // Fortinet messages are forwarded exactly as the wrapper built them, so they skip the
            // client-type lookup done by the two-argument RaiseVpnMessage.
            this.fortinet.VpnWrapperEvent += (sender, args) => this.RaiseVpnMessage(args);
        }

        /// <summary>
        /// Returns the one instance. The arguments only matter on the first call; later calls get
        /// the existing object whatever they pass.
        /// </summary>
        internal static VpnHandler GetObject(IL0GlobalSettings globalSettings, IWin32NortelapiDll nortelApi, IL1DialUpHandler dialUpHandler, IL1MicrosoftVpnHandler microsoftVpn)
        {
            lock (instanceLock)
            {
                return instance ??= new VpnHandler(globalSettings, nortelApi, dialUpHandler, microsoftVpn);
            }
        }

        public event Action VpnInstallationEvent;

        public event Action<VpnMessageArgs> VpnMessageEvent;

        /// <summary>
        /// The first read looks for the installed clients.
        /// </summary>
        public List<IVpnClient> ClientList
        {
            get
            {
                // A null list means discovery has not run yet. After discovery the container holds
                // a list, so later reads skip discovery until EstablishSupportedVpnClients is
                // called again.
                if (this.container.ClientList == null) { this.EstablishSupportedVpnClients(); }
                return this.container.ClientList;
            }
        }

        /// <summary>
        /// List order decides which client wins when several are marked for use: Microsoft, then
        /// AnyConnect, then Fortinet, then the settings-described clients. A client that is not
        /// installed is never selected.
        /// </summary>
        private IVpnClient SelectedClient => this.ClientList.FirstOrDefault(c => c.UseClient && c.IsClientInstalled);

        /// <summary>
        /// True when the user's own VPN program is enabled or an installed client is marked for
        /// use. It reads ClientList, so it may start discovery.
        /// </summary>
        public bool UseVpn => this.UseOtherVpn || this.SelectedClient != null;

        public bool VpnShortcut
        {
            get => MisaliaSettings.Profile.VPN.VpnShortcut;
            set => MisaliaSettings.Profile.VPN.VpnShortcut = value;
        }

        public bool UseOtherVpn
        {
            get => MisaliaSettings.Profile.VPN.UseOtherVPN;
            set => MisaliaSettings.Profile.VPN.UseOtherVPN = value;
        }

        public string OtherVpnLocation
        {
            get => MisaliaSettings.Profile.VPN.Location;
            set => MisaliaSettings.Profile.VPN.Location = value;
        }

        public string OtherVpnParameter
        {
            get => MisaliaSettings.Profile.VPN.VpnParam;
            set => MisaliaSettings.Profile.VPN.VpnParam = value;
        }

        public VpnIndicator VpnStatus => this.vpnStatus;

        /// <summary>
        /// Bind runs first and short-circuits to false when no VPN is selected, so the check
        /// delegate is only called once it has been bound.
        /// </summary>
        public bool VpnConnectionIsEstablished => this.Bind() && this.container.CheckConnectionDelegate();

        public bool VpnAlreadyConnecting { get; private set; }

        public void SetVpnStatus(VpnIndicator status)
        {
            this.vpnStatus = status;
        }

        /// <summary>
        /// Rebuilds the client list: Microsoft's own VPN (the phonebook's VPN entries), AnyConnect (its
        /// hosts), FortiClient (its tunnels) and the clients that the global settings describe by
        /// install folder, executable and profile folders.
        /// </summary>
        public void EstablishSupportedVpnClients()
        {
            using (new Tracer())
            {
                // The new list is built separately and swapped in at the end, so readers keep the
                // old list while discovery runs. The swap also drops the delegates that Bind wrote
                // into the old container.
                var clients = new VpnClientContainer();
                // The AnyConnect wrapper is created on the first discovery and reused by later
                // ones.
                this.anyConnect ??= VpnAnyConnectWrapper.GetAnyConnectApi(this.logger, this.RaiseVpnMessage);
                this.AddClient(clients, () => true, () => this.microsoftVpn.PhonebookVpnEntries, new MsVpn());
                this.AddClient(clients, () => this.anyConnect.IsAnyConnectAvailble, () => this.anyConnect.AnyConnectHosts, new CiscoAnyConnectVpn());
                this.AddClient(clients, () => this.fortinet.IsFortinetAvailble, () => this.fortinet.FortinetTunels, new FortinetVpn());
                // Read from the previous list before the swap, so the Cisco client keeps the
                // profile name chosen earlier. It is null on the first discovery.
                string ciscoProfile = this.container.ClientList?.FirstOrDefault(c => c.ClientName == VpnClients.Cisco.ToString())?.SettingsName;
                foreach (var properties in new VpnSupportedClients[] { new F5NetworksVpn(), new NcpVpn(), new NortelVpn(), new SonicWallAventailVpn(), new CheckpointVpn(), new CiscoVpn(ciscoProfile) })
                {
                    IL0GlobalVpnClient settings = this.globalSettings.GetVpnClient(properties.VpnClientName);
                    // A client counts as installed only when its settings exist and its executable
                    // file is present. The settings variable is declared inside the loop, so each
                    // lambda sees its own client's settings.
                    this.AddClient(clients, () => settings != null && File.Exists(ExecutablePath(settings)), () => ProfileNames(settings), properties);
                }
                this.container = clients;
                // When nothing is selected, the status becomes NotConfigured. When something is
                // selected, NotConfigured becomes Off and any other status, such as On, is kept.
                if (!this.UseVpn) { this.vpnStatus = VpnIndicator.NotConfigured; }
                else if (this.vpnStatus == VpnIndicator.NotConfigured) { this.vpnStatus = VpnIndicator.Off; }
            }
            // Raised after the Tracer scope ends and after the new list is in place, so listeners
            // read the new ClientList.
            this.VpnInstallationEvent?.Invoke();
        }

        /// <summary>
        /// Without a selected VPN nothing is watched and the status is left unchanged. An
        /// AnyConnect client without registry settings gets neither a monitor nor a timer. The
        /// timer first fires after 5000 ms and then every 5000 ms on a pool thread; its ?. makes a
        /// missing check delegate read as disconnected.
        /// </summary>
        public void StartVpnMonitoring()
        {
            // Stopping first keeps at most one registry monitor and one timer alive, so repeated
            // calls do not stack watchers.
            this.StopVpnMonitoring();
            if (!this.Bind()) { return; }
            // Seeding lastConnected with the current state means the first matching report from
            // the monitor or timer raises no message.
            this.lastConnected = this.container.CheckConnectionDelegate();
            this.vpnStatus = this.lastConnected ? VpnIndicator.On : VpnIndicator.Off;
            IVpnClient client = this.SelectedClient;
            IL0GlobalVpnClient settings = client == null ? null : this.globalSettings.GetVpnClient(client.ClientName);
            if (settings != null && !string.IsNullOrEmpty(settings.StatusParameter) && !string.IsNullOrEmpty(settings.ProfileRegistryKey))
            {
                // The client keeps its state in a registry value: follow that value's changes.
                this.statusMonitor = new RegistryMonitor(RegistryHive.LocalMachine, settings.ProfileRegistryKey.Replace("\\", "\\\\"), settings.StatusParameter);
                // A missing value counts as 0, so it reads as disconnected; any nonzero value
                // reads as connected.
                this.statusMonitor.RegistryChangedEvent += (sender, args) => this.UpdateStatus(Convert.ToInt32(args.KeyValue ?? 0) != 0);
                this.statusMonitor.Start();
            }
            else if (client == null || client.ClientName != VpnClients.AnyConnect.ToString())
            {
                // AnyConnect reports its state itself; the others are asked every few seconds.
                this.statusTimer = new Timer(state => this.UpdateStatus(this.container.CheckConnectionDelegate?.Invoke() ?? false), null, 5000, 5000);
            }
        }

        /// <summary>
        /// Does nothing for a watcher that is not running. Both fields are cleared so
        /// StartVpnMonitoring can create new ones.
        /// </summary>
        public void StopVpnMonitoring()
        {
            this.statusMonitor?.Stop();
            this.statusMonitor = null;
            this.statusTimer?.Dispose();
            this.statusTimer = null;
        }

        public void ConnectVpn()
        {
            this.ConnectVpn(false);
        }

        /// <summary>
        /// Takes the same path as ConnectVpn(): it connects without first checking for an available
        /// network.
        /// </summary>
        public void DialUpConnectVpn()
        {
            this.ConnectVpn(false);
        }

        /// <summary>
        /// With openCheck, the connect is only tried when a network is available.
        /// </summary>
        public void ConnectVpn(bool openCheck)
        {
            using (new Tracer("openCheck=" + openCheck))
            {
                // The checks run in this order, and each one ends the call with its own message:
                // no network (only with openCheck), nothing selected (status becomes NotFound),
                // already connected, or a connect already running.
                if (openCheck && !NetworkInterface.GetIsNetworkAvailable())
                {
                    this.RaiseVpnMessage(VpnEventType.ConnectFailed, VpnMessageEnum.NoNetwork);
                    return;
                }
                if (!this.Bind())
                {
                    this.vpnStatus = VpnIndicator.NotFound;
                    this.RaiseVpnMessage(VpnEventType.ClientNotAvailable, VpnMessageEnum.VpnClientNotFound);
                    return;
                }
                if (this.container.CheckConnectionDelegate())
                {
                    this.RaiseVpnMessage(VpnEventType.StatusIsConnected, VpnMessageEnum.VpnIsConnected);
                    return;
                }
                if (this.VpnAlreadyConnecting)
                {
                    this.RaiseVpnMessage(VpnEventType.VpnNotification, VpnMessageEnum.VpnConnectionInProgress);
                    return;
                }
                // The flag stays set only while ClientDelegate runs. The finally block clears it
                // whether the call returns or throws, so a failed connect does not block later
                // attempts.
                this.VpnAlreadyConnecting = true;
                try
                {
                    this.container.ClientDelegate();
                }
                catch (Exception ex)
                {
                    // Any exception from the client is logged and turned into a ConnectFailed
                    // message instead of reaching the caller.
                    this.logger.Log(TraceLevel.Error, ex);
                    this.RaiseVpnMessage(VpnEventType.ConnectFailed, VpnMessageEnum.VpnConnectionFailed);
                }
                finally
                {
                    this.VpnAlreadyConnecting = false;
                }
            }
        }

        public void DisconnectVpn()
        {
            using (new Tracer())
            {
                try
                {
                    // Nothing happens when no VPN is selected. Exceptions from the client's
                    // disconnect are only logged, so the caller never sees them.
                    if (this.Bind()) { this.container.DisconnectDelegate(); }
                }
                catch (Exception ex)
                {
                    this.logger.Log(TraceLevel.Error, ex);
                }
            }
        }

        public void SendFortinetAuthentication(string user, string pass, bool savePass)
        {
            this.fortinet.SendFortinetAuthentication(user, pass, savePass);
        }

        public void SendCiscoAnyConnectAuthentication(string user, string pass)
        {
            // Nothing is sent while no discovery has yet created the AnyConnect wrapper.
            this.anyConnect?.SendAuthenticationInfoToAnyConnectApi(user, pass);
        }

        public void OpenVpn()
        {
            // Discovery comes first so that monitoring binds against the current client list.
            this.EstablishSupportedVpnClients();
            this.StartVpnMonitoring();
        }

        /// <summary>
        /// At program end: stops monitoring and, when the profile asks for it, disconnects the VPN.
        /// </summary>
        public void CloseVpn()
        {
            this.StopVpnMonitoring();
            // The connection check binds the selected client first. With auto-disconnect off, the
            // VPN is left running.
            if (MisaliaSettings.Profile.VPN.VpnAutoDisconnect && this.VpnConnectionIsEstablished)
            {
                this.DisconnectVpn();
            }
        }

        public void DeselectVpn()
        {
            this.UseOtherVpn = false;
            // Reading ClientList here runs discovery first if it has never run.
            foreach (IVpnClient client in this.ClientList)
            {
                client.UseClient = false;
            }
            this.vpnStatus = VpnIndicator.NotConfigured;
        }

        /// <summary>
        /// Every known client is always added, installed or not, and profiles are requested only
        /// for installed ones. If either function throws, the client is added as not installed with
        /// no profiles, and the exception is logged as a warning under the client's name.
        /// </summary>
        private void AddClient(VpnClientContainer clients, Func<bool> isInstalled, Func<IEnumerable<string>> profiles, VpnSupportedClients properties)
        {
            try
            {
                bool installed = isInstalled();
                clients.Add(new VpnClient(installed, installed ? profiles() : null, properties));
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Warning, ex, properties.VpnClientName);
                clients.Add(new VpnClient(false, null, properties));
            }
        }

        private static string ExecutablePath(IL0GlobalVpnClient settings)
        {
            // A null folder or executable becomes an empty string. For example, folder
            // %ProgramFiles%\Vendor with executable client.exe gives the expanded Program Files
            // path followed by Vendor\client.exe. With both empty the result is empty, and
            // File.Exists then reports false.
            return Path.Combine(Environment.ExpandEnvironmentVariables(settings.InstallFolder ?? string.Empty), settings.Executable ?? string.Empty);
        }

        /// <summary>
        /// The profiles are the files in the client's global and user profile folders, by name.
        /// </summary>
        private static IEnumerable<string> ProfileNames(IL0GlobalVpnClient settings)
        {
            // Empty folder settings and folders that do not exist are skipped. A file present in
            // both folders, such as work.pcf, yields the single name work. ToList reads the
            // folders immediately, while still inside AddClient's try block.
            return new[] { settings.GlobalProfiles, settings.UserProfiles }
                .Where(folder => !string.IsNullOrEmpty(folder))
                .Select(Environment.ExpandEnvironmentVariables)
                .Where(Directory.Exists)
                .SelectMany(Directory.GetFiles)
                .Select(Path.GetFileNameWithoutExtension)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Points the container's delegates at the selected client (or the other VPN program); false
        /// when no VPN is selected.
        /// </summary>
        private bool Bind()
        {
            // Runs before every connect, disconnect and check, so the delegates always follow the
            // current selection and settings.
            IVpnClient client = this.SelectedClient;
            // The user's own program is used only when no listed client is selected, UseOtherVpn
            // is on and a location is set.
            if (client == null && (!this.UseOtherVpn || string.IsNullOrEmpty(this.OtherVpnLocation)))
            {
                return false;
            }

            // Captured once here; the delegates keep using this profile until Bind runs again.
            string profile = client?.SettingsName;
            // Client names must be VpnClients member names, otherwise Enum.Parse throws
            // ArgumentException. No selected client means the user's own program.
            switch (client == null ? VpnClients.Other : (VpnClients)Enum.Parse(typeof(VpnClients), client.ClientName))
            {
                case VpnClients.Microsoft:
                    this.container.ClientDelegate = () => this.microsoftVpn.DialVpnEntry(profile, IntPtr.Zero);
                    this.container.DisconnectDelegate = () => this.microsoftVpn.Disconnect();
                    this.container.CheckConnectionDelegate = () => this.microsoftVpn.GetVpnConnectionStatus;
                    break;
                case VpnClients.AnyConnect:
                    this.container.ClientDelegate = this.anyConnect.AnyConnectConnect;
                    this.container.DisconnectDelegate = this.anyConnect.AnyConnectDisconnect;
                    this.container.CheckConnectionDelegate = () => this.anyConnect.IsAnyConnectConnected;
                    break;
                case VpnClients.Fortinet:
                    this.container.ClientDelegate = () => this.fortinet.ConnectFortinet(profile);
                    this.container.DisconnectDelegate = this.fortinet.DisconnectFortinet;
                    this.container.CheckConnectionDelegate = () => this.fortinet.IsFortinetConnected;
                    break;
                case VpnClients.Nortel:
                    // The Nortel library is loaded from the client's executable path on each
                    // connect, and the connect command is sent only when loading succeeds. The
                    // check reports disconnected until the library is loaded and its status is
                    // above zero.
                    IL0GlobalVpnClient nortel = this.globalSettings.GetVpnClient(client.ClientName);
                    this.container.ClientDelegate = () =>
                    {
                        if (this.nortelApi.Load(ExecutablePath(nortel))) { this.nortelApi.CliNortelVpnConnect(nortel.ConnectParameter + profile); }
                    };
                    this.container.DisconnectDelegate = () => this.nortelApi.CliNortelVpnDisconnect();
                    this.container.CheckConnectionDelegate = () => this.nortelApi.Loaded && this.nortelApi.CliNortelVpnStatus() > 0;
                    break;
                case VpnClients.Other:
                    string program = this.OtherVpnLocation;
                    // The program is started with the user's parameters and its process handle is
                    // released at once. There is no disconnect action. The state is whether a
                    // process named after the program file is running; for example,
                    // C:\Tools\vpn.exe is checked as vpn.
                    this.container.ClientDelegate = () => Process.Start(program, this.OtherVpnParameter ?? string.Empty)?.Dispose();
                    this.container.DisconnectDelegate = () => { };
                    this.container.CheckConnectionDelegate = () => VpnProcessChecker.RunningVpnProcess(Path.GetFileNameWithoutExtension(program));
                    break;
                default:
                    // Every client name without its own case above is driven through its
                    // executable, as described in the global settings.
                    this.BindExecutable(this.globalSettings.GetVpnClient(client.ClientName), profile);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Clients driven through their executable: the connect runs the two preparing commands to
        /// their end and then starts the connect command with the profile; the disconnect likewise.
        /// The state is the status value in the profile registry key, else whether the program runs.
        /// </summary>
        private void BindExecutable(IL0GlobalVpnClient settings, string profile)
        {
            string executable = ExecutablePath(settings);
            this.container.ClientDelegate = () =>
            {
                // The first two commands must finish before the connect command starts. Run skips
                // empty parameters, and the connect itself is not waited for.
                Run(executable, settings.ConnectParameter1, true);
                Run(executable, settings.ConnectParameter2, true);
                Run(executable, settings.ConnectParameter + profile, false);
            };
            this.container.DisconnectDelegate = () =>
            {
                // The first disconnect command is waited for before the second one starts.
                Run(executable, settings.DisconnectParameter, true);
                Run(executable, settings.DisconnectParameter1, false);
            };
            this.container.CheckConnectionDelegate = () =>
            {
                // Without both a status value name and a registry key, a running process with the
                // executable's name counts as connected.
                if (string.IsNullOrEmpty(settings.StatusParameter) || string.IsNullOrEmpty(settings.ProfileRegistryKey))
                {
                    return VpnProcessChecker.RunningVpnProcess(Path.GetFileNameWithoutExtension(executable));
                }
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(settings.ProfileRegistryKey))
                {
                    // A missing key or value reads as 0, which means disconnected.
                    return Convert.ToInt32(key?.GetValue(settings.StatusParameter) ?? 0) != 0;
                }
            };
        }

        private static void Run(string executable, string arguments, bool wait)
        {
            // An empty argument string means the step is not configured, so no process is started.
            if (string.IsNullOrEmpty(arguments)) { return; }
            using (Process process = Process.Start(new ProcessStartInfo(executable, arguments) { WindowStyle = ProcessWindowStyle.Hidden }))
            {
                // Process.Start can return null, and then there is nothing to wait for. Disposing
                // only releases the handle; the started program keeps running.
                if (wait) { process?.WaitForExit(); }
            }
        }

        private void UpdateStatus(bool connected)
        {
            // Only changes are reported; repeated readings of the same state raise nothing.
            if (connected == this.lastConnected) { return; }
            this.lastConnected = connected;
            this.vpnStatus = connected ? VpnIndicator.On : VpnIndicator.Off;
            // A disconnect carries the default VpnMessageEnum value as its message.
            this.RaiseVpnMessage(connected ? VpnEventType.StatusIsConnected : VpnEventType.StatusIsDisconnected, connected ? VpnMessageEnum.VpnIsConnected : default);
        }

        private void RaiseVpnMessage(VpnEventType eventType, VpnMessageEnum message)
        {
            ClientType clientType = ClientType.Common;
            // Microsoft, the user's own program and the other executable clients are all reported
            // as Common.
            switch (this.SelectedClient?.ClientName)
            {
                case nameof(VpnClients.AnyConnect): clientType = ClientType.CiscoAnyConnect; break;
                case nameof(VpnClients.Fortinet): clientType = ClientType.Fortinet; break;
                case nameof(VpnClients.Cisco): clientType = ClientType.Cisco; break;
            }
            this.RaiseVpnMessage(new VpnMessageArgs { clientType = clientType, eventType = eventType, Message = message });
        }

        private void RaiseVpnMessage(VpnMessageArgs args)
        {
            // Every message is logged before it is passed on, whether or not anyone is listening.
            this.logger.Log(TraceLevel.Info, "VpnMessage: " + args.clientType + ", " + args.eventType + ", " + args.Message);
            this.VpnMessageEvent?.Invoke(args);
        }
    }
}
