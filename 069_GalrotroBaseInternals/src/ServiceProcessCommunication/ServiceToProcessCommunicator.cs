/*
 * Sends notifications from the service to a single process, identified by its id, over a writer
 * channel. ActivateCommunication has to run first to open the channel. Each Notify method builds
 * one or more notification messages and adds them to a shared queue. SendMessages then exports the
 * whole queue as one string, writes it to the channel and logs it. The queue is cleared after
 * every send attempt, so messages never carry over to a later call. DeactivateCommunication
 * disposes the channel, and a later activation creates a new one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Text;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.ServiceProcessCommunication
{
    internal class ServiceToProcessCommunicator : IL0ServiceToProcessCommunicator
    {
        /// <summary>
        /// The channel starts as null, so any notification sent before ActivateCommunication is
        /// built and queued but then discarded without being written.
        /// </summary>
        internal ServiceToProcessCommunicator(IWin32Kernel32Dll kernel32Api, Int32 processId)
        {
            this.kernel32Api = kernel32Api;
            this.channel = null;
            this.messages = new List<BaseServiceMessage>();

            ProcessId = processId;
        }

        public Int32 ProcessId { get; private set; }

        /// <summary>
        /// Calling this again while a channel exists only returns true. The channel name comes from
        /// the process id. False means CreateChannel caught and logged an exception.
        /// </summary>
        public Boolean ActivateCommunication()
        {
            if (channel != null)
            {
                return true;
            }

            var processChannelName = InterProcessCommunication.GetProcessChannelName(ProcessId);
            channel = CreateChannel(MaxNumberOfSlots, MaxLengthOfSlot, processChannelName);
            if (channel == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Does nothing when no channel is open. Resetting the field to null lets
        /// ActivateCommunication open a fresh channel afterwards.
        /// </summary>
        public void DeactivateCommunication()
        {
            if (channel == null)
            {
                return;
            }

            Dispose(channel);
            channel = null;
        }

        public void NotifyAboutConflictManagerStarted()
        {
            var startNotification = new ConflictManagerServiceNotification(ConflictManagerServiceNotification.NotificationType.Started);

            EnqueueMessage(startNotification);
            SendMessages();
        }

        /// <summary>
        /// Each file name is placed on its own line. For example, names "a" and "b" give "a", a
        /// line terminator, "b", a line terminator. An empty sequence still sends a Stopped
        /// notification with an empty string.
        /// </summary>
        public void NotifyAboutConflictManagerStopped(IEnumerable<String> processStartFileNames)
        {
            var fileNamesBuilder = new StringBuilder(64);
            foreach (var fileName in processStartFileNames)
            {
                fileNamesBuilder.AppendLine(fileName);
            }

            {
                var stopNotification = new ConflictManagerServiceNotification(ConflictManagerServiceNotification.NotificationType.Stopped, fileNamesBuilder.ToString());
            
                EnqueueMessage(stopNotification);
                SendMessages();
            }
        }

        /// <summary>
        /// Each non-empty id set becomes one notification, in the order deactivated, ignored,
        /// found. For example, deactivated {3}, ignored empty and found {5, 7} produce two
        /// notifications that are exported together in one send. When all three sets are empty,
        /// nothing is queued or sent.
        /// </summary>
        public void NotifyAboutActiveConflicts(IEnumerable<Int16> deactivated, IEnumerable<Int16> ignored, IEnumerable<Int16> found)
        {
            // This local list shadows the field of the same name. It is merged into the field by
            // EnqueueMessages.
            var messages = new List<BaseServiceMessage>();

            var deactivatedConflictChallengers = new List<Int16>(deactivated);
            if (deactivatedConflictChallengers.Count > 0)
            {
                messages.Add(new ConflictManagerServiceNotification(ConflictManagerServiceNotification.NotificationType.ConflictsDeactivated, deactivatedConflictChallengers));
            }

            var ignoredActiveConflictersIds = new List<Int16>(ignored); 
            if (ignoredActiveConflictersIds.Count > 0)
            {
                messages.Add(new ConflictManagerServiceNotification(ConflictManagerServiceNotification.NotificationType.ConflictsIgnored, ignoredActiveConflictersIds));
            }

            var foundActiveConflictersIds = new List<Int16>(found);
            if (foundActiveConflictersIds.Count > 0)
            {
                messages.Add(new ConflictManagerServiceNotification(ConflictManagerServiceNotification.NotificationType.ConflictsFound, foundActiveConflictersIds));
            }

            if (messages.Count < 1)
            {
                return;
            }

            EnqueueMessages(messages);
            SendMessages();
        }

        public void NotifyAboutDeviceInformationChanged()
        {
            var deviceInformationChanged = new DeviceManagerServiceNotification(DeviceManagerServiceNotification.NotificationType.DeviceInformationChanged, null);
            EnqueueMessage(deviceInformationChanged);
            SendMessages();
        }

        public void NotifyAboutUnblockingPinFinished(Boolean isSuccessful)
        {
            // The outcome travels as the text form of the Boolean, "True" or "False".
            var pinUnblocked = new DeviceManagerServiceNotification(DeviceManagerServiceNotification.NotificationType.PinUnblocked, isSuccessful.ToString());
            EnqueueMessage(pinUnblocked);
            SendMessages();
        }

        public void NotifyAboutChangingRoutingTableFinished(Boolean isSuccessful, String failureInformation)
        {
            // failureInformation is passed on for both outcomes, not only when the change was not
            // performed.
            var notificationType = isSuccessful ? RoutingManagerServiceNotification.NotificationType.Performed : RoutingManagerServiceNotification.NotificationType.NotPerformed;
            var routingChanged = new RoutingManagerServiceNotification(notificationType, failureInformation);
            EnqueueMessage(routingChanged);
            SendMessages();
        }

        public void NotifyAboutSettingIpSixSettingFinished()
        {
            var setIpSixNotification = new DeviceManagerServiceNotification(DeviceManagerServiceNotification.NotificationType.IpSixSet, null);
            EnqueueMessage(setIpSixNotification);
            SendMessages();
        }

        /// <summary>
        /// Null messages are skipped, so the queue holds only real messages.
        /// </summary>
        private void EnqueueMessage(BaseServiceMessage message)
        {
            if (message == null)
            {
                return;
            }

            messages.Add(message);
        } 
    
        private void EnqueueMessages(List<BaseServiceMessage> messages)
        {
            if (messages == null)
            {
                return;
            }

            this.messages.AddRange(messages);
        }

        /// <summary>
        /// Clearing happens even when there is no channel or the export fails, so those messages
        /// are dropped rather than retried.
        /// </summary>
        private void SendMessages()
        {
            String message;
            if (channel != null && BaseServiceMessage.Export(messages, out message))
            {
                Send(channel, message);
                ServiceToProcessMainCommunicator.LogMessage(TraceLevel.Info, "EXP: id={0}, msg={1}", ProcessId, message);
            }

            // Without this clear, earlier notifications would be exported again with every later
            // send.
            messages.Clear();
        }

        /// <summary>
        /// Any exception from the factory is logged and turned into a null return, which
        /// ActivateCommunication reports as false.
        /// </summary>
        private IWriterChannel CreateChannel(Int32 maxCount, Int32 maxBytesPerEntry, String name)
        {
            try
            {
                IWriterChannel channel;
                ChannelFactory.CreateWriterChannel(kernel32Api, maxCount, maxBytesPerEntry, name, out channel);

                return channel;
            }
            catch (Exception ex)
            {
                ServiceToProcessMainCommunicator.LogException(ex);

                return null;
            }
        }

        private static void Dispose(IWriterChannel channel)
        {
            channel.Dispose();
        }

        private static void Send(IWriterChannel channel, String message)
        {
            // Every message is written with 0 for both of the first two arguments.
            channel.WriteMessage(0, 0, message);
        }

        /// <summary>
        /// These limits are given to the channel factory as the slot count (32) and the maximum
        /// length per entry (256).
        /// </summary>
        private const Int32 MaxNumberOfSlots = 32;
        private const Int32 MaxLengthOfSlot = 256;

        private readonly IWin32Kernel32Dll kernel32Api;
        private IWriterChannel channel;
        private readonly List<BaseServiceMessage> messages;
    }
}
