/*
 * Exchanges text messages with a service process over two channels: one opened by a fixed shared
 * name for sending, and one named after this process's id for receiving. SendStartedMessage opens
 * the sending channel, sends a started notification, then polls for the receiving channel.
 * StartReceivingThread then starts a background loop that imports each received batch, groups its
 * notifications by kind and raises at most one static event per kind, in a fixed order.
 * ExitingMISALIA stops that loop before disposing both channels. All channel and thread state is
 * held in static fields, so every caller shares one pair of channels and one receiving thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.NtServiceMessaging;

namespace Galrotro.Data
{
    /// <summary>
    /// All members are static, so the channels and the receiving thread below exist at most once
    /// per process.
    /// </summary>
    public static class ServiceCommunication
    {
        /// <summary>
        /// Raised with a null sender, since there is no instance, and with the port and disk
        /// strings gathered from one whole batch.
        /// </summary>
        public static event EventHandler<DeviceChangeEventArgs> DeviceChange;
        public static event Action<UnblockingPinFinishedEventArgs> UnblockingPinFinished;
        /// <summary>
        /// The started, stopped and device-information events carry only EventArgs.Empty; the kind
        /// of event is their only information.
        /// </summary>
        public static event Action<EventArgs> ConflictManagerStarted;
        [CLSCompliant(false)]
        public static event EventHandler<ConflictChangeEventArgs> ConflictChange;
        public static event Action<EventArgs> ConflictManagerStopped;
        public static event Action<ChangingRoutingTableFinishedEventArgs> ChangingRoutingTableFinished;
        public static event Action<EventArgs> DeviceInformationChanged;

        /// <summary>
        /// Set once in the static constructor and never changed; it is passed to every Export call
        /// and to GetProcessChannelName, which builds the receiving channel's name.
        /// </summary>
        private static readonly UInt32 processId;

        /// <summary>
        /// Null means not open; SendMessage and SendMessages do nothing while it is null.
        /// </summary>
        private static Channel sendingChannel;
        private static Channel receivingChannel;

        /// <summary>
        /// Checked by the loop in Receiving before each receive, so clearing it ends the loop once
        /// the current receive returns.
        /// </summary>
        private static Boolean isReceivingThreadRunning;
        private static Thread receivingThread;

        #region initialization

        static ServiceCommunication()
                {
            processId = (UInt32)Process.GetCurrentProcess().Id;
                }

        #endregion

        #region public operations

        /// <summary>
        /// Returns false without sending anything if the sending channel cannot be opened, and also
        /// returns false if the receiving channel never appears. The started notification is sent
        /// before the polling begins.
        /// </summary>
        public static Boolean SendStartedMessage()
        {
            if (OpenSendingChannel() == false)
                {
                return false;
                }

            SendMessage(new GeneralProcessNotification(GeneralProcessNotification.NotificationType.MisaliaStarted));

            // Only if service could not start normally, we need to wait for the channel,
            // usually normally started service already exists.
            if (OpenReceivingChannel(30, 500) == false)
                {
                // Reached after 30 failed attempts, each preceded by a 500 ms sleep: 30 × 500 =
                // 15000 ms of waiting. The sending channel stays open in this case.
                return false;
                }

            return true;
            }

        /// <summary>
        /// Does nothing and returns true if the channel is already open. On failure it logs the
        /// exception and leaves the field null, so SendingChannelExists reports false.
        /// </summary>
        private static Boolean OpenSendingChannel()
        {
            if (SendingChannelExists == true)
                {
                return true;
                    }

            try
                    {
                sendingChannel = Channel.OpenChannel(CommonStrings.NtServiceChannelName);
                return true;
                            }
            catch (Exception exception)
                    {
                Utilities.Logger.Log(TraceLevel.Error, exception, "OpenSendingChannel");

                sendingChannel = null;
                return false;
                }
            }

        /// <summary>
        /// Returns at once when no channel is open, so a second call has no further effect.
        /// </summary>
        private static void DisposeSendingChannel()
            {
            if (SendingChannelExists == false)
                    {
                return;
                    }

            sendingChannel.Dispose();
            sendingChannel = null;
                }

        /// <summary>
        /// Makes up to count attempts, each preceded by a sleep of timeout milliseconds, and
        /// swallows every failure. With count 0 the loop never runs, so the method logs the error
        /// and returns false at once.
        /// </summary>
        private static Boolean OpenReceivingChannel(Int32 count, Int32 timeout)
                        {
            if (ReceivingChannelExists == true)
                            {
                return true;
                }

            // whole channel name
            String channelName = InterProcessCommunication.GetProcessChannelName(processId);

            for (Int32 i = 0; i < count; i++)
                        {
                try
                            {
                    // Because the sleep comes before the first attempt, even a channel that
                    // already exists costs one full timeout, for example 500 ms when called from
                    // SendStartedMessage.
                    Thread.Sleep(timeout);

                    receivingChannel = Channel.OpenChannel(channelName);
                    return true;
                                }
                catch
                            {
                    // Each failed attempt is logged at Info level with its zero-based index; only
                    // the final failure is logged as an error.
                    Utilities.Logger.Log(TraceLevel.Info, String.Format("Wrong receiving channel opening: {0}", i));

                    continue;
                            }
                        }

            Utilities.Logger.Log(TraceLevel.Error, "OpenReceivingChannel");

            receivingChannel = null;
            return false;
                    }

        private static void DisposeReceivingChannel()
            {
            if (ReceivingChannelExists == false)
                    {
                return;
                    }

            receivingChannel.Dispose();
            receivingChannel = null;
                }

        /// <summary>
        /// Expects the receiving channel to be open already, because each pass of the loop reads
        /// receivingChannel. The thread is a background thread, so it does not keep the process
        /// alive on exit.
        /// </summary>
        public static void StartReceivingThread()
                    {
            // Set before Start so that the loop's first check of the flag passes.
            isReceivingThreadRunning = true;

            receivingThread = new Thread(Receiving) { IsBackground = true, Name = CommonStrings.ReceivingThreadName };
            receivingThread.Start();
                }

        /// <summary>
        /// The loop is told to stop before the channels are disposed, so it is asked to finish
        /// before its channel is released.
        /// </summary>
        public static void ExitingMISALIA()
                {
            StopReceivingThread();

            DisposeSendingChannel();
            DisposeReceivingChannel();
                }

        /// <summary>
        /// Does nothing if the thread was never started. Join waits at most 1000 ms, and the
        /// reference is dropped whether or not the thread has ended by then.
        /// </summary>
        private static void StopReceivingThread()
                {
            if (receivingThread == null)
                    {
                return;
                    }

            isReceivingThreadRunning = false;
            receivingThread.Join(1000);
            receivingThread = null;
            }

        /// <summary>
        /// Returns silently if no sending channel is open or if Export fails. The exported string
        /// is logged only after Send returns, and exceptions from Send are not caught here.
        /// </summary>
        [CLSCompliant(false)]
        public static void SendMessage(BaseProcessMessage message)
            {
            if (SendingChannelExists == false)
                {
                return;
                }

            String messageString;
            if (message.Export(processId, out messageString) == false)
                {
                return;
                }

            sendingChannel.Send(messageString);

            Utilities.Logger.Log(TraceLevel.Info, String.Format("EXP: msg={0}", messageString));
                }

        /// <summary>
        /// Exports the whole list as one string and sends it with a single Send instead of one Send
        /// per message; the early-return rules are the same as in SendMessage.
        /// </summary>
        [CLSCompliant(false)]
        public static void SendMessages(List<BaseProcessMessage> messages)
            {
            if (SendingChannelExists == false)
                    {
                return;
                    }

            String messagesString;
            if (BaseProcessMessage.Export(processId, messages, out messagesString) == false)
                    {
                return;
                    }

            sendingChannel.Send(messagesString);

            Utilities.Logger.Log(TraceLevel.Info, String.Format("EXP: msg={0}", messagesString));
                }

        #endregion

        #region private operations

        /// <summary>
        /// The only check of open state for the sending side, and the one the send methods rely on.
        /// </summary>
        public static Boolean SendingChannelExists
            {
            get
                    {
                if (sendingChannel == null)
                        {
                    return false;
                        }

                    return true;
                    }
            }

        private static Boolean ReceivingChannelExists
            {
            get
                    {
                if (receivingChannel == null)
                        {
                    return false;
                        }

                    return true;
                    }
                }

        /// <summary>
        /// Any exception, including one raised when the receive times out or the thread is
        /// stopping, becomes null, so the caller never sees it.
        /// </summary>
        private static String Receive(Channel channel)
                    {
            try
                        {
                return (String)channel.Receive(1000);
                    }
            catch
                        {
                // if thread receiving is stopped then exception throws
                return null;
                    }
                }

        /// <summary>
        /// The raise helpers below share one pattern: they return when no handler is subscribed,
        /// and they log rather than rethrow a handler's exception so the receiving loop keeps
        /// running. A throwing handler still stops later handlers in the same invocation list.
        /// </summary>
        private static void OnDeviceChange(List<String> insertedPorts, List<String> removedPorts, List<String> insertedDisks, List<String> removedDisks)
                        {
            if (DeviceChange == null)
                {
                return;
            }

            try
                {
                DeviceChangeEventArgs evargs = new DeviceChangeEventArgs(insertedPorts, removedPorts, insertedDisks, removedDisks);
                DeviceChange(null, evargs);
        }
            catch (Exception exception)
    {
                Utilities.Logger.Log(TraceLevel.Error, exception, "OnDeviceChange");
            }
        }

        private static void NotifyAboutUnblockingPinFinished(long result)
        {
            if (UnblockingPinFinished == null)
            {
                return;
        }

            try
            {
                UnblockingPinFinishedEventArgs evargs = new UnblockingPinFinishedEventArgs(result);
                UnblockingPinFinished(evargs);
    }
            catch (Exception exception)
                {
                Utilities.Logger.Log(TraceLevel.Error, exception, "NotifyAboutUnblockingPinFinished");
            }
                    }

        private static void NotifyAboutConflictManagerStarted()
                    {
            if (ConflictManagerStarted == null)
                        {
            return;
        }

            try
            {
                ConflictManagerStarted(EventArgs.Empty);
            }
            catch (Exception exception)
                {
                Utilities.Logger.Log(TraceLevel.Error, exception, "NotifyAboutConflictManagerStarted");
            }
            }

        /// <summary>
        /// The lists can be partly empty; for example, a batch with only Found notifications passes
        /// empty deactivated and ignored lists.
        /// </summary>
        private static void OnConflictChange(List<UInt16> deactivatedIds, List<UInt16> ignoredIds, List<UInt16> foundIds)
        {
            if (ConflictChange == null)
            {
                return;
            }

            try
            {
                ConflictChangeEventArgs evargs = new ConflictChangeEventArgs(deactivatedIds, ignoredIds, foundIds);
                ConflictChange(null, evargs);
            }
            catch (Exception exception)
            {
                Utilities.Logger.Log(TraceLevel.Error, exception, "OnConflictChange");
        }
        }

        private static void NotifyAboutConflictManagerStopped()
        {
            if (ConflictManagerStopped == null)
            {
                return;
            }

            try
            {
                ConflictManagerStopped(EventArgs.Empty);
        }
            catch (Exception exception)
            {
                Utilities.Logger.Log(TraceLevel.Error, exception, "NotifyAboutConflictManagerStopped");
            }
        }

        /// <summary>
        /// Receives isSuccessful as false whenever no successful notification was in the batch,
        /// with failureInformation taken from the last unsuccessful one.
        /// </summary>
        private static void NotifyAboutChangingRoutingTableFinished(Boolean isSuccessful, String failureInformation)
        {
            if (ChangingRoutingTableFinished == null)
            {
                return;
            }

            try
            {
                ChangingRoutingTableFinishedEventArgs evargs = new ChangingRoutingTableFinishedEventArgs(isSuccessful, failureInformation);
                ChangingRoutingTableFinished(evargs);
            }
            catch (Exception exception)
            {
                Utilities.Logger.Log(TraceLevel.Error, exception, "OnRoutingChange");
        }
        }

        private static void NotifyAboutDeviceInformationChanged()
        {
            if (DeviceInformationChanged == null)
            {
                return;
            }

            try
            {
                DeviceInformationChanged(EventArgs.Empty);
            }
            catch (Exception exception)
            {
                Utilities.Logger.Log(TraceLevel.Error, exception, "NotifyAboutDeviceInformationChanged");
            }
        }

        /// <summary>
        /// One received string can hold several messages. If Import reports failure, the string is
        /// dropped before anything is logged.
        /// </summary>
        private static void ProcessReceivingChannelMessage()
        {
            String messagesString = Receive(receivingChannel);

            List<BaseServiceMessage> messages;
            Boolean result = BaseServiceMessage.Import(messagesString, out messages);
            if (result == false)
            {
                return;
            }

            Utilities.Logger.Log(TraceLevel.Info, String.Format("IMP: msg={0}", messagesString));

            // These flags and lists gather data across the whole batch, so that each event below
            // is raised at most once, however many matching messages arrived.
            Boolean isDeviceChange = false;
            List<String> insertedPorts = new List<String>();
            List<String> removedPorts = new List<String>();
            List<String> insertedDisks = new List<String>();
            List<String> removedDisks = new List<String>();
            Boolean isUnblockingPinFinished = false;
            // When several unblocking results arrive in one batch, the last one that parses wins:
            // "3" then "9" gives 9.
            Int64 result2 = 0;
            Boolean isConflictManagerState = false;
            Boolean isConflictChange = false;
            List<UInt16> deactivatedIds = new List<UInt16>();
            List<UInt16> ignoredIds = new List<UInt16>();
            List<UInt16> foundIds = new List<UInt16>();
            Boolean isConflictManagerStop = false;
            Boolean isChangingRoutingTableFinished = false;
            Boolean isSuccessful = false;
            String failureInformation = null;
            Boolean isDeviceInformationChanged = false;

            foreach (var message in messages)
            {
                // Device notifications end with continue and skip the later type checks; the
                // conflict and routing blocks instead fall through to the next check.
                if (message is DeviceManagerServiceNotification)
                {
                    var message2 = message as DeviceManagerServiceNotification;
                    switch (message2.Type)
                    {
                        case DeviceManagerServiceNotification.NotificationType.InsertedPort:
                        isDeviceChange = true;
                        insertedPorts.Add(message2.Parameter);
                            break;

                        case DeviceManagerServiceNotification.NotificationType.RemovedPort:
                        isDeviceChange = true;
                        removedPorts.Add(message2.Parameter);
                            break;

                        case DeviceManagerServiceNotification.NotificationType.InsertedKey:
                        isDeviceChange = true;
                        insertedDisks.Add(message2.Parameter);
                            break;

                        case DeviceManagerServiceNotification.NotificationType.RemovedKey:
                        isDeviceChange = true;
                        removedDisks.Add(message2.Parameter);
                            break;

                        case DeviceManagerServiceNotification.NotificationType.UnblockingPinFinished:
                        // The result variable from Import is reused here. A parameter that does
                        // not parse as Int64 skips only this message: "-5" becomes -5, while "abc"
                        // is ignored.
                        result = Int64.TryParse(message2.Parameter, out result2);
                        if (result == false)
                        {
                            continue;
                        }
                        isUnblockingPinFinished = true;
                            break;

                        case DeviceManagerServiceNotification.NotificationType.ChangedDeviceInformation:
                        isDeviceInformationChanged = true;
                            break;
                    }

                    continue;
                }

                if (message is ConflictManagerServiceNotification)
                {
                    var message2 = message as ConflictManagerServiceNotification;
                    switch (message2.Type)
                    {
                        case ConflictManagerServiceNotification.NotificationType.Started:
                        isConflictManagerState = true;
                            break;

                        case ConflictManagerServiceNotification.NotificationType.Stopped:
                        isConflictManagerStop = true;
                            break;

                        // AddRange keeps every id, including duplicates: Found [1,2] followed by
                        // Found [2] gives foundIds [1,2,2].
                        case ConflictManagerServiceNotification.NotificationType.Deactivated:
                        isConflictChange = true;
                        deactivatedIds.AddRange(message2.Ids);
                            break;

                        case ConflictManagerServiceNotification.NotificationType.Ignored:
                        isConflictChange = true;
                        ignoredIds.AddRange(message2.Ids);
                            break;

                        case ConflictManagerServiceNotification.NotificationType.Found:
                        isConflictChange = true;
                        foundIds.AddRange(message2.Ids);
                            break;
                    }
                }

                if (message is RoutingManagerServiceNotification)
                {
                    var message2 = message as RoutingManagerServiceNotification;
                    switch (message2.Type)
                    {
                        case RoutingManagerServiceNotification.NotificationType.ChangingRoutingTableFinishedSuccessfully:
                        isChangingRoutingTableFinished = true;
                        isSuccessful = true;
                            break;

                        // Only the failure text is kept. If a successful notification also arrives
                        // in the same batch, in either order, isSuccessful ends up true and
                        // failureInformation still holds that text.
                        case RoutingManagerServiceNotification.NotificationType.ChangingRoutingTableFinishedUnsuccessfully:
                        isChangingRoutingTableFinished = true;
                        failureInformation = message2.Information;
                            break;
                    }
                }
            }

            // Events are raised in this fixed order whatever order the messages arrived in; for
            // example, a batch holding Stopped before Started still raises Started first.
            if (isDeviceChange == true)
            {
                OnDeviceChange(insertedPorts, removedPorts, insertedDisks, removedDisks);
            }

            if (isUnblockingPinFinished == true)
            {
                NotifyAboutUnblockingPinFinished(result2);
            }

            if (isConflictManagerState == true)
            {
                NotifyAboutConflictManagerStarted();
            }

            if (isConflictChange == true)
            {
                OnConflictChange(deactivatedIds, ignoredIds, foundIds);
            }

            if (isConflictManagerStop == true)
            {
                NotifyAboutConflictManagerStopped();
            }

            if (isChangingRoutingTableFinished == true)
            {
                NotifyAboutChangingRoutingTableFinished(isSuccessful, failureInformation);
            }

            if (isDeviceInformationChanged == true)
            {
                NotifyAboutDeviceInformationChanged();
            }
        }

        /// <summary>
        /// Ends when the flag is cleared or when an exception escapes a pass. After such a break,
        /// nothing more is received until StartReceivingThread is called again.
        /// </summary>
        private static void Receiving()
        {
            while (isReceivingThreadRunning == true)
            {
                try
                {
                    ProcessReceivingChannelMessage();
                }
                catch (Exception exception)
                {
                    Utilities.Logger.Log(TraceLevel.Error, exception, "Receiving");
                    break;
                }
            }
        }

        #endregion
    }
}
