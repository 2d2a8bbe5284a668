using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;

namespace Galrotro.NtService.Core
{
    /// <summary>
    /// The service's end of the channel to the user processes: 069's main communicator receives
    /// their messages and raises one event each, which are handed here to the client database and
    /// the managers; the device and conflict information that the managers save goes back through
    /// it. A request from a process that has not registered as a client is dropped and logged.
    /// </summary>
    internal static class ProcessCommunication
    {
        private static IL0ServiceToProcessMainCommunicator mainCommunicator;
        private static PinUnblocker pinUnblocker;
        private static IpSettingsModifier ipSettingsModifier;
        private static WlanServiceStarter wlanServiceStarter;
        private static IpSixSettingModifier ipSixSettingModifier;
        private static BindingPathModifier bindingPathModifier;
        private static WlanApiSecurityConfigurator wlanApiSecurityConfigurator;

        internal static bool Initialize()
        {
            mainCommunicator = BaseFactory.GetInstanceOf<IL0ServiceToProcessMainCommunicator>();
            pinUnblocker = new PinUnblocker();
            ipSettingsModifier = new IpSettingsModifier(BaseFactory.GetInstanceOf<IL0NetworkAdapterConfigHandlerInService>());
            wlanServiceStarter = new WlanServiceStarter();
            ipSixSettingModifier = new IpSixSettingModifier(BaseFactory.GetInstanceOf<IWin32NetcfgxDll>());
            bindingPathModifier = new BindingPathModifier(BaseFactory.GetInstanceOf<IWin32NetCfgBinding>());
            wlanApiSecurityConfigurator = new WlanApiSecurityConfigurator(BaseFactory.GetInstanceOf<IWin32WlanapiDll>());

            mainCommunicator.ProcessStarted += OnProcessStarted;
            mainCommunicator.ProcessStopped += OnProcessStopped;
            mainCommunicator.UnblockingPinRequested += OnUnblockingPinRequested;
            mainCommunicator.SettingIpSettingsRequested += OnSettingIpSettingsRequested;
            mainCommunicator.StartingWlanServiceRequested += OnStartingWlanServiceRequested;
            mainCommunicator.StartingConflictManagerRequested += OnStartingConflictManagerRequested;
            mainCommunicator.StoppingConflictManagerRequested += OnStoppingConflictManagerRequested;
            mainCommunicator.ConflictsToBeDeactivated += OnConflictsToBeDeactivated;
            mainCommunicator.ConflictsToBeIgnored += OnConflictsToBeIgnored;
            mainCommunicator.ConflictsToBeTracked += OnConflictsToBeTracked;
            mainCommunicator.ChangingRoutingTableRequested += OnChangingRoutingTableRequested;
            mainCommunicator.SettingIpSixSettingRequested += OnSettingIpSixSettingRequested;
            mainCommunicator.MovingRndisBindingPathAfterRequested += OnMovingRndisBindingPathAfterRequested;
            mainCommunicator.ConfiguringWlanApiSecurityRequested += OnConfiguringWlanApiSecurityRequested;

            // Creates the service channel and starts its receiving thread.
            return BaseConfigurator.ConfigureCommunicationFromServiceToProcess(true);
        }

        internal static void Deinitialize()
        {
            BaseConfigurator.ConfigureCommunicationFromServiceToProcess(false);

            mainCommunicator.ProcessStarted -= OnProcessStarted;
            mainCommunicator.ProcessStopped -= OnProcessStopped;
            mainCommunicator.UnblockingPinRequested -= OnUnblockingPinRequested;
            mainCommunicator.SettingIpSettingsRequested -= OnSettingIpSettingsRequested;
            mainCommunicator.StartingWlanServiceRequested -= OnStartingWlanServiceRequested;
            mainCommunicator.StartingConflictManagerRequested -= OnStartingConflictManagerRequested;
            mainCommunicator.StoppingConflictManagerRequested -= OnStoppingConflictManagerRequested;
            mainCommunicator.ConflictsToBeDeactivated -= OnConflictsToBeDeactivated;
            mainCommunicator.ConflictsToBeIgnored -= OnConflictsToBeIgnored;
            mainCommunicator.ConflictsToBeTracked -= OnConflictsToBeTracked;
            mainCommunicator.ChangingRoutingTableRequested -= OnChangingRoutingTableRequested;
            mainCommunicator.SettingIpSixSettingRequested -= OnSettingIpSixSettingRequested;
            mainCommunicator.MovingRndisBindingPathAfterRequested -= OnMovingRndisBindingPathAfterRequested;
            mainCommunicator.ConfiguringWlanApiSecurityRequested -= OnConfiguringWlanApiSecurityRequested;

            mainCommunicator = null;
        }

        internal static bool SaveCurrentDeviceInformation(IL0CurrentDeviceInformation deviceInformation)
        {
            return mainCommunicator != null && mainCommunicator.SaveCurrentDeviceInformation(deviceInformation);
        }

        internal static bool SaveSpecificConflictInformation(IL0ConflictingApplicationBlock conflictInformation)
        {
            return mainCommunicator != null && mainCommunicator.SaveSpecificConflictInformation(conflictInformation);
        }

        private static void WriteInfoMessage(string message)
        {
            NtServiceCore.WriteInfoMessage(message);
        }

        private static void WriteErrorMessage(string message)
        {
            NtServiceCore.WriteErrorMessage(message);
        }

        /// <summary>
        /// Keeps at most one client per domain and user: a start from a new process replaces the
        /// old client, a repeated start from the same process is ignored. A client is added only
        /// once its sending channel exists.
        /// </summary>
        private static void OnProcessStarted(int processId, string domain, string user)
        {
            WriteInfoMessage(string.Format("STRT: pid={0}, usr=<{1}\\{2}>", processId, domain, user));

            var database = ClientDatabase.CurrentDatabase;
            if (database == null)
            {
                WriteErrorMessage("GetClientDatabase");
                return;
            }

            database.Lock();
            try
            {
                Client client;
                if (database.GetClient(domain, user, out client))
                {
                    // Same process already registered; nothing changes.
                    if (client.ProcessId == processId) return;

                    client.DeactivateCommunication();
                    database.RemoveClient(client);
                }

                var newClient = new Client(mainCommunicator, domain, user, processId);
                if (!newClient.ActivateCommunication()) return;

                database.AddClient(newClient);
            }
            finally
            {
                database.Unlock();
            }
        }

        private static void OnProcessStopped(int processId)
        {
            WriteInfoMessage(string.Format("STOP: pid={0}", processId));

            ForClient(processId, client =>
            {
                client.DeactivateCommunication();
                ClientDatabase.CurrentDatabase.RemoveClient(client);
            });
        }

        private static void OnUnblockingPinRequested(int processId, IL0UnblockingPinInfo info)
        {
            ForClient(processId, client => pinUnblocker.UnblockPin(client, info));
        }

        private static void OnSettingIpSettingsRequested(int processId, IL0NetworkAdapterConfigData configuration)
        {
            ForClient(processId, client => ipSettingsModifier.SetIpSettings(configuration));
        }

        private static void OnStartingWlanServiceRequested()
        {
            wlanServiceStarter.StartService();
        }

        private static void OnStartingConflictManagerRequested(int processId)
        {
            ForClient(processId, client => ConflictManager.StartConflictManager(client));
        }

        private static void OnStoppingConflictManagerRequested(bool reactivateConflicts)
        {
            ConflictManager.StopConflictManager(reactivateConflicts);
        }

        private static void OnConflictsToBeDeactivated(int processId, IEnumerable<short> conflictIds)
        {
            ForClient(processId, client => ConflictManager.DeactivateConflicts(client, conflictIds));
        }

        private static void OnConflictsToBeIgnored(int processId, IEnumerable<short> conflictIds)
        {
            ForClient(processId, client => ConflictManager.IgnoreConflicts(client, conflictIds));
        }

        private static void OnConflictsToBeTracked(int processId)
        {
            ForClient(processId, client => ConflictManager.TrackConflicts(client));
        }

        private static void OnChangingRoutingTableRequested(int processId, IEnumerable<IL0RoutingTableCommand> commands)
        {
            ForClient(processId, client => RoutingManager.PerformRoutingTableActions(client, commands));
        }

        private static void OnSettingIpSixSettingRequested(int processId, Guid instanceId, bool enable)
        {
            ForClient(processId, client => ipSixSettingModifier.SetIpSix(client, instanceId, enable));
        }

        private static void OnMovingRndisBindingPathAfterRequested(Guid instanceId)
        {
            bindingPathModifier.MoveRndisBindingPathAfter(instanceId);
        }

        private static void OnConfiguringWlanApiSecurityRequested()
        {
            wlanApiSecurityConfigurator.ConfigureSecurity();
        }

        /// <summary>
        /// Runs the request for the registered client of the process, under the database lock;
        /// without one the request is dropped and logged.
        /// </summary>
        private static void ForClient(int processId, Action<Client> request)
        {
            var database = ClientDatabase.CurrentDatabase;
            if (database == null)
            {
                WriteErrorMessage("GetClientDatabase");
                return;
            }

            database.Lock();
            try
            {
                Client client;
                if (!database.GetClient(processId, out client))
                {
                    WriteErrorMessage("GetClient");
                    return;
                }

                request(client);
            }
            finally
            {
                database.Unlock();
            }
        }
    }
}
