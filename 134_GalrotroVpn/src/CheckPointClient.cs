/*
 * Detects a Checkpoint VPN client from configured settings and registry values, tracks its
 * connection state through a registry DWORD, and connects or disconnects by launching the client
 * executable. Construction runs the installation check, which returns early when the shared
 * container already holds an installed client under this name, or otherwise walks the settings
 * list and fills the registry keys and settings that later methods read. StartVpnMonitoring builds
 * a registry monitor on those keys, attaches one handler, reads the current status and then starts
 * watching. Connect and disconnect reuse one Process object, starting it several times with
 * rewritten arguments.
 */
namespace Galrotro.Vpn
{
    #region using ...
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;

    using Microsoft.Win32;

    using Galrotro.Base.Contracts;
    using Galrotro.Core.Contracts;
    using Galrotro.Data;
    using Galrotro.DataAccessor;
    using Galrotro.LogEngine;
    using Galrotro.SettingsManager;
    #endregion

    internal class CheckPointClient : IVpnSupportedClient
    {
        #region ***Private members***
        /// <summary>
        /// The one Process reused for every connect and disconnect command; its StartInfo is
        /// rewritten before each Start.
        /// </summary>
        private Process vpnProcess;
        private IVpnClientSettings vpnSettings;
        private IList<IVpnClientSettings> settingsList;
        /// <summary>
        /// Profile registry key with every backslash doubled, used by the monitor and by the status
        /// read.
        /// </summary>
        private string monitoredKey;
        private readonly VpnClientContainer vpnClientContainer;
        private string vpnInstallPath;
        /// <summary>
        /// Name of the value under monitoredKey whose DWORD gives the connection status.
        /// </summary>
        private string vpnStatusKey;
        private RegistryMonitor connectionRegistryMonitor;
        /// <summary>
        /// True while a handler is attached, so the event holds at most one subscriber at a time.
        /// </summary>
        private bool eventsAvailable;
        #endregion

        #region ***Constructor***
        public CheckPointClient(VpnClientContainer vpnClientContainer)
        {
            this.vpnClientContainer = vpnClientContainer;

            // Running the check here means IsClientInstalled and the settings are set before any
            // monitoring or connect call.
            this.CheckClientInstallation();
        }
        #endregion

        #region ***Events***
        public event RegistryChangedEventHandler RegistryHasChanged
        {
            add
            {
                // Adding is ignored when no monitor exists yet, a handler is already attached, or
                // the handler is null, so a second subscription is dropped until a removal.
                if (this.connectionRegistryMonitor == null || this.eventsAvailable || value == null)
                {
                    return;
                }

                this.eventsAvailable = true;

                this.connectionRegistryMonitor.RegistryChangedEvent += value;
            }

            remove
            {
                if (this.connectionRegistryMonitor == null || !this.eventsAvailable || value == null)
                {
                    return;
                }
                this.eventsAvailable = false;

                this.connectionRegistryMonitor.RegistryChangedEvent -= value;
            }
        }
        #endregion

        #region ***Public interface methods and members***
        public string ClientName
        {
            get
            {
                return VpnSupportedClientEnum.CheckpointClient.ToString();
            }
        }

        public bool IsClientConnected { get; set; }

        public bool IsClientInstalled { get; set; }

        public bool UseClient { get; set; }

        public void StartVpnMonitoring(RegistryChangedEventHandler eventHandler, object checkConnectionDelegate = null, object clientDelegate = null)
        {
            using (Tracer trace = new Tracer())
            {
                try
                {
                    trace.WriteTraceLine("VPN client to monitor is checkpoint...");

                    // The monitor is rebuilt on each call, and the handler is attached only after
                    // this line because the add accessor ignores handlers while the monitor is
                    // null.
                    this.connectionRegistryMonitor = new RegistryMonitor(RegistryHive.LocalMachine, this.monitoredKey, this.vpnStatusKey);
                    this.RegistryHasChanged += eventHandler;

                    // The delegates arrive as object and are cast here; a wrong type throws, is
                    // logged below, and leaves the monitor created but never started.
                    this.vpnClientContainer.CheckConnectionDelegate = checkConnectionDelegate == null ? null : (VpnHandler.ClientToCheck)checkConnectionDelegate;
                    this.vpnClientContainer.ClientDelegate = clientDelegate == null ? null : (VpnHandler.ClientToCall)clientDelegate;

                    // Reading the status before Start means IsClientConnected reflects the current
                    // state before any change event arrives.
                    this.CheckVpnClientConnection();
                    this.connectionRegistryMonitor.Start();

                }
                catch (Exception ex)
                {
                    trace.WriteErrorLine(ex.Message);
                }
            }
        }

        public void StopVpnMonitoring()
        {
            if (this.connectionRegistryMonitor != null)
            {
                this.connectionRegistryMonitor.Stop();
                // Clearing the flag and the monitor lets a later StartVpnMonitoring attach a new
                // handler.
                this.eventsAvailable = false;
                this.connectionRegistryMonitor = null;
            }
        }

        public void CheckClientInstallation()
        {
            try
            {
                IVpnClient currentClient = this.vpnClientContainer.Client(this.ClientName);
                if (currentClient != null && currentClient.IsClientInstalled)
                {
                    this.IsClientInstalled = true;
                    return;
                }

                this.IsClientInstalled = false;
                // Reset before the scan so a stale entry from an earlier check is not kept.
                this.vpnSettings = null;

                this.settingsList = Settings.GetSettings.GetVpnClientSettingsList("Checkpoint");
                if (this.settingsList != null && this.settingsList.Count > 0)
                {
                    // SupplyVpnSettings returns true once an entry's base key has a PRODDIR value,
                    // so the loop stops there even if that entry is not installed; with entries A
                    // (no PRODDIR) and B (PRODDIR but empty ConnectedProfile) it stops at B with
                    // IsClientInstalled false.
                    foreach (var t in this.settingsList)
                    {
                        if (this.SupplyVpnSettings(t))
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                this.IsClientInstalled = false;
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, exception, "CheckCheckpointInstallation");
            }
        }

        public void CheckVpnClientConnection()
        {
            if (this.IsClientInstalled)
            {
                int connected;

                // A nonzero DWORD means connected, so 1 gives true and 0 gives false; when the
                // client is not installed, IsClientConnected keeps its earlier value.
                RegistryData.GetRegistryValue(RegistryHive.LocalMachine, this.monitoredKey, this.vpnStatusKey, RegistryValueKind.DWord, out connected);
                this.IsClientConnected = connected != 0;
            }
        }

        public void ConnectToVpnClient()
        {
            // A new connect starts only when no process exists or the last one has exited, so
            // calls made while the connect command still runs are ignored.
            if (this.vpnProcess == null || this.vpnProcess.HasExited)
            {
                using (Tracer trace = new Tracer(MisaliaSettings.Profile.VPN.ToString()))
                {
                    try
                    {
                        this.vpnProcess = new Process
                                              {
                                                  StartInfo =
                                                      {
                                                          FileName = MisaliaSettings.Profile.VPN.CheckpointExec,
                                                          WindowStyle = ProcessWindowStyle.Hidden
                                                      }
                                              };
                        // The two preparatory commands each run to completion, in order, before
                        // the connect command is started.
                        this.vpnProcess.StartInfo.Arguments = this.vpnSettings.ConnectParameter1;
                        this.vpnProcess.Start();
                        this.vpnProcess.WaitForExit();
                        this.vpnProcess.StartInfo.Arguments = this.vpnSettings.ConnectParameter2;
                        this.vpnProcess.Start();
                        this.vpnProcess.WaitForExit();

                        // The connect command is not awaited, so vpnProcess stays running while it
                        // connects.
                        this.vpnProcess.StartInfo.Arguments = this.vpnSettings.ConnectParameter + MisaliaSettings.Profile.VPN
                                                                  .CheckpointVpnName;
                        // The connect argument is ConnectParameter joined directly to the VPN
                        // name, with no separator added here.
                        this.vpnProcess.Start();
                    }
                    catch (Exception ex)
                    {
                        trace.WriteErrorLine(ex);
                    }
                }
            }
        }

        public void DisconnectFromVpnClient()
        {
            using (Tracer trace = new Tracer(MisaliaSettings.Profile.VPN.ToString()))
            {
                try
                {
                    // Disconnect acts only once a connect has created the process; otherwise it
                    // does nothing.
                    if (this.vpnProcess == null)
                    {
                        return;
                    }

                    // File name and window style are set again because the process object is
                    // reused from the connect call.
                    this.vpnProcess.StartInfo.FileName = MisaliaSettings.Profile.VPN.CheckpointExec;
                    this.vpnProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    this.vpnProcess.StartInfo.Arguments = this.vpnSettings.DisconnectParameter;
                    // The first disconnect command is awaited; the second is started without
                    // waiting.
                    this.vpnProcess.Start();
                    this.vpnProcess.WaitForExit();

                    this.vpnProcess.StartInfo.Arguments = this.vpnSettings.DisconnectParameter1;
                    this.vpnProcess.Start();
                }
                catch (Exception ex)
                {
                    trace.WriteErrorLine(ex);
                }
            }
        }
        #endregion

        #region ***Private helper methods***
        private bool SupplyVpnSettings(IVpnClientSettings settings)
        {
            try
            {
                // Starting from false means every early return reports the client as not
                // installed.
                this.IsClientInstalled = false;

                if (settings == null)
                {
                    return false;
                }

                try
                {
                    this.vpnSettings = settings;
                    // Each backslash is doubled, so a key A\B becomes A\\B; if Replace throws, the
                    // inner catch continues because vpnSettings is already assigned, and
                    // monitoredKey keeps its earlier value.
                    this.monitoredKey = this.vpnSettings.ProfileRegistryKey.Replace("\\", "\\\\");
                }
                catch
                {
                    if (this.vpnSettings == null)
                    {
                        return false;
                    }
                }

                this.vpnStatusKey = this.vpnSettings.StatusParameter;

                // One-element array that receives the ConnectedProfile value and is then handed to
                // the new VpnClient.
                string[] keyArray = new string[1];

                // The PRODDIR value gives the install directory, and finding it is what makes this
                // method return true.
                if (RegistryData.GetRegistryValue(RegistryHive.LocalMachine, this.vpnSettings.BaseRegistryKey, "PRODDIR", RegistryValueKind.String, out this.vpnInstallPath))
                {
                    var directory = new DirectoryInfo(this.vpnInstallPath);
                    if (directory.Exists)
                    {
                        RegistryData.GetRegistryValue(RegistryHive
.LocalMachine, this.vpnSettings.ProfileRegistryKey, "ConnectedProfile", RegistryValueKind.String, out keyArray[0]);

                        // The client counts as installed only when the directory exists and a
                        // connected profile name is present; the executable path is the install
                        // path joined directly to Executable.
                        if (!string.IsNullOrEmpty(keyArray[0]))
                        {
                            this.IsClientInstalled = true;
                            MisaliaSettings.Profile.VPN.CheckpointExec = this.vpnInstallPath + this.vpnSettings.Executable;
                        }
                    }

                    // An entry is added whenever PRODDIR was read, whether or not the client
                    // counts as installed.
                    this.vpnClientContainer.Add(
                        new VpnClient(this.IsClientInstalled, keyArray, new CheckpointVpn()));

                    return true;
                }
            }
            catch (Exception exception)
            {
                // Any exception leaves the client not installed, is logged, and makes the method
                // return false.
                this.IsClientInstalled = false;
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, exception, "SupplyVpnSettings");
            }

            return this.IsClientInstalled;
        }
        #endregion
    }
}
