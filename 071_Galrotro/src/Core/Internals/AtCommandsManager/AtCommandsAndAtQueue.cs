/*
 * Keeps one shared manager that sends AT commands through a device-access object and copies every
 * sent or received command line into up to five named queues. Each line is tagged with a running
 * sequence number. Creating or closing a queue re-evaluates monitoring: the device is asked to
 * start when the first queue appears and to stop when the last one closes. The Starting and
 * Stopping states cover the gap until the device's MonitoringStarted or MonitoringStopped event
 * confirms the change. The queue list, status and counter change only under informationLock, which
 * the public calls and the device event handlers share.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.AtCommandsManager
{
    internal class AtCommandsAndAtQueue
    {
        #region Singleton Implementation

        private static AtCommandsAndAtQueue singleton = null;
        private static readonly object singletonLock = new object();

        /// <summary>
        /// The argument is used only by the first call, which builds the instance; later calls
        /// return that instance and ignore what they pass.
        /// </summary>
        internal static AtCommandsAndAtQueue GetObject(IL1AtCommands atCommands)
        {
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new AtCommandsAndAtQueue(atCommands);
                }
                return singleton;
            }
        }

        #endregion

        /// <summary>
        /// CreateAtQueue throws once five queues exist; closing one frees a slot.
        /// </summary>
        private const int MaxQueues = 5;

        private readonly object informationLock;
        private readonly Logger logger;
        private readonly List<AtResponses> atQueues;
        private readonly IL1AtCommands atCommandsDeviceAccess;

        private AtMonitoringStatus monitoringStatus;
        private long sequenceNumber;

        #region C# constructor functions

        private AtCommandsAndAtQueue(IL1AtCommands atCommands)
        {
            informationLock = new object();
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.BusinessLogic, "ATCM");
            atQueues = new List<AtResponses>();

            atCommandsDeviceAccess = atCommands;
            // With a null device access no events are wired, and every public call below returns
            // at once; ReadAtQueue then returns null.
            if (atCommandsDeviceAccess != null)
            {
                atCommandsDeviceAccess.ReceivedOrSentCommand += OnReceivedOrSentCommand;
                atCommandsDeviceAccess.MonitoringStarted += OnMonitoringStarted;
                atCommandsDeviceAccess.MonitoringStopped += OnMonitoringStopped;
            }

            monitoringStatus = AtMonitoringStatus.Stopped;
            sequenceNumber = 0;

            logger.Log(TraceLevel.Info, "created");
        }

        #endregion C# constructor functions

        #region Public functions

        internal void SendATCommand(string atCommand)
        {
            if (atCommandsDeviceAccess == null)
            {
                return;
            }

            logger.Log(TraceLevel.Info, "SendATCommand: {0}", atCommand);
            atCommandsDeviceAccess.SendAtCommand(atCommand);
        }

        internal void CreateAtQueue(string id)
        {
            if (atCommandsDeviceAccess == null)
            {
                return;
            }

            lock (informationLock)
            {
                if (atQueues.Count >= MaxQueues)
                {
                    throw new InvalidOperationException("Too many AT queues");
                }

                // Ids are not checked for duplicates; with two equal ids, ReadAtQueue and
                // CloseAtQueue act on the one added first.
                var atQueue = new AtResponses(id);
                atQueues.Add(atQueue);
                // A queue added while monitoring is Stopped makes HandleListeners call
                // StartMonitoring.
                HandleListeners();
            }
        }

        internal string[] ReadAtQueue(string id)
        {
            if (atCommandsDeviceAccess == null)
            {
                return null;
            }

            lock (informationLock)
            {
                foreach (AtResponses atQueue in atQueues)
                {
                    if (atQueue.Id == id)
                    {
                        return atQueue.Content;
                    }
                }
            }
            return null;
        }

        internal void CloseAtQueue(string id)
        {
            if (atCommandsDeviceAccess == null)
            {
                return;
            }

            lock (informationLock)
            {
                bool found = false;

                for (var i = 0; i < atQueues.Count; i++)
                {
                    AtResponses atQueue = atQueues[i];
                    if (atQueue.Id == id)
                    {
                        found = true;
                        atQueues.RemoveAt(i);
                        break;
                    }
                }

                // An unknown id throws before HandleListeners runs, so the monitoring state is
                // left as it was.
                if (!found)
                {
                    throw new ArgumentException("Wrong queue ID");
                }

                // Closing the last queue asks the device to stop monitoring, but only if the
                // status is already Started.
                HandleListeners();
            }
        }

        #endregion Public functions

        # region Data storing functions

        /// <summary>
        /// Runs on the device-access event; exceptions are logged here, so none escapes back to the
        /// code that raised the event.
        /// </summary>
        private void OnReceivedOrSentCommand(string data)
        {
            try
            {
                logger.Log(TraceLevel.Info, "OnReceivedOrSentCommand: {0}", data);
                lock (informationLock)
                {
                    InsertDataInAtQueues(data);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void OnMonitoringStarted()
        {
            try
            {
                logger.Log(TraceLevel.Info, "OnMonitoringStarted");
                lock (informationLock)
                {
                    monitoringStatus = AtMonitoringStatus.Started;
                    // Re-checking here covers queues closed while the start was pending: if none
                    // remain when Started arrives, the stop request goes out now.
                    HandleListeners();
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void OnMonitoringStopped()
        {
            try
            {
                logger.Log(TraceLevel.Info, "OnMonitoringStopped");
                lock (informationLock)
                {
                    monitoringStatus = AtMonitoringStatus.Stopped;
                    // In the same way, a queue created while a stop was pending triggers a new
                    // StartMonitoring once Stopped arrives.
                    HandleListeners();
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void InsertDataInAtQueues(string data)
        {
            try
            {
                // The counter advances on every line, even when no queue exists. The first line
                // ever gets the prefix "0: ", the next "1: ", and so on, and every queue receives
                // the same tagged string.
                long dataId = sequenceNumber++;
                data = dataId + ": " + data;

                foreach (AtResponses atQueue in atQueues)
                {
                    atQueue.Add(data);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void HandleListeners()
        {
            // Starting and Stopping are left alone here, so at most one start or stop request is
            // pending at a time; the matching event handler calls back in to settle any change
            // still needed.
            bool monitoringNecessary = (atQueues.Count > 0);

            if (monitoringNecessary)
            {
                if (monitoringStatus == AtMonitoringStatus.Stopped)
                {
                    atCommandsDeviceAccess.StartMonitoring();
                    monitoringStatus = AtMonitoringStatus.Starting;
                }
            }
            else // monitoring is NOT necessary
            {
                if (monitoringStatus == AtMonitoringStatus.Started)
                {
                    atCommandsDeviceAccess.StopMonitoring();
                    monitoringStatus = AtMonitoringStatus.Stopping;
                }
            }
        }

        #endregion Data storing functions
    }
}
