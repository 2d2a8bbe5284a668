/*
 * Links one client process to a background service over two shared-memory-style channels: a writer
 * channel opened under a fixed service channel name and a reader channel whose name is built from
 * this process's id. ActivateCommunication must run first: it opens the writer, announces the
 * process with a Started notification that carries the domain and user, and then opens the reader
 * with retries. StartListeningIncomingMessagesFromService then starts a background thread that
 * waits on the reader's handle, imports each batch of service notifications, folds the batch into
 * flags and id lists, and raises each affected event once through the delegate handler. Commands
 * are serialized with the process id and written to the writer channel, and device or conflict
 * details are read back synchronously through that same writer channel. DeactivateCommunication
 * sends Stopped and then stops the thread and disposes both channels.
 */
namespace Galrotro.Base.Internals.ServiceProcessCommunication
{
    using Galrotro.Base.Contracts;
    using Galrotro.Base.Interfaces;
    using IConflictingApplicationHandler = Galrotro.Base.Interfaces.IConflictingApplicationHandler;
    using IRoutingTableCommandHandler = Galrotro.Base.Interfaces.IRoutingTableCommandHandler;
    using Galrotro.LogEngine;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;

    /// <summary>
    /// Holds its state in nullable fields: a null channel means not opened or already disposed, and
    /// a null thread means not listening. The expected call order is ActivateCommunication, then
    /// StartListeningIncomingMessagesFromService, then DeactivateCommunication. Every command
    /// method quietly does nothing while the sending channel is null.
    /// </summary>
    internal class ProcessToServiceCommunicator : IL0ProcessToServiceCommunicator
    {
        // initialization
        internal ProcessToServiceCommunicator(
            IL0DelegateHandler delegateHandler,
            IWin32Kernel32Dll kernel32Api,
            ICurrentDeviceInformationHandler deviceInformationHandler,
            INetworkAdapterConfigHandler adapterConfigHandler,
            IRoutingTableCommandHandler routingHandler,
            IConflictingApplicationHandler conflictHandler)
        {
            // Each of the six dependencies is required. The checks throw before any field is
            // assigned, so an object with a missing collaborator is never built.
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

            this.delegateHandler = delegateHandler;
            this.kernel32Api = kernel32Api;
            this.deviceInformationHandler = deviceInformationHandler;
            this.adapterConfigHandler = adapterConfigHandler;
            this.routingHandler = routingHandler;
            this.conflictHandler = conflictHandler;

            // The process id is read once and kept. It goes into every exported message and also
            // names the receiving channel, so both directions rely on the same value. The Process
            // object is disposed straight away because only its id is needed.
            using (Process process = Process.GetCurrentProcess())
            {
                this.processId = process.Id;
            }

            // Domain and user are upper-cased once here and sent only in the Started notification.
            this.domainName = Environment.UserDomainName.ToUpper();
            this.userName = Environment.UserName.ToUpper();

            // Starts with no channels and no thread, so sends and reads are no-ops until
            // ActivateCommunication succeeds.
            this.receivingChannel = null;
            this.sendingChannel = null;
            this.isReceivingThreadRunning = false;
            this.receivingThread = null;
        }

        // control
        internal bool ActivateCommunication()
        {
            // Returns true only when both the sending and the receiving channel end up open. If
            // only the receiving channel fails, the sending channel stays open and Started has
            // already been sent.
            return this.SendStartedMessage();
        }

        internal void StartListeningIncomingMessagesFromService()
        {
            // Must follow a successful ActivateCommunication. If the receiving channel is null,
            // the first wait in the thread throws, the exception is logged, and the loop ends
            // without ever listening.
            this.StartReceivingThread();
        }

        internal void ConfigureWlanApiSecurity()
        {
            // A fire-and-forget command with no parameter. No event reports that it finished.
            var message = new DeviceManagerProcessCommand(DeviceManagerProcessCommand.CommandType.ConfigureWlanApiSecurity);
            this.SendMessage(message);
        }

        internal void DeactivateCommunication()
        {
            // Stopped has to go out before ExitingMisalia disposes the sending channel, because
            // SendMessage does nothing once the channel is null.
            this.SendMessage(new GeneralProcessNotification(GeneralProcessNotification.NotificationType.Stopped));

            // it is match unsafe, it can happen that the last message hasn't passed through the channel yet
            Thread.Sleep(10);

            // Tears down in this order: stop the receiving thread, free the sending channel, free
            // the receiving channel.
            this.ExitingMisalia();
        }

        // events
        public event Action ConflictManagerStarted
        {
            // Adds a handler without a lock. The loop takes a snapshot of the delegate, builds a
            // combined delegate from it, and lets CompareExchange install it only if the field
            // still holds that snapshot. If another thread changed the field in between,
            // CompareExchange returns the newer value, the loop retries from it, and neither
            // subscriber is lost. Raised once per received batch that contains a conflict-manager
            // Started notification.
            add
            {
                Action oldHandler;
                Action wantedHandler = this.conflictManagerStartedHandler;
                do
                {
                    oldHandler = wantedHandler;
                    Action newHandler = (Action)Delegate.Combine(oldHandler, value);
                    wantedHandler = System.Threading.Interlocked.CompareExchange(ref this.conflictManagerStartedHandler, newHandler, oldHandler);
                } while (wantedHandler != oldHandler);
            }

            // Delegate.Remove takes out the last occurrence of the handler, and removing one that
            // is not subscribed leaves the list unchanged. When the last handler is removed the
            // field becomes null. The retry loop works the same way as in add.
            remove
            {
                Action oldHandler;
                Action wantedHandler = this.conflictManagerStartedHandler;
                do
                {
                    oldHandler = wantedHandler;
                    Action newHandler = (Action)Delegate.Remove(oldHandler, value);
                    wantedHandler = System.Threading.Interlocked.CompareExchange(ref this.conflictManagerStartedHandler, newHandler, oldHandler);
                } while (wantedHandler != oldHandler);
            }
        }

        /// <summary>
        /// The payload is the list of log file names from every Stopped notification in the batch.
        /// Each FileNames text is split on Environment.NewLine and empty rows are dropped, so
        /// "a.log\r\n\r\nb.log" yields two entries. The add and remove accessors use the same
        /// compare-and-swap loop as the other events.
        /// </summary>
        public event Action<IEnumerable<string>> ConflictManagerStopped
        {
            add
            {
                Action<IEnumerable<string>> oldHandler;
                Action<IEnumerable<string>> wantedHandler = this.conflictManagerStoppedHandler;
                do
                {
                    oldHandler = wantedHandler;
                    Action<IEnumerable<string>> newHandler = (Action<IEnumerable<string>>)Delegate.Combine(oldHandler, value);
                    wantedHandler = System.Threading.Interlocked.CompareExchange(ref this.conflictManagerStoppedHandler, newHandler, oldHandler);
                } while (wantedHandler != oldHandler);
            }

            remove
            {
                Action<IEnumerable<string>> oldHandler;
                Action<IEnumerable<string>> wantedHandler = this.conflictManagerStoppedHandler;
                do
                {
                    oldHandler = wantedHandler;
                    Action<IEnumerable<string>> newHandler = (Action<IEnumerable<string>>)Delegate.Remove(oldHandler, value);
                    wantedHandler = System.Threading.Interlocked.CompareExchange(ref this.conflictManagerStoppedHandler, newHandler, oldHandler);
                } while (wantedHandler != oldHandler);
            }
        }

        /// <summary>
        /// Carries the parsed boolean from a PinUnblocked notification. If the parameter is not a
        /// valid boolean, that notification alone does not raise the event.
        /// </summary>
        public event Action<bool> UnblockingPinFinished
        {
            add
            {
                Action<bool> oldHandler;
                Action<bool> wantedHandler = this.unblockingPinFinishedHandler;
                do
                {
                    oldHandler = wantedHandler;
                    Action<bool> newHandler = (Action<bool>)Delegate.Combine(oldHandler, value);
                    wantedHandler = System.Threading.Interlocked.CompareExchange(ref this.unblockingPinFinishedHandler, newHandler, oldHandler);
                } while (wantedHandler != oldHandler);
            }

            remove
            {
                Action<bool> oldHandler;
                Action<bool> wantedHandler = this.unblockingPinFinishedHandler;
                do
                {
                    oldHandler = wantedHandler;
                    Action<bool> newHandler = (Action<bool>)Delegate.Remove(oldHandler, value);
                    wantedHandler = System.Threading.Interlocked.CompareExchange(ref this.unblockingPinFinishedHandler, newHandler, oldHandler);
                } while (wantedHandler != oldHandler);
            }
        }

        /// <summary>
        /// Carries true if any Performed notification was in the batch, otherwise false. A batch of
        /// NotPerformed followed by Performed therefore reports true, because the success flag is
        /// set and never cleared within a batch.
        /// </summary>
        public event Action<bool> ChangingRoutingTableFinished
        {
            add
            {
                Action<bool> oldHandler;
                Action<bool> wantedHandler = this.changingRoutingTableFinishedHandler;
                do
                {
                    oldHandler = wantedHandler;
                    Action<bool> newHandler = (Action<bool>)Delegate.Combine(oldHandler, value);
                    wantedHandler = System.Threading.Interlocked.CompareExchange(ref this.changingRoutingTableFinishedHandler, newHandler, oldHandler);
                } while (wantedHandler != oldHandler);
            }

            remove
            {
                Action<bool> oldHandler;
                Action<bool> wantedHandler = this.changingRoutingTableFinishedHandler;
                do
                {
                    oldHandler = wantedHandler;
                    Action<bool> newHandler = (Action<bool>)Delegate.Remove(oldHandler, value);
                    wantedHandler = System.Threading.Interlocked.CompareExchange(ref this.changingRoutingTableFinishedHandler, newHandler, oldHandler);
                } while (wantedHandler != oldHandler);
            }
        }

        /// <summary>
        /// Carries no data. The details are read separately through LoadCurrentDeviceInformation,
        /// which queries the sending channel.
        /// </summary>
        public event Action DeviceInformationChanged
        {
            add
            {
                Action oldHandler;
                Action wantedHandler = this.deviceInformationChangedHandler;
                do
                {
                    oldHandler = wantedHandler;
                    Action newHandler = (Action)Delegate.Combine(oldHandler, value);
                    wantedHandler = System.Threading.Interlocked.CompareExchange(ref this.deviceInformationChangedHandler, newHandler, oldHandler);
                } while (wantedHandler != oldHandler);
            }

            remove
            {
                Action oldHandler;
                Action wantedHandler = this.deviceInformationChangedHandler;
                do
                {
                    oldHandler = wantedHandler;
                    Action newHandler = (Action)Delegate.Remove(oldHandler, value);
                    wantedHandler = System.Threading.Interlocked.CompareExchange(ref this.deviceInformationChangedHandler, newHandler, oldHandler);
                } while (wantedHandler != oldHandler);
            }
        }

        /// <summary>
        /// Carries three id lists in this order: deactivated, ignored and found. Each list gathers
        /// ids from every matching notification in one batch, keeping arrival order and any
        /// duplicates.
        /// </summary>
        public event Action<IEnumerable<short>, IEnumerable<short>, IEnumerable<short>> ActiveConflictsChanged
        {
            add
            {
                Action<IEnumerable<short>, IEnumerable<short>, IEnumerable<short>> oldHandler;
                Action<IEnumerable<short>, IEnumerable<short>, IEnumerable<short>> wantedHandler = this.activeConflictsChangedHandler;
                do
                {
                    oldHandler = wantedHandler;
                    Action<IEnumerable<short>, IEnumerable<short>, IEnumerable<short>> newHandler = (Action<IEnumerable<short>, IEnumerable<short>, IEnumerable<short>>)Delegate.Combine(oldHandler, value);
                    wantedHandler = System.Threading.Interlocked.CompareExchange(ref this.activeConflictsChangedHandler, newHandler, oldHandler);
                } while (wantedHandler != oldHandler);
            }

            remove
            {
                Action<IEnumerable<short>, IEnumerable<short>, IEnumerable<short>> oldHandler;
                Action<IEnumerable<short>, IEnumerable<short>, IEnumerable<short>> wantedHandler = this.activeConflictsChangedHandler;
                do
                {
                    oldHandler = wantedHandler;
                    Action<IEnumerable<short>, IEnumerable<short>, IEnumerable<short>> newHandler = (Action<IEnumerable<short>, IEnumerable<short>, IEnumerable<short>>)Delegate.Remove(oldHandler, value);
                    wantedHandler = System.Threading.Interlocked.CompareExchange(ref this.activeConflictsChangedHandler, newHandler, oldHandler);
                } while (wantedHandler != oldHandler);
            }
        }

        /// <summary>
        /// Raised when an IpSixSet notification arrives. It carries neither the adapter id nor a
        /// success value.
        /// </summary>
        public event Action SettingIpSixSettingFinished
        {
            add
            {
                Action oldHandler;
                Action wantedHandler = this.settingIpSixSettingFinishedHandler;
                do
                {
                    oldHandler = wantedHandler;
                    Action newHandler = (Action)Delegate.Combine(oldHandler, value);
                    wantedHandler = System.Threading.Interlocked.CompareExchange(ref this.settingIpSixSettingFinishedHandler, newHandler, oldHandler);
                } while (wantedHandler != oldHandler);
            }

            remove
            {
                Action oldHandler;
                Action wantedHandler = this.settingIpSixSettingFinishedHandler;
                do
                {
                    oldHandler = wantedHandler;
                    Action newHandler = (Action)Delegate.Remove(oldHandler, value);
                    wantedHandler = System.Threading.Interlocked.CompareExchange(ref this.settingIpSixSettingFinishedHandler, newHandler, oldHandler);
                } while (wantedHandler != oldHandler);
            }
        }

        // conflict manager methods
        public void DeactivateAllConflicts()
        {
            // Sends the deactivate command with no id list attached, unlike ManageConflicts, which
            // attaches the ids.
            var message = new ConflictManagerProcessCommand(ConflictManagerProcessCommand.CommandType.DeactivateConflicts);
            this.SendMessage(message);
        }

        public void IgnoreAllConflicts()
        {
            var message = new ConflictManagerProcessCommand(ConflictManagerProcessCommand.CommandType.IgnoreConflicts);
            this.SendMessage(message);
        }

        public void NotifyAboutAllConflicts()
        {
            var message = new ConflictManagerProcessCommand(ConflictManagerProcessCommand.CommandType.TrackConflicts);
            this.SendMessage(message);
        }

        /// <summary>
        /// Both lists are required even when empty. A null list throws before anything is sent.
        /// </summary>
        public void ManageConflicts(IEnumerable<short> deactivated, IEnumerable<short> ignored)
        {
            if (deactivated == null)
            {
                throw new ArgumentNullException("deactivated");
            }

            if (ignored == null)
            {
                throw new ArgumentNullException("ignored");
            }

            // Copying the sequences enumerates each caller sequence exactly once, so the ids sent
            // are a snapshot taken at call time.
            var destinationForDeactivation = new List<short>(deactivated);
            var destinationForIgnoring = new List<short>(ignored);

            var messages = new List<BaseProcessMessage>();

            // An empty list adds no command. For deactivated {3, 7} and ignored {}, only one
            // DeactivateConflicts command carrying [3, 7] goes into the batch.
            if (destinationForDeactivation.Count > 0)
            {
                var message = new ConflictManagerProcessCommand(ConflictManagerProcessCommand.CommandType.DeactivateConflicts, destinationForDeactivation);
                messages.Add(message);
            }

            if (destinationForIgnoring.Count > 0)
            {
                var message = new ConflictManagerProcessCommand(ConflictManagerProcessCommand.CommandType.IgnoreConflicts, destinationForIgnoring);
                messages.Add(message);
            }

            // Both commands go out in a single channel write, with deactivation ahead of ignoring.
            this.SendMessages(messages);
        }

        public void StartConflictManagerInDeactivateMode()
        {
            var messages = new List<BaseProcessMessage>();

            // sending messages in one package prevents waiting
            BaseProcessMessage message = new ConflictManagerProcessCommand(ConflictManagerProcessCommand.CommandType.DeactivateConflicts);
            messages.Add(message);

            message = new ConflictManagerProcessCommand(ConflictManagerProcessCommand.CommandType.Start);
            messages.Add(message);

            this.SendMessages(messages);
        }

        public void StartConflictManagerInIgnoreMode()
        {
            var messages = new List<BaseProcessMessage>();

            // sending messages in one package prevents waiting
            BaseProcessMessage message = new ConflictManagerProcessCommand(ConflictManagerProcessCommand.CommandType.IgnoreConflicts);
            messages.Add(message);

            message = new ConflictManagerProcessCommand(ConflictManagerProcessCommand.CommandType.Start);
            messages.Add(message);

            this.SendMessages(messages);
        }

        public void StartConflictManagerInNotifyMode()
        {
            var messages = new List<BaseProcessMessage>();

            // sending messages in one package prevents waiting
            BaseProcessMessage message = new ConflictManagerProcessCommand(ConflictManagerProcessCommand.CommandType.TrackConflicts);
            messages.Add(message);

            message = new ConflictManagerProcessCommand(ConflictManagerProcessCommand.CommandType.Start);
            messages.Add(message);

            this.SendMessages(messages);
        }

        public void StopConflictManager(bool withReactivation)
        {
            // Passing true picks StopWithReactivation; false picks StopWithoutReactivation.
            ConflictManagerProcessCommand.CommandType type = withReactivation
                ? ConflictManagerProcessCommand.CommandType.StopWithReactivation
                : ConflictManagerProcessCommand.CommandType.StopWithoutReactivation;

            // The service reports completion through a conflict-manager Stopped notification,
            // which raises ConflictManagerStopped with the log file names.
            var message = new ConflictManagerProcessCommand(type);
            this.SendMessage(message);
        }

        // device manager methods
        public void UnblockPin(string imei, string puk, string newPin)
        {
            // Joins the three values with semicolons. For example, imei "123", puk "456" and
            // newPin "0000" give "123;456;0000". Null arguments format as empty fields.
            string content = string.Format("{0};{1};{2}", imei, puk, newPin);
            var message = new DeviceManagerProcessCommand(DeviceManagerProcessCommand.CommandType.UnblockPin, content);
            // logContent is false, so the log line shows "<hidden>" in place of text that contains
            // the PUK and the new PIN. The result comes back as UnblockingPinFinished.
            this.SendMessage(message, false);
        }

        public void ChangeRoutingTable(IEnumerable<IL0RoutingTableCommand> commands)
        {
            var containerMessage = String.Empty;
            // The routing handler serializes the commands into the out string, replacing the empty
            // initial value. The outcome is reported through ChangingRoutingTableFinished.
            this.routingHandler.ConvertToString(commands, out containerMessage);
            var message = new RoutingManagerProcessCommand(RoutingManagerProcessCommand.CommandType.Perform, containerMessage);
            this.SendMessage(message);
        }

        public void SetIpSettings(IL0NetworkAdapterConfigData configData)
        {
            string configDataText;
            // The adapter configuration is serialized by the config handler and sent as a single
            // command. No event reports completion.
            this.adapterConfigHandler.ConvertToString(configData, out configDataText);
            var message = new DeviceManagerProcessCommand(DeviceManagerProcessCommand.CommandType.SetIpSettings, configDataText);
            this.SendMessage(message);
        }

        public void SetIpSixSetting(Guid instanceId, bool enable)
        {
            // Setting enable picks EnableIpSix, otherwise DisableIpSix. The service's
            // IpSixSet notification raises SettingIpSixSettingFinished.
            var commandType = enable ? DeviceManagerProcessCommand.CommandType.EnableIpSix : DeviceManagerProcessCommand.CommandType.DisableIpSix;
            // Guid.ToString() with no format argument gives the hyphenated 36-character form,
            // which is sent as the command text.
            string guidString = instanceId.ToString();
            var message = new DeviceManagerProcessCommand(commandType, guidString);
            this.SendMessage(message);
        }

        public void MoveRndisBindingPathAfter(Guid instanceId)
        {
            string guidString = instanceId.ToString();
            // Sends the adapter instance id in the same string form as SetIpSixSetting. No event
            // reports completion.
            var message = new DeviceManagerProcessCommand(DeviceManagerProcessCommand.CommandType.MoveRndisBindingPathAfter, guidString);
            this.SendMessage(message);
        }

        /// <summary>
        /// Reads synchronously through the sending channel's ReadDeviceInformation, outside the
        /// message thread. It returns false when there is no channel, when the container is empty
        /// (NoInformation), on any other non-success result, when conversion fails, or on an
        /// exception, which is logged and swallowed. On the early returns deviceInformation stays
        /// null; after a failed conversion it holds whatever the converter set.
        /// </summary>
        public bool LoadCurrentDeviceInformation(out IL0CurrentDeviceInformation deviceInformation)
        {
            // result default
            deviceInformation = null;

            // communication active
            if (!this.SendingChannelExists)
            {
                return false; // do nothing
            }

            try
            {
                string information = null;
                ChannelResult result = this.sendingChannel.ReadDeviceInformation(out information);

                if (result != ChannelResult.Success)
                {
                    if (result == ChannelResult.NoInformation)
                    {
                        ProcessToServiceCommunicator.LogMessage(TraceLevel.Info, "LoadCurrentDeviceInformation: no content in container");
                        return false; // do nothing
                    }
                    else
                    {
                        ProcessToServiceCommunicator.LogMessage(TraceLevel.Error, "LoadCurrentDeviceInformation: wrong container result ({0})", result);
                        return false; // do nothing
                    }
                }
                else
                {
                    bool convertStatus = this.deviceInformationHandler.ConvertFromString(information, out deviceInformation);

                    if (convertStatus)
                    {
                        // The raw text is logged at Verbose level only after a successful
                        // conversion.
                        ProcessToServiceCommunicator.LogMessage(TraceLevel.Verbose, information);
                    }

                    return convertStatus;
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }

            return false; // do nothing
        }

        /// <summary>
        /// The channel check comes before the argument check, so with no sending channel a null
        /// list returns false instead of throwing. On success the conflict handler fills the
        /// caller's list from the text read out of the channel.
        /// </summary>
        public bool LoadSpecificConflictInformation(IList<IL0ConflictingApplicationInfo> conflictInformation)
        {
            // communication active
            if (!this.SendingChannelExists)
            {
                return false; // do nothing
            }

            // parameters
            if (conflictInformation == null)
            {
                throw new ArgumentNullException("conflictInformation");
            }

            try
            {
                string information = null;
                ChannelResult result = this.sendingChannel.ReadConflictInformation(out information);

                if (result != ChannelResult.Success)
                {
                    if (result == ChannelResult.NoInformation)
                    {
                        ProcessToServiceCommunicator.LogMessage(TraceLevel.Info, "LoadSpecificConflictInformation: no content in container");
                        return false; // do nothing
                    }
                    else
                    {
                        ProcessToServiceCommunicator.LogMessage(TraceLevel.Error, "LoadSpecificConflictInformation: wrong container result ({0})", result);
                        return false; // do nothing
                    }
                }
                else
                {
                    // The return value depends only on the converter. Read failures and exceptions
                    // fall through to the false return at the end.
                    bool convertStatus = this.conflictHandler.ConvertFromString(information, conflictInformation);

                    if (convertStatus)
                    {
                        ProcessToServiceCommunicator.LogMessage(TraceLevel.Verbose, information);
                    }

                    return convertStatus;
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }

            return false; // do nothing
        }

        public void StartWlanService()
        {
            // A fire-and-forget command with no parameter.
            var message = new DeviceManagerProcessCommand(DeviceManagerProcessCommand.CommandType.StartWlanService);
            this.SendMessage(message);
        }

        // helpers
        private bool SendingChannelExists
        {
            // Serves as the gate for every send, every synchronous read and the sending-channel
            // dispose.
            get
            {
                if (this.sendingChannel == null)
                {
                    return false;
                }

                return true;
            }
        }

        private bool ReceivingChannelExists
        {
            // Serves as the gate for opening and disposing the receiving channel. The receive
            // thread uses the field directly without checking it.
            get
            {
                if (this.receivingChannel == null)
                {
                    return false;
                }

                return true;
            }
        }

        // communication start
        private bool SendStartedMessage()
        {
            // channel for sending
            if (!this.OpenSendingChannel())
            {
                return false;
            }

            // send information
            var message = new GeneralProcessNotification(GeneralProcessNotification.NotificationType.Started, this.domainName, this.userName);
            this.SendMessage(message);

            // it is match unsafe, it can happen that the last message hasn't passed through the channel yet
            Thread.Sleep(10);

            // channel for receiving
            if (!this.OpenReceivingChannel(100, 100))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Calling this again after success does nothing. The factory writes straight into the
        /// field through its out parameter. After an exception the field is reset to null so
        /// SendingChannelExists reports false.
        /// </summary>
        private bool OpenSendingChannel()
        {
            // existing
            if (this.SendingChannelExists)
            {
                return true;
            }

            // open
            try
            {
                bool statusResult = ChannelFactory.OpenWriterChannel(this.kernel32Api, CommonStrings.NtServiceChannelName, out this.sendingChannel);

                return statusResult;
            }
            catch (Exception ex)
            {
                LogException(ex);
                this.sendingChannel = null;
                return false;
            }
        }

        /// <summary>
        /// count is the number of attempts and timeout is the pause in milliseconds after each
        /// failed attempt. A false return and an exception are handled alike: both log the attempt
        /// index and sleep.
        /// </summary>
        private bool OpenReceivingChannel(int count, int timeout)
        {
            // existing
            if (this.ReceivingChannelExists)
            {
                return true;
            }

            // The name is derived from processId, the same id that is stamped on outgoing
            // messages.
            string channelName = InterProcessCommunication.GetProcessChannelName(this.processId);

            for (int i = 0; i < count; i++)
            {
                try
                {
                    bool opened = ChannelFactory.OpenReaderChannel(this.kernel32Api, channelName, out this.receivingChannel);

                    if (opened)
                    {
                        return true;
                    }

                    ProcessToServiceCommunicator.LogMessage(TraceLevel.Info, "Wrong receiving channel opening: {0}", i);
                    Thread.Sleep(timeout);

                    continue;
                }
                catch
                {
                    ProcessToServiceCommunicator.LogMessage(TraceLevel.Info, "Wrong receiving channel opening: {0}", i);
                    Thread.Sleep(timeout);
                }
            }

            ProcessToServiceCommunicator.LogMessage(TraceLevel.Error, "OpenReceivingChannel");

            // Resets the field after all attempts fail, so ReceivingChannelExists reports false
            // and a later call tries again.
            this.receivingChannel = null;

            return false;
        }

        private void StartReceivingThread()
        {
            // The flag is set before Start so the loop's first check already sees true.
            this.isReceivingThreadRunning = true;

            // new thread that receives message from service
            this.receivingThread = new Thread(this.Receiving)
                                   {
                                       IsBackground = true,
                                       Name = CommonStrings.ReceivingThreadName
                                   };
            this.receivingThread.Start();
        }

        /// <summary>
        /// Runs on the receiving thread. Each pass waits for at most one second and then reads and
        /// processes one channel message. The flag is checked again before every pass, so clearing
        /// it stops the loop within about a second even without an interrupt. Any exception other
        /// than an interrupt is logged and ends the loop for good; nothing restarts it.
        /// </summary>
        private void Receiving()
        {
            while (this.isReceivingThreadRunning)
            {
                try
                {
                    this.WaitForReceivingChannelMessage();
                    this.ProcessReceivingChannelMessage();
                }
                catch (ThreadInterruptedException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    LogException(ex);
                    break;
                }
            }
        }

        private void WaitForReceivingChannelMessage()
        {
            // The wait result is ignored, so a read is attempted after every wait, whether the
            // handle was signalled or the 1000 ms ran out.
            this.receivingChannel.SynchronizationHandle.WaitOne(1000, false);
        }

        /// <summary>
        /// Works in two phases. First it folds every notification in the imported batch into flags
        /// and lists; then it raises each affected event at most once through
        /// delegateHandler.AsyncInvoke, in a fixed order: PIN, conflict-manager started, conflicts
        /// changed, conflict-manager stopped, routing, device information, IPv6. For example,
        /// ConflictsFound [4], ConflictsFound [9] and ConflictsIgnored [2] in one batch raise
        /// ActiveConflictsChanged once with [], [2] and [4, 9].
        /// </summary>
        private ChannelResult ProcessReceivingChannelMessage()
        {
            string undealedMessage;
            // The channel result is passed back to the caller but never decides whether the text
            // is imported.
            ChannelResult result = Receive(this.receivingChannel, out undealedMessage);

            // deserialize message(s)
            List<BaseServiceMessage> dealedMessages;
            bool statusOfImport = BaseServiceMessage.Import(undealedMessage, out dealedMessages);

            // process messages from service only when parsing was successful
            if (!statusOfImport)
            {
                // If the import fails the whole batch is dropped and no event is raised.
                return result;
            }

            ProcessToServiceCommunicator.LogMessage(TraceLevel.Info, "IMP: msg={0}", undealedMessage);

            // parse received messages
            // device manager
            bool isPinUnblocked = false;
            bool isPinUnblockedResult = false;
            bool isDeviceInformationChanged = false;

            // conflict point IP6 setting
            bool isIpSixSet = false;

            // conflict manager
            bool isConflictManagerStarted = false;

            var deactivatedConflICatIDs = new List<short>();
            var ignoredConflICatIDs = new List<short>();
            var conflICatIDs = new List<short>();
            bool isConflictManagerStopped = false;
            var stoppedSessionLogFiles = new List<String>();
            bool isConflictInformationChanged = false;

            // routing information
            bool isRoutingTableChanged = false;
            bool isRoutingTableChangingSuccessful = false;

            // Each continue inside a switch moves on to the next message. A notification type with
            // no case falls through to the later type checks, which do not match it.
            foreach (BaseServiceMessage serviceMessage in dealedMessages)
            {
                // device manager
                if (serviceMessage is DeviceManagerServiceNotification)
                {
                    var message = serviceMessage as DeviceManagerServiceNotification;
                    switch (message.Type)
                    {
                        case DeviceManagerServiceNotification.NotificationType.PinUnblocked:
                            // bool.TryParse ignores case. A failed parse still writes false into
                            // isPinUnblockedResult, so with two PinUnblocked notifications in one
                            // batch the last one decides the value.
                            bool statusUnblocked = bool.TryParse(message.Parameter, out isPinUnblockedResult);

                            if (!statusUnblocked)
                            {
                                continue;
                            }

                            isPinUnblocked = true;
                            continue;
                        case DeviceManagerServiceNotification.NotificationType.DeviceInformationChanged:
                            isDeviceInformationChanged = true;
                            continue;

                        case DeviceManagerServiceNotification.NotificationType.IpSixSet:
                            isIpSixSet = true;
                            continue;
                    }
                }

                // conflict manager
                if (serviceMessage is ConflictManagerServiceNotification)
                {
                    var message = serviceMessage as ConflictManagerServiceNotification;
                    switch (message.Type)
                    {
                        case ConflictManagerServiceNotification.NotificationType.Started:
                            isConflictManagerStarted = true;

                            continue;

                        case ConflictManagerServiceNotification.NotificationType.Stopped:
                            isConflictManagerStopped = true;

                            // The list of log files arrives as one text with one file name per
                            // line. Blank lines are discarded.
                            string[] rows = message.FileNames.Split(new string[1] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string row in rows)
                            {
                                stoppedSessionLogFiles.Add(row);
                            }

                            continue;
                        case ConflictManagerServiceNotification.NotificationType.ConflictsDeactivated:
                            isConflictInformationChanged = true;
                            // Ids are appended, not merged, so an id repeated across notifications
                            // appears more than once in the event.
                            foreach (short id in message.Ids)
                            {
                                deactivatedConflICatIDs.Add(id);
                            }

                            continue;
                        case ConflictManagerServiceNotification.NotificationType.ConflictsIgnored:
                            isConflictInformationChanged = true;
                            foreach (short id in message.Ids)
                            {
                                ignoredConflICatIDs.Add(id);
                            }

                            continue;
                        case ConflictManagerServiceNotification.NotificationType.ConflictsFound:
                            isConflictInformationChanged = true;
                            foreach (short id in message.Ids)
                            {
                                conflICatIDs.Add(id);
                            }

                            continue;
                    }
                }

                // routing information
                if (serviceMessage is RoutingManagerServiceNotification)
                {
                    RoutingManagerServiceNotification message = serviceMessage as RoutingManagerServiceNotification;
                    switch (message.Type)
                    {
                        case RoutingManagerServiceNotification.NotificationType.Performed:
                            isRoutingTableChanged = true;
                            isRoutingTableChangingSuccessful = true;
                            continue;
                        case RoutingManagerServiceNotification.NotificationType.NotPerformed:
                            // Marks the routing change as finished without setting success, which
                            // gives false unless a Performed also arrived in this batch.
                            isRoutingTableChanged = true;
                            string reason = message.Information;
                            continue;
                    }
                }
            }

            // perform parsed information
            // device manager
            if (isPinUnblocked)
            {
                // Each event field is read here, at dispatch time, so a handler added while the
                // batch was being parsed still receives it.
                this.delegateHandler.AsyncInvoke(this.unblockingPinFinishedHandler, isPinUnblockedResult);
            }

            if (isConflictManagerStarted)
            {
                this.delegateHandler.AsyncInvoke(this.conflictManagerStartedHandler);
            }

            if (isConflictInformationChanged)
            {
                // The three lists are handed over as they are. A list is empty when no
                // notification of its kind came in the batch.
                this.delegateHandler.AsyncInvoke<IEnumerable<short>, IEnumerable<short>, IEnumerable<short>>(this.activeConflictsChangedHandler, deactivatedConflICatIDs, ignoredConflICatIDs, conflICatIDs);
            }

            if (isConflictManagerStopped)
            {
                this.delegateHandler.AsyncInvoke<IEnumerable<string>>(this.conflictManagerStoppedHandler, stoppedSessionLogFiles);
            }

            if (isRoutingTableChanged)
            {
                delegateHandler.AsyncInvoke(changingRoutingTableFinishedHandler, isRoutingTableChangingSuccessful);
            }

            if (isDeviceInformationChanged)
            {
                this.delegateHandler.AsyncInvoke(this.deviceInformationChangedHandler);
            }

            if (isIpSixSet)
            {
                this.delegateHandler.AsyncInvoke(this.settingIpSixSettingFinishedHandler);
            }

            return result;
        }

        // communication
        private static ChannelResult Receive(IReaderChannel channel, out string message)
        {
            try
            {
                // block thread and are waiting for data
                long sequence;
                int readerIndex;
                int writerIndex;
                // The sequence number and reader and writer indexes are read but not used.
                ChannelResult result = channel.ReadMessage(out sequence, out readerIndex, out writerIndex, out message);
                return result;
            }
            catch (ThreadInterruptedException)
            {
                message = null;
                return ChannelResult.Unknown;
            }
            catch (Exception ex)
            {
                LogException(ex);
                message = null;
                return ChannelResult.Unknown;
            }
        }

        // communication
        private void SendMessage(BaseProcessMessage message, bool logContent = true)
        {
            if (!this.SendingChannelExists)
            {
                return;
            }

            // serialize message
            string messageText;
            // Export stamps the text with processId.
            if (!message.Export(this.processId, out messageText))
            {
                return;
            }

            this.sendingChannel.WriteMessage(0, 0, messageText);

            ProcessToServiceCommunicator.LogMessage(TraceLevel.Info, "EXP: msg={0}", logContent ? messageText : "<hidden>");
        }

        // de-initialization
        private void ExitingMisalia()
        {
            // stop receiving thread
            this.StopReceivingThread();

            // free sending channel
            this.DisposeSendingChannel();

            // free receiving channel
            this.DisposeReceivingChannel();
        }

        private void DisposeSendingChannel()
        {
            // do nothing when Sending Channel doesn't exist
            if (!this.SendingChannelExists)
            {
                return;
            }

            // The field is cleared after disposal, so a second call returns early and sends become
            // no-ops.
            this.sendingChannel.Dispose();
            this.sendingChannel = null;
        }

        private void DisposeReceivingChannel()
        {
            // do nothing when Receiving Channel doesn't exist
            if (!this.ReceivingChannelExists)
            {
                return;
            }

            // The field is cleared after disposal, so a later ActivateCommunication can open the
            // reader again.
            this.receivingChannel.Dispose();
            this.receivingChannel = null;
        }

        /// <summary>
        /// Clears the flag, interrupts any blocking wait, and joins for at most one second. The
        /// reference is dropped even if the thread has not finished by then.
        /// </summary>
        private void StopReceivingThread()
        {
            // existing
            if (this.receivingThread == null)
            {
                return; // not running
            }

            this.isReceivingThreadRunning = false;

            // wake up for immediately stopping
            this.receivingThread.Interrupt();

            // wait till the thread has finished
            this.receivingThread.Join(1000);
            this.receivingThread = null;
        }

        // communication
        private void SendMessages(List<BaseProcessMessage> messages)
        {
            if (!this.SendingChannelExists)
            {
                return;
            }

            // serialize message
            string content;
            if (!BaseProcessMessage.Export(this.processId, messages, out content))
            {
                return;
            }

            this.sendingChannel.WriteMessage(0, 0, content);

            ProcessToServiceCommunicator.LogMessage(TraceLevel.Info, "EXP: msg={0}", content);
        }

        /// <summary>
        /// All instances share one static logger, so entries from every communicator land in the
        /// same log.
        /// </summary>
        private static void LogMessage(System.Diagnostics.TraceLevel level, string lyric)
        {
            logger.Log(level, lyric);
        }

        private static void LogMessage(System.Diagnostics.TraceLevel level, string lyric, params object[] args)
        {
            logger.Log(level, lyric, args);
        }

        private static void LogException(System.Exception ex)
        {
            logger.Log(TraceLevel.Error, ex);
        }

        // fields
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Communication, "COMMUNICATION");

        /// <summary>
        /// Injected collaborators, fixed for the lifetime of the object and never null.
        /// </summary>
        private readonly IL0DelegateHandler delegateHandler;
        private readonly IWin32Kernel32Dll kernel32Api;
        private readonly ICurrentDeviceInformationHandler deviceInformationHandler;
        private readonly INetworkAdapterConfigHandler adapterConfigHandler;
        private readonly IRoutingTableCommandHandler routingHandler;
        private readonly IConflictingApplicationHandler conflictHandler;

        /// <summary>
        /// Captured in the constructor and unchanged afterwards. It names the receiving channel and
        /// stamps every outgoing message.
        /// </summary>
        private readonly int processId;
        private readonly string domainName;
        private readonly string userName;

        /// <summary>
        /// Also used for the synchronous device and conflict reads, not only for writing commands.
        /// </summary>
        private IWriterChannel sendingChannel;
        private IReaderChannel receivingChannel;

        /// <summary>
        /// Set to true before the thread starts and to false in StopReceivingThread. The loop reads
        /// it once per pass.
        /// </summary>
        private bool isReceivingThreadRunning;
        private Thread receivingThread;

        // events' fields
        private Action conflictManagerStartedHandler;

        /// <summary>
        /// Each event's backing delegate is replaced as a whole by the compare-and-swap loops in
        /// its accessors and is read once at dispatch. A null value means no subscribers.
        /// </summary>
        private Action<IEnumerable<string>> conflictManagerStoppedHandler;

        private Action<bool> unblockingPinFinishedHandler;

        private Action<bool> changingRoutingTableFinishedHandler;

        private Action deviceInformationChangedHandler;

        private Action<IEnumerable<short>, IEnumerable<short>, IEnumerable<short>> activeConflictsChangedHandler;

        private Action settingIpSixSettingFinishedHandler;
    }
}
