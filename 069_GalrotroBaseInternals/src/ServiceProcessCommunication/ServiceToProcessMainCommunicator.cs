/*
 * Receives messages from other processes over one reader channel and turns them into .NET events,
 * and also writes device and conflict information into that same channel. The required order is
 * construction, then LinkToObjects (which supplies the helpers and the kernel API handle), then
 * ActivateCommunication (which creates the channel and starts a background thread), and finally
 * DeactivateCommunication. The receiving thread waits on the channel's handle, reads one text
 * block, and imports it into a process id plus a list of typed messages. Each message is routed by
 * its runtime type to a per-area dispatcher, which parses any parameter and raises the matching
 * event through the delegate handler. The channel field and the handler fields are shared between
 * that thread and callers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Base.Interfaces;
using IConflictingApplicationHandler = Galrotro.Base.Interfaces.IConflictingApplicationHandler;
using IRoutingTableCommandHandler = Galrotro.Base.Interfaces.IRoutingTableCommandHandler;
using Galrotro.Platform;

namespace Galrotro.Base.Internals.ServiceProcessCommunication
{
    using logger = LogEngine.Logger;
    /// <summary>
    /// Bridges the reader channel and in-process subscribers. Incoming text becomes typed events
    /// tagged with the sending process id, and the two Save methods push serialized device and
    /// conflict data back through the same channel object. The object is unusable until
    /// LinkToObjects has succeeded, because most paths dereference the linked helpers.
    /// </summary>
    internal class ServiceToProcessMainCommunicator : IL0ServiceToProcessMainCommunicator
    {
        /// <summary>
        /// These four sizes are handed positionally to ChannelFactory.CreateReaderChannel, so they
        /// fix the layout of the channel that this object creates. The two 32430 limits are the
        /// capacities against which WriteDeviceInformation and WriteConflictInformation can report
        /// InformationTooLong.
        /// </summary>
        private const int MaxNumberOfSlots = 32;
        private const int MaxLengthOfSlot = 256;
        private const int MaxLengthOfConflictInfo = 32430;
        private const int MaxLengthOfDeviceInfo = 32430;

        /// <summary>
        /// Null until ActivateCommunication succeeds, and null again after DeactivateCommunication.
        /// Both the receiving thread and the Save methods use it, so it must stay valid for as long
        /// as the thread runs.
        /// </summary>
        private IReaderChannel serviceChannel;
        /// <summary>
        /// Loop condition for Receiving. Clearing it stops the thread at its next pass, which comes
        /// within about one second because the channel wait times out after 1000 ms.
        /// </summary>
        private bool isReceivingThreadRunning;
        private Thread receivingThread;

        /// <summary>
        /// Becomes true only once, at the end of a LinkToObjects call that passed all checks. Reads
        /// and writes go through linkedLock so that the Linked getter sees a consistent value from
        /// any thread.
        /// </summary>
        private bool linked;
        private readonly object linkedLock;

        /// <summary>
        /// Each of these delegate fields backs one event below through explicit add and remove
        /// accessors. A field is null while it has no subscribers, and the value read at invocation
        /// time is whatever the last successful swap stored.
        /// </summary>
        private Action<int, string, string> processStartedHandler;
        private Action<int> processStoppedHandler;
        private Action<int, IL0UnblockingPinInfo> unblockingPinRequestedHandler;
        private Action<int, IL0NetworkAdapterConfigData> settingIpSettingsRequestedHandler;
        private Action startingWlanServiceRequestedHandler;
        private Action<int> startingConflictManagerRequestedHandler;
        private Action<bool> stoppingConflictManagerRequestedHandler;
        private Action<int, IEnumerable<short>> conflictsToBeDeactivatedHandler;
        private Action<int, IEnumerable<short>> conflictsToBeIgnoredHandler;
        private Action<int> conflictsToBeTrackedHandler;
        private Action<int, IEnumerable<IL0RoutingTableCommand>> changingRoutingTableRequestedHandler;
        private Action<int, Guid, bool> settingIpSixSettingRequestedHandler;
        private Action<Guid> movingRndisBindingPathAfterRequestedHandler;
        private Action configuringWlanApiSecurityRequestedHandler;

        /// <summary>
        /// Thread-safe view of the link state. CheckLinked consults it, so every public operation
        /// that needs the helpers fails softly with a log entry instead of dereferencing null.
        /// </summary>
        internal bool Linked
        {
            get
            {
                lock (linkedLock)
                {
                    return linked;
                }
            }
        }

        /// <summary>
        /// One-time injection of the six collaborators. Every argument is validated before any
        /// assignment, so a call that throws for a null argument leaves the object exactly as it
        /// was, and a later correct call can still succeed.
        /// </summary>
        internal void LinkToObjects(
            IL0DelegateHandler delegateHandler,
            IWin32Kernel32Dll kernel32Api,
            ICurrentDeviceInformationHandler deviceInformationHandler,
            INetworkAdapterConfigHandler adapterConfigHandler,
            IRoutingTableCommandHandler routingHandler,
            IConflictingApplicationHandler conflictHandler)
        {
            lock (linkedLock)
            {
                // The guard checks the properties as well as the flag because they have protected
                // setters. If any of them is already set, even without linked being true, a second
                // link is refused with InvalidOperationException.
                if (linked || (DelegateHandler != null) || (Kernel32Api != null) || (DeviceInformationHandler != null) || (AdapterConfigHandler != null) || (RoutingHandler != null) || (ConflictHandler != null))
                {
                    throw new InvalidOperationException("already linked");
                }

                if (delegateHandler == null)
                {
                    throw new ArgumentNullException("delegateHandler");
                }

                if (kernel32Api == null)
                {
                    throw new ArgumentNullException("kernel32Api");
                }

                if (deviceInformationHandler == null)
                {
                    throw new ArgumentNullException("deviceInformationHandler");
                }

                if (adapterConfigHandler == null)
                {
                    throw new ArgumentNullException("adapterConfigHandler");
                }

                if (routingHandler == null)
                {
                    throw new ArgumentNullException("routingHandler");
                }

                if (conflictHandler == null)
                {
                    throw new ArgumentNullException("conflictHandler");
                }

                // Assignment happens only after all six null checks have passed and while the lock
                // is still held, so no thread can observe a partially linked object with linked
                // set to true.
                DelegateHandler = delegateHandler;
                Kernel32Api = kernel32Api;
                DeviceInformationHandler = deviceInformationHandler;
                AdapterConfigHandler = adapterConfigHandler;
                RoutingHandler = routingHandler;
                ConflictHandler = conflictHandler;

                linked = true;
            }

            // Logging happens outside the lock so that logger work never extends the time
            // linkedLock is held.
            LogMessage(TraceLevel.Info, "module linked");
        }

        /// <summary>
        /// These remain null until LinkToObjects runs. The Notify methods and the Save methods
        /// dereference them without their own null checks, which is why callers go through
        /// CheckLinked first.
        /// </summary>
        protected IL0DelegateHandler DelegateHandler { get; set; }
        protected IWin32Kernel32Dll Kernel32Api { get; set; }
        protected ICurrentDeviceInformationHandler DeviceInformationHandler { get; set; }
        protected INetworkAdapterConfigHandler AdapterConfigHandler { get; set; }
        protected IRoutingTableCommandHandler RoutingHandler { get; set; }
        protected IConflictingApplicationHandler ConflictHandler { get; set; }

        /// <summary>
        /// Returns true only when a channel exists and the receiving thread has been started.
        /// Kernel32Api is passed to the factory, so the object should be linked before this call.
        /// </summary>
        internal bool ActivateCommunication()
        {
            // Clears the thread state first, so that a failed activation leaves the object in the
            // same state DeactivateCommunication would produce.
            isReceivingThreadRunning = false;
            receivingThread = null;

            try
            {
                // The channel comes back through the out parameter. Any exception thrown while the
                // channel is being created is logged and turned into a null channel rather than
                // propagated to the caller.
                ChannelFactory.CreateReaderChannel(
                    Kernel32Api,
                    MaxNumberOfSlots,
                    MaxLengthOfSlot,
                    MaxLengthOfConflictInfo,
                    MaxLengthOfDeviceInfo,
                    CommonStrings.NtServiceChannelName,
                    out serviceChannel);
            }
            catch (Exception ex)
            {
                LogException(ex);
                serviceChannel = null;
            }

            // This covers both failure paths: an exception caught above, and a factory call that
            // completes normally but hands back null.
            if (serviceChannel == null)
            {
                return false;
            }

            // The flag is set before the thread starts, because Receiving reads it first and would
            // return immediately if it were still false.
            isReceivingThreadRunning = true;

            // The thread is a foreground thread by default. Unless DeactivateCommunication clears
            // the flag, the loop keeps running for as long as no exception escapes it.
            receivingThread = new Thread(Receiving);
            receivingThread.Start();

            return true;
        }

        /// <summary>
        /// Stops the thread before disposing the channel, so Receiving never touches a disposed
        /// channel. Join can block for up to one wait timeout of about 1000 ms plus the time needed
        /// to dispatch a message already in progress. Calling this twice is harmless, because both
        /// fields are nulled.
        /// </summary>
        internal void DeactivateCommunication()
        {
            if (receivingThread != null)
            {
                isReceivingThreadRunning = false;
                receivingThread.Join();
                receivingThread = null;
            }

            if (serviceChannel != null)
            {
                serviceChannel.Dispose();
                serviceChannel = null;
            }
        }

        /// <summary>
        /// Lock-free subscription. The current handler is read, a combined delegate is built, and
        /// the combined value is stored only if the field still holds the value that was read.
        /// Otherwise the loop retries, so two concurrent adds cannot overwrite each other.
        /// </summary>
        public event Action<int, string, string> ProcessStarted
        {
            add
            {
                Action<int, string, string> originalHandler;
                Action<int, string, string> combinedHandler;
                do
                {
                    originalHandler = processStartedHandler;
                    combinedHandler = (Action<int, string, string>)Delegate.Combine(originalHandler, value);
                }
                // CompareExchange returns the value the field held before the call. A mismatch
                // means another thread changed the field in the meantime, so the combine is
                // repeated from the fresh value.
                while (Interlocked.CompareExchange<Action<int, string, string>>(
                    ref processStartedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
            // Same retry pattern, using Delegate.Remove. Removing a handler that was never added
            // leaves the list unchanged, and removing the last one sets the field back to null.
            remove
            {
                Action<int, string, string> originalHandler;
                Action<int, string, string> combinedHandler;
                do
                {
                    originalHandler = processStartedHandler;
                    combinedHandler = (Action<int, string, string>)Delegate.Remove(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action<int, string, string>>(
                    ref processStartedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
        }

        /// <summary>
        /// Raised when a general notification of the Stopped type arrives. The argument is the
        /// process id taken from the imported message block.
        /// </summary>
        public event Action<int> ProcessStopped
        {
            add
            {
                Action<int> originalHandler;
                Action<int> combinedHandler;
                do
                {
                    originalHandler = processStoppedHandler;
                    combinedHandler = (Action<int>)Delegate.Combine(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action<int>>(
                    ref processStoppedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
            remove
            {
                Action<int> originalHandler;
                Action<int> combinedHandler;
                do
                {
                    originalHandler = processStoppedHandler;
                    combinedHandler = (Action<int>)Delegate.Remove(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action<int>>(
                    ref processStoppedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
        }

        /// <summary>
        /// Raised for the UnblockPin command once its parameter has been split into the three
        /// fields of UnblockingPinInfo. Malformed parameters are logged and produce no event.
        /// </summary>
        public event Action<int, IL0UnblockingPinInfo> UnblockingPinRequested
        {
            add
            {
                Action<int, IL0UnblockingPinInfo> originalHandler;
                Action<int, IL0UnblockingPinInfo> combinedHandler;
                do
                {
                    originalHandler = unblockingPinRequestedHandler;
                    combinedHandler = (Action<int, IL0UnblockingPinInfo>)Delegate.Combine(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action<int, IL0UnblockingPinInfo>>(
                    ref unblockingPinRequestedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
            remove
            {
                Action<int, IL0UnblockingPinInfo> originalHandler;
                Action<int, IL0UnblockingPinInfo> combinedHandler;
                do
                {
                    originalHandler = unblockingPinRequestedHandler;
                    combinedHandler = (Action<int, IL0UnblockingPinInfo>)Delegate.Remove(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action<int, IL0UnblockingPinInfo>>(
                    ref unblockingPinRequestedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
        }

        /// <summary>
        /// Raised for the SetIpSettings command, carrying the configuration object that
        /// AdapterConfigHandler built from the parameter text.
        /// </summary>
        public event Action<int, IL0NetworkAdapterConfigData> SettingIpSettingsRequested
        {
            add
            {
                Action<int, IL0NetworkAdapterConfigData> originalHandler;
                Action<int, IL0NetworkAdapterConfigData> combinedHandler;
                do
                {
                    originalHandler = settingIpSettingsRequestedHandler;
                    combinedHandler = (Action<int, IL0NetworkAdapterConfigData>)Delegate.Combine(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action<int, IL0NetworkAdapterConfigData>>(
                    ref settingIpSettingsRequestedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
            remove
            {
                Action<int, IL0NetworkAdapterConfigData> originalHandler;
                Action<int, IL0NetworkAdapterConfigData> combinedHandler;
                do
                {
                    originalHandler = settingIpSettingsRequestedHandler;
                    combinedHandler = (Action<int, IL0NetworkAdapterConfigData>)Delegate.Remove(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action<int, IL0NetworkAdapterConfigData>>(
                    ref settingIpSettingsRequestedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
        }

        /// <summary>
        /// Raised for the StartWlanService command. It carries no data, so subscribers cannot tell
        /// which process sent the request.
        /// </summary>
        public event Action StartingWlanServiceRequested
        {
            add
            {
                Action originalHandler;
                Action combinedHandler;
                do
                {
                    originalHandler = startingWlanServiceRequestedHandler;
                    combinedHandler = (Action)Delegate.Combine(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action>(
                    ref startingWlanServiceRequestedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
            remove
            {
                Action originalHandler;
                Action combinedHandler;
                do
                {
                    originalHandler = startingWlanServiceRequestedHandler;
                    combinedHandler = (Action)Delegate.Remove(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action>(
                    ref startingWlanServiceRequestedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
        }

        /// <summary>
        /// Raised by the conflict manager's Start command, with the sender's process id.
        /// </summary>
        public event Action<int> StartingConflictManagerRequested
        {
            add
            {
                Action<int> originalHandler;
                Action<int> combinedHandler;
                do
                {
                    originalHandler = startingConflictManagerRequestedHandler;
                    combinedHandler = (Action<int>)Delegate.Combine(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action<int>>(
                    ref startingConflictManagerRequestedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
            remove
            {
                Action<int> originalHandler;
                Action<int> combinedHandler;
                do
                {
                    originalHandler = startingConflictManagerRequestedHandler;
                    combinedHandler = (Action<int>)Delegate.Remove(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action<int>>(
                    ref startingConflictManagerRequestedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
        }

        /// <summary>
        /// Raised by either stop command. The bool is true for StopWithReactivation and false for
        /// StopWithoutReactivation, and no process id is forwarded.
        /// </summary>
        public event Action<bool> StoppingConflictManagerRequested
        {
            add
            {
                Action<bool> originalHandler;
                Action<bool> combinedHandler;
                do
                {
                    originalHandler = stoppingConflictManagerRequestedHandler;
                    combinedHandler = (Action<bool>)Delegate.Combine(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action<bool>>(
                    ref stoppingConflictManagerRequestedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
            remove
            {
                Action<bool> originalHandler;
                Action<bool> combinedHandler;
                do
                {
                    originalHandler = stoppingConflictManagerRequestedHandler;
                    combinedHandler = (Action<bool>)Delegate.Remove(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action<bool>>(
                    ref stoppingConflictManagerRequestedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
        }

        /// <summary>
        /// Raised by DeactivateConflicts, passing the sender's process id and the message's Ids
        /// sequence unchanged.
        /// </summary>
        public event Action<int, IEnumerable<short>> ConflictsToBeDeactivated
        {
            add
            {
                Action<int, IEnumerable<short>> originalHandler;
                Action<int, IEnumerable<short>> combinedHandler;
                do
                {
                    originalHandler = conflictsToBeDeactivatedHandler;
                    combinedHandler = (Action<int, IEnumerable<short>>)Delegate.Combine(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action<int, IEnumerable<short>>>(
                    ref conflictsToBeDeactivatedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
            remove
            {
                Action<int, IEnumerable<short>> originalHandler;
                Action<int, IEnumerable<short>> combinedHandler;
                do
                {
                    originalHandler = conflictsToBeDeactivatedHandler;
                    combinedHandler = (Action<int, IEnumerable<short>>)Delegate.Remove(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action<int, IEnumerable<short>>>(
                    ref conflictsToBeDeactivatedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
        }

        /// <summary>
        /// Raised by IgnoreConflicts, with the same payload shape as ConflictsToBeDeactivated.
        /// </summary>
        public event Action<int, IEnumerable<short>> ConflictsToBeIgnored
        {
            add
            {
                Action<int, IEnumerable<short>> originalHandler;
                Action<int, IEnumerable<short>> combinedHandler;
                do
                {
                    originalHandler = conflictsToBeIgnoredHandler;
                    combinedHandler = (Action<int, IEnumerable<short>>)Delegate.Combine(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action<int, IEnumerable<short>>>(
                    ref conflictsToBeIgnoredHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
            remove
            {
                Action<int, IEnumerable<short>> originalHandler;
                Action<int, IEnumerable<short>> combinedHandler;
                do
                {
                    originalHandler = conflictsToBeIgnoredHandler;
                    combinedHandler = (Action<int, IEnumerable<short>>)Delegate.Remove(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action<int, IEnumerable<short>>>(
                    ref conflictsToBeIgnoredHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
        }

        /// <summary>
        /// Raised by TrackConflicts, with only the process id.
        /// </summary>
        public event Action<int> ConflictsToBeTracked
        {
            add
            {
                Action<int> originalHandler;
                Action<int> combinedHandler;
                do
                {
                    originalHandler = conflictsToBeTrackedHandler;
                    combinedHandler = (Action<int>)Delegate.Combine(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action<int>>(
                    ref conflictsToBeTrackedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
            remove
            {
                Action<int> originalHandler;
                Action<int> combinedHandler;
                do
                {
                    originalHandler = conflictsToBeTrackedHandler;
                    combinedHandler = (Action<int>)Delegate.Remove(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action<int>>(
                    ref conflictsToBeTrackedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
        }

        /// <summary>
        /// Raised by the routing manager's Perform command, with the list that RoutingHandler
        /// filled from the parameter text. The list may be empty.
        /// </summary>
        public event Action<int, IEnumerable<IL0RoutingTableCommand>> ChangingRoutingTableRequested
        {
            add
            {
                Action<int, IEnumerable<IL0RoutingTableCommand>> originalHandler;
                Action<int, IEnumerable<IL0RoutingTableCommand>> combinedHandler;
                do
                {
                    originalHandler = changingRoutingTableRequestedHandler;
                    combinedHandler = (Action<int, IEnumerable<IL0RoutingTableCommand>>)Delegate.Combine(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action<int, IEnumerable<IL0RoutingTableCommand>>>(
                    ref changingRoutingTableRequestedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
            remove
            {
                Action<int, IEnumerable<IL0RoutingTableCommand>> originalHandler;
                Action<int, IEnumerable<IL0RoutingTableCommand>> combinedHandler;
                do
                {
                    originalHandler = changingRoutingTableRequestedHandler;
                    combinedHandler = (Action<int, IEnumerable<IL0RoutingTableCommand>>)Delegate.Remove(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action<int, IEnumerable<IL0RoutingTableCommand>>>(
                    ref changingRoutingTableRequestedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
        }

        /// <summary>
        /// Shared by the EnableIpSix and DisableIpSix commands. The bool is true for enable, and
        /// the Guid is parsed from the parameter.
        /// </summary>
        public event Action<int, Guid, bool> SettingIpSixSettingRequested
        {
            add
            {
                Action<int, Guid, bool> originalHandler;
                Action<int, Guid, bool> combinedHandler;
                do
                {
                    originalHandler = settingIpSixSettingRequestedHandler;
                    combinedHandler = (Action<int, Guid, bool>)Delegate.Combine(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action<int, Guid, bool>>(
                    ref settingIpSixSettingRequestedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
            remove
            {
                Action<int, Guid, bool> originalHandler;
                Action<int, Guid, bool> combinedHandler;
                do
                {
                    originalHandler = settingIpSixSettingRequestedHandler;
                    combinedHandler = (Action<int, Guid, bool>)Delegate.Remove(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action<int, Guid, bool>>(
                    ref settingIpSixSettingRequestedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
        }

        /// <summary>
        /// Raised by MoveRndisBindingPathAfter once the parameter parses as a Guid. The process id
        /// is not part of this event.
        /// </summary>
        public event Action<Guid> MovingRndisBindingPathAfterRequested
        {
            add
            {
                Action<Guid> originalHandler;
                Action<Guid> combinedHandler;
                do
                {
                    originalHandler = movingRndisBindingPathAfterRequestedHandler;
                    combinedHandler = (Action<Guid>)Delegate.Combine(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action<Guid>>(
                    ref movingRndisBindingPathAfterRequestedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
            remove
            {
                Action<Guid> originalHandler;
                Action<Guid> combinedHandler;
                do
                {
                    originalHandler = movingRndisBindingPathAfterRequestedHandler;
                    combinedHandler = (Action<Guid>)Delegate.Remove(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action<Guid>>(
                    ref movingRndisBindingPathAfterRequestedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
        }

        /// <summary>
        /// Raised by the ConfigureWlanApiSecurity command, with no arguments.
        /// </summary>
        public event Action ConfiguringWlanApiSecurityRequested
        {
            add
            {
                Action originalHandler;
                Action combinedHandler;
                do
                {
                    originalHandler = configuringWlanApiSecurityRequestedHandler;
                    combinedHandler = (Action)Delegate.Combine(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action>(
                    ref configuringWlanApiSecurityRequestedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
            remove
            {
                Action originalHandler;
                Action combinedHandler;
                do
                {
                    originalHandler = configuringWlanApiSecurityRequestedHandler;
                    combinedHandler = (Action)Delegate.Remove(originalHandler, value);
                }
                while (Interlocked.CompareExchange<Action>(
                    ref configuringWlanApiSecurityRequestedHandler,
                    combinedHandler,
                    originalHandler)
                    != originalHandler);
            }
        }

        /// <summary>
        /// Creates a new communicator on every call for the given process id, sharing this object's
        /// kernel API handle. It returns null instead of throwing when the object is not linked.
        /// </summary>
        public IL0ServiceToProcessCommunicator GetCommunicator(int processId)
        {
            if (CheckLinked("GetCommunicator") == false)
            {
                return null;
            }

            return new ServiceToProcessCommunicator(Kernel32Api, processId);
        }

        /// <summary>
        /// Serializes the device information through DeviceInformationHandler and writes the
        /// resulting text into the channel. Only ChannelResult.Success yields true, and every other
        /// path, including exceptions, yields false.
        /// </summary>
        public bool SaveCurrentDeviceInformation(IL0CurrentDeviceInformation deviceInformation)
        {
            if (CheckLinked("SaveCurrentDeviceInformation") == false)
            {
                return false;
            }

            // The link check comes first, so an unlinked object given a null argument returns
            // false instead of throwing ArgumentNullException.
            if (deviceInformation == null)
            {
                throw new ArgumentNullException("deviceInformation");
            }

            try
            {
                string messageData;
                // When conversion fails, the method returns false without logging here, so any
                // diagnostic has to come from the handler itself.
                var convResult = DeviceInformationHandler.ConvertToString(deviceInformation, out messageData);
                if (convResult == false)
                {
                    return false;
                }

                // The full serialized text is logged at Info level before every write attempt.
                LogMessage(TraceLevel.Info, messageData);

                // If ActivateCommunication has not succeeded, serviceChannel is null. The
                // resulting exception is caught below, logged, and reported as false.
                var writeResult = serviceChannel.WriteDeviceInformation(messageData);
                switch (writeResult)
                {
                    case ChannelResult.Success:

                        return true;

                    // The serialized text exceeded the channel's device-information capacity,
                    // which this object configured as MaxLengthOfDeviceInfo. The oversized text is
                    // logged in full.
                    case ChannelResult.InformationTooLong:

                        LogMessage(
                            TraceLevel.Error,
                            "SaveCurrentDeviceInformation: content in container is too long: {0}",
                            messageData);
                        return false;

                    // Any other channel result is logged by its value and treated as a failure.
                    default:

                        LogMessage(
                            TraceLevel.Error,
                            "SaveCurrentDeviceInformation: wrong container result ({0})",
                            writeResult);
                        return false;
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Same flow as SaveCurrentDeviceInformation, except that the conversion goes through
        /// ConflictHandler and the write goes into the channel's conflict-information area, which
        /// is sized by MaxLengthOfConflictInfo.
        /// </summary>
        public bool SaveSpecificConflictInformation(IL0ConflictingApplicationBlock conflictInformation)
        {
            if (CheckLinked("SaveSpecificConflictInformation") == false)
            {
                return false;
            }

            // As above, this null check runs only after the link check has passed.
            if (conflictInformation == null)
            {
                throw new ArgumentNullException("conflictInformation");
            }

            try
            {
                string messageData;
                var convResult = ConflictHandler.ConvertToString(conflictInformation, out messageData);
                if (convResult == false)
                {
                    return false;
                }

                LogMessage(TraceLevel.Info, messageData);

                // A null channel, an oversized text or an unexpected result each ends in false,
                // just as in the device-information path.
                var writeResult = serviceChannel.WriteConflictInformation(messageData);
                switch (writeResult)
                {
                    case ChannelResult.Success:

                        return true;

                    case ChannelResult.InformationTooLong:

                        LogMessage(
                            TraceLevel.Error,
                            "SaveSpecificConflictInformation: content in container is too long: {0}",
                            messageData);
                        return false;

                    default:

                        LogMessage(
                            TraceLevel.Error,
                            "SaveSpecificConflictInformation: wrong container result ({0})",
                            writeResult);
                        return false;
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Logs the caller's name together with "not linked yet", so a failed call can be traced to
        /// its entry point. The result tells the caller whether it may use the linked helpers.
        /// </summary>
        private bool CheckLinked(string functionName)
        {
            if (Linked == false)
            {
                LogMessage(TraceLevel.Error, "{0}: not linked yet", functionName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Wraps the channel read so that exceptions become ChannelResult.Unknown with a null
        /// message instead of escaping. The id, process id and byte count reported by the channel
        /// are discarded; the process id used for dispatch comes from BaseProcessMessage.Import
        /// instead.
        /// </summary>
        private static ChannelResult Receive(IReaderChannel channel, out string message)
        {
            long id;
            int processId, bytesRead;
            try
            {
                return channel.ReadMessage(out id, out processId, out bytesRead, out message);
            }
            catch (Exception ex)
            {
                LogException(ex);
                message = null;
                return ChannelResult.Unknown;
            }
        }

        /// <summary>
        /// The type name refers to the logger alias declared for this namespace. The instance is
        /// static and shared by all logging helpers in this class.
        /// </summary>
        private static readonly logger logger = LogEngine.LoggerProvider.GetKnownLogger(
            LogEngine.KnownLoggerType.ProcessInternal, "COMMUNICATION");

        /// <summary>
        /// Passes the current field value to DelegateHandler.SyncInvoke. That value is null when
        /// nobody has subscribed. The same holds for every Notify method below.
        /// </summary>
        private void NotifyAboutProcessStarted(
            int processId, string domainName, string userName)
        {
            DelegateHandler.SyncInvoke(
                processStartedHandler, processId, domainName, userName);
        }

        private void NotifyAboutProcessStopped(
            int processId)
        {
            DelegateHandler.SyncInvoke(
                processStoppedHandler, processId);
        }

        /// <summary>
        /// Expects the parameter to hold semicolon-separated parts, taken in the order Imei, Puk,
        /// NewPin. For example, "a;b;c;d" splits into four parts, so a, b and c are used and d is
        /// ignored. An empty string splits into one part and is logged as incomplete.
        /// </summary>
        private void NotifyAboutUnblockingPinRequested(int processId, string parameter)
        {
            // A null parameter is rejected before Split, which would otherwise throw and be caught
            // by the receiving loop's handler.
            if (parameter == null)
            {
                LogMessage(TraceLevel.Error, "NotifyAboutUnblockingPinRequested: missing parameter");
                return;
            }

            var output = parameter.Split(';');
            if (output.Length < 3)
            {
                LogMessage(TraceLevel.Error, "NotifyAboutUnblockingPinRequested: incomplete parameter ({0} parts)", output.Length);
                return;
            }

            var info = new UnblockingPinInfo();

            info.Imei = output[0];
            info.Puk = output[1];
            info.NewPin = output[2];

            DelegateHandler.SyncInvoke(
                unblockingPinRequestedHandler, processId, info);
        }

        /// <summary>
        /// The parameter text goes to AdapterConfigHandler.ConvertFromString, and the configData it
        /// outputs is forwarded unchanged to subscribers.
        /// </summary>
        private void NotifyAboutSettingIpSettingsRequested(int processId, string parameter)
        {
            IL0NetworkAdapterConfigData configData;
            AdapterConfigHandler.ConvertFromString(parameter, out configData);
            DelegateHandler.SyncInvoke(
                settingIpSettingsRequestedHandler, processId, configData);
        }

        private void NotifyAboutStartingWlanServiceRequested()
        {
            DelegateHandler.SyncInvoke(
                startingWlanServiceRequestedHandler);
        }

        private void NotifyAboutStartingConflictManagerRequested(
            int processId)
        {
            DelegateHandler.SyncInvoke(
                startingConflictManagerRequestedHandler, processId);
        }

        private void NotifyAboutStoppingConflictManagerRequested(
            bool reactivateConflicts)
        {
            DelegateHandler.SyncInvoke(
                stoppingConflictManagerRequestedHandler, reactivateConflicts);
        }

        private void NotifyAboutConflictsToBeDeactivated(
            int processId, IEnumerable<short> conflictIds)
        {
            DelegateHandler.SyncInvoke(
                conflictsToBeDeactivatedHandler, processId, conflictIds);
        }

        private void NotifyAboutConflictsToBeIgnored(
            int processId, IEnumerable<short> conflictIds)
        {
            DelegateHandler.SyncInvoke(
                conflictsToBeIgnoredHandler, processId, conflictIds);
        }

        private void NotifyAboutConflictsToBeTracked(
            int processId)
        {
            DelegateHandler.SyncInvoke(
                conflictsToBeTrackedHandler, processId);
        }

        /// <summary>
        /// A fresh list is created for every message and handed to RoutingHandler to fill, so each
        /// event receives its own list instance.
        /// </summary>
        private void NotifyAboutChangingRoutingTableRequested(int processId, string parameter)
        {
            var commandList = new List<IL0RoutingTableCommand>();
            RoutingHandler.ConvertFromString(parameter, commandList);
            DelegateHandler.SyncInvoke(
                changingRoutingTableRequestedHandler, processId, commandList);
        }

        /// <summary>
        /// Guid.TryParse accepts the standard textual forms. An input such as "not-a-guid" fails,
        /// and the request is then logged and dropped without raising the event.
        /// </summary>
        private void NotifyAboutSettingIpSixSettingRequested(int processId, string instanceIdString, bool enable)
        {
            Guid instanceId;
            if (Guid.TryParse(instanceIdString, out instanceId) == false)
            {
                LogMessage(TraceLevel.Error, "NotifyAboutSettingIpSixSettingRequested: invalid instance id");
                return;
            }
            DelegateHandler.SyncInvoke(
                settingIpSixSettingRequestedHandler, processId, instanceId, enable);
        }

        /// <summary>
        /// Uses the same Guid validation as the IPv6 path, but raises an event that carries no
        /// process id.
        /// </summary>
        private void NotifyAboutMovingRndisBindingPathAfterRequested(string instanceIdString)
        {
            Guid instanceId;
            if (Guid.TryParse(instanceIdString, out instanceId) == false)
            {
                LogMessage(TraceLevel.Error, "NotifyAboutMovingRndisBindingPathAfterRequested: invalid instance id");
                return;
            }
            DelegateHandler.SyncInvoke(
                movingRndisBindingPathAfterRequestedHandler, instanceId);
        }

        private void NotifyAboutConfiguringWlanApiSecurityRequested()
        {
            DelegateHandler.SyncInvoke(
                configuringWlanApiSecurityRequestedHandler);
        }

        /// <summary>
        /// Dispatches on the notification type. Started forwards the domain and user names, Stopped
        /// forwards only the id, and any other type is silently ignored.
        /// </summary>
        private void GeneralMessage(int processId, GeneralProcessNotification message)
        {
            switch (message.Type)
            {
                case GeneralProcessNotification.NotificationType.Started:
                    NotifyAboutProcessStarted(processId, message.DomainName, message.UserName);
                    break;
                case GeneralProcessNotification.NotificationType.Stopped:
                    NotifyAboutProcessStopped(processId);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps each device manager command onto one Notify method. Enable and disable IPv6 share a
        /// single method that differs only by the bool. Unknown command types fall through to the
        /// default case and are ignored.
        /// </summary>
        private void DeviceManagerMessage(int processId, DeviceManagerProcessCommand message)
        {
            switch (message.Type)
            {
                case DeviceManagerProcessCommand.CommandType.UnblockPin:
                    NotifyAboutUnblockingPinRequested(processId, message.Parameter);
                    break;
                case DeviceManagerProcessCommand.CommandType.SetIpSettings:
                    NotifyAboutSettingIpSettingsRequested(processId, message.Parameter);
                    break;
                case DeviceManagerProcessCommand.CommandType.StartWlanService:
                    NotifyAboutStartingWlanServiceRequested();
                    break;
                case DeviceManagerProcessCommand.CommandType.EnableIpSix:
                    NotifyAboutSettingIpSixSettingRequested(processId, message.Parameter, true);
                    break;
                case DeviceManagerProcessCommand.CommandType.DisableIpSix:
                    NotifyAboutSettingIpSixSettingRequested(processId, message.Parameter, false);
                    break;
                case DeviceManagerProcessCommand.CommandType.MoveRndisBindingPathAfter:
                    NotifyAboutMovingRndisBindingPathAfterRequested(message.Parameter);
                    break;
                case DeviceManagerProcessCommand.CommandType.ConfigureWlanApiSecurity:
                    NotifyAboutConfiguringWlanApiSecurityRequested();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Both stop variants collapse into one event distinguished by the bool, while Start,
        /// Deactivate, Ignore and Track keep the sender's process id.
        /// </summary>
        private void ConflictManagerMessage(int processId, ConflictManagerProcessCommand message)
        {
            switch (message.Type)
            {
                case ConflictManagerProcessCommand.CommandType.Start:
                    NotifyAboutStartingConflictManagerRequested(processId);
                    break;
                case ConflictManagerProcessCommand.CommandType.StopWithReactivation:
                    NotifyAboutStoppingConflictManagerRequested(true);
                    break;
                case ConflictManagerProcessCommand.CommandType.StopWithoutReactivation:
                    NotifyAboutStoppingConflictManagerRequested(false);
                    break;
                case ConflictManagerProcessCommand.CommandType.DeactivateConflicts:
                    NotifyAboutConflictsToBeDeactivated(processId, message.Ids);
                    break;
                case ConflictManagerProcessCommand.CommandType.IgnoreConflicts:
                    NotifyAboutConflictsToBeIgnored(processId, message.Ids);
                    break;
                case ConflictManagerProcessCommand.CommandType.TrackConflicts:
                    NotifyAboutConflictsToBeTracked(processId);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only Perform is handled. Any other routing command type is dropped without logging.
        /// </summary>
        private void RoutingManagerMessage(int processId, RoutingManagerProcessCommand message)
        {
            switch (message.Type)
            {
                case RoutingManagerProcessCommand.CommandType.Perform:
                    NotifyAboutChangingRoutingTableRequested(processId, message.Parameter);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Waits at most 1000 ms, and a timeout is treated like a signal. As a result,
        /// ProcessServiceChannelMessage also runs after a timeout, and the loop rechecks its flag
        /// about once a second.
        /// </summary>
        private void WaitForServiceChannelMessage()
        {
            serviceChannel.SynchronizationHandle.WaitOne(1000, false);
        }

        /// <summary>
        /// Reads one text block, imports it into a process id and a message list, and dispatches
        /// each message by runtime type in a fixed order, where the first matching type wins.
        /// Messages of any other type are skipped. The read result is returned whether or not the
        /// import succeeded.
        /// </summary>
        private ChannelResult ProcessServiceChannelMessage()
        {
            string text;
            var readResult = Receive(serviceChannel, out text);

            int processId;
            List<BaseProcessMessage> messages;
            // When Import reports failure, nothing is dispatched. This also happens when Receive
            // turned an exception into a null message.
            var importResult = BaseProcessMessage.Import(text, out processId, out messages);
            if (importResult == false)
            {
                return readResult;
            }

            // Every message in one block is attributed to the single process id produced by
            // Import.
            LogMessage(TraceLevel.Info, "IMP: pid={0}, count={1}", processId, messages.Count);
            foreach (var message in messages)
            {
                if (message is GeneralProcessNotification)
                {
                    GeneralMessage(processId, message as GeneralProcessNotification);
                    continue;
                }

                if (message is DeviceManagerProcessCommand)
                {
                    DeviceManagerMessage(processId, message as DeviceManagerProcessCommand);
                    continue;
                }

                if (message is ConflictManagerProcessCommand)
                {
                    ConflictManagerMessage(processId, message as ConflictManagerProcessCommand);
                    continue;
                }

                if (message is RoutingManagerProcessCommand)
                {
                    RoutingManagerMessage(processId, message as RoutingManagerProcessCommand);
                    continue;
                }
            }

            return readResult;
        }

        /// <summary>
        /// Runs on the background thread. Any exception that escapes a pass is logged and ends the
        /// loop for good, so no further messages are handled until communication is activated
        /// again. After such an exit, DeactivateCommunication's Join returns at once.
        /// </summary>
        private void Receiving()
        {
            while (isReceivingThreadRunning)
            {
                try
                {
                    WaitForServiceChannelMessage();
                    ProcessServiceChannelMessage();
                }
                catch (Exception ex)
                {
                    LogException(ex);
                    break;
                }
            }
        }

        /// <summary>
        /// Thin wrappers over the shared static logger, so that static members such as Receive can
        /// log as well. The params overload formats its arguments through the logger.
        /// </summary>
        internal static void LogMessage(TraceLevel level, string lyric)
        {
            logger.Log(level, lyric);
        }

        internal static void LogMessage(TraceLevel level, string lyric, params object[] args)
        {
            logger.Log(level, lyric, args);
        }

        internal static void LogException(Exception ex)
        {
            logger.Log(TraceLevel.Error, ex);
        }

        /// <summary>
        /// Sets every field to a known default. linkedLock must be created here because the Linked
        /// getter and LinkToObjects both lock on it, and neither could run without it.
        /// </summary>
        internal ServiceToProcessMainCommunicator()
        {
            serviceChannel = null;
            isReceivingThreadRunning = false;
            receivingThread = null;

            linked = false;
            linkedLock = new object();

            DelegateHandler = null;
            Kernel32Api = null;
            DeviceInformationHandler = null;
            AdapterConfigHandler = null;
            RoutingHandler = null;
            ConflictHandler = null;

            LogMessage(TraceLevel.Info, "module created");
        }
    }
}
