/*
 * Wraps one client process's communication channel. The constructor records the user's domain and
 * name and asks the main communicator for the per-process communicator. Every other member
 * forwards to that communicator with no logic of its own, so activation, deactivation and each
 * notification behave exactly as the communicator does.
 */
using System.Collections.Generic;
using Galrotro.Base.Contracts;

namespace Galrotro.NtService.Core
{
    internal class Client
    {
        /// <summary>
        /// Set once in the constructor from GetCommunicator and dereferenced by every member below,
        /// so a null result would only surface as a NullReferenceException on first use.
        /// </summary>
        private IL0ServiceToProcessCommunicator communicator;

        internal string Domain { get; private set; }

        internal string User { get; private set; }

        /// <summary>
        /// Read live from the communicator rather than stored from the constructor argument, so
        /// ClientDatabase lookups by process id see whatever the communicator reports.
        /// </summary>
        internal int ProcessId
        {
            get
            {
                return this.communicator.ProcessId;
            }
        }

        internal bool ActivateCommunication()
        {
            return this.communicator.ActivateCommunication();
        }

        internal void DeactivateCommunication()
        {
            this.communicator.DeactivateCommunication();
        }

        internal void NotifyAboutConflictManagerStarted()
        {
            this.communicator.NotifyAboutConflictManagerStarted();
        }

        internal void NotifyAboutConflictManagerStopped(IEnumerable<string> processStartFileNames)
        {
            this.communicator.NotifyAboutConflictManagerStopped(processStartFileNames);
        }

        internal void NotifyAboutActiveConflicts(IEnumerable<short> deactivated, IEnumerable<short> ignored, IEnumerable<short> found)
        {
            this.communicator.NotifyAboutActiveConflicts(deactivated, ignored, found);
        }

        internal void NotifyAboutDeviceInformationChanged()
        {
            this.communicator.NotifyAboutDeviceInformationChanged();
        }

        internal void NotifyAboutUnblockingPinFinished(bool isSuccessful)
        {
            this.communicator.NotifyAboutUnblockingPinFinished(isSuccessful);
        }

        internal void NotifyAboutChangingRoutingTableFinished(bool isSuccessful, string failureInformation)
        {
            this.communicator.NotifyAboutChangingRoutingTableFinished(isSuccessful, failureInformation);
        }

        internal void NotifyAboutSettingIpSixSettingFinished()
        {
            this.communicator.NotifyAboutSettingIpSixSettingFinished();
        }

        /// <summary>
        /// Domain and user are stored as given, even when null or empty. ClientDatabase.AddClient
        /// refuses such clients, so they can be built but are never registered.
        /// </summary>
        internal Client(IL0ServiceToProcessMainCommunicator mainCommunicator, string domain, string user, int processId)
        {
            this.Domain = domain;
            this.User = user;
            this.communicator = mainCommunicator.GetCommunicator(processId);
        }
   }
}
