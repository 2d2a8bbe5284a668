/*
 * Keeps one shared manager that passes AT commands to a device-access object. Every command or
 * response that object reports is copied into up to five named queues. Each reported line gets a
 * running sequence number and is appended to every open queue, and reading a queue returns its
 * lines and empties it. Device monitoring is started when the first queue opens and stopped when
 * the last one closes, with Starting and Stopping marking requests that are still pending. The
 * queue list, the status and the counter share one lock, used by the queue methods and by the
 * device event handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;


namespace Galrotro.Core.Internals.AtCommandsManager
{
    /// <summary>
    /// at command queue
    /// </summary>
    internal class AtCommandsAndAtQueue
    {
        /// <summary>
        /// Taken by CreateAtQueue, ReadAtQueue, CloseAtQueue and all three device event handlers,
        /// so queue changes, status changes and line insertion never interleave.
        /// </summary>
        private readonly Object informationLock;

        private readonly IL1AtCommands atCommandsDeviceAccess;

        /// <summary>
        /// HandleListeners only starts from Stopped and only stops from Started. The
        /// MonitoringStarted and MonitoringStopped handlers then set the settled state.
        /// </summary>
        private AtMonitoringStatus monitoringStatus;

        private readonly Logger logger;

        /// <summary>
        /// With five queues open, a sixth CreateAtQueue throws InvalidOperationException and leaves
        /// the list unchanged.
        /// </summary>
        private const Int32 MaxQueues = 5;

        private readonly List<AtResponses> atQueues;
        /// <summary>
        /// Grows by one for every reported line, even when no queue is open, and is never reset.
        /// The numbers a reader sees therefore need not start at zero or be contiguous.
        /// </summary>
        private Int64 sequenceNumber;

        #region singleton
        
        /// <summary>
        /// Built on the first GetObject call. Later calls return this instance and ignore their
        /// argument, so the first caller's device-access object is the one that stays in use.
        /// </summary>
        private static AtCommandsAndAtQueue singleton = null;
        private static readonly object singletonLock = new object();

        /// <summary>
        /// Gets the object.
        /// </summary>
        /// <param name="atCommands">The AT commands.</param>
        /// <returns></returns>
        internal static AtCommandsAndAtQueue GetObject(IL1AtCommands atCommands)
        {
            lock (singletonLock)
            {
                if (null == singleton)
                {
                    singleton = new AtCommandsAndAtQueue(atCommands);
                }
                return singleton;
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="AtCommandsAndAtQueue"/> class.
        /// </summary>
        /// <param name="atCommands">The AT commands.</param>
        private AtCommandsAndAtQueue(IL1AtCommands atCommands)
        {
            this.informationLock = new object();
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Master, "ATCM");
            this.atQueues = new List<AtResponses>();

            this.atCommandsDeviceAccess = atCommands;
            // With a null device-access object no events are subscribed. The send and queue
            // methods then return early, and ReadAtQueue returns null.
            if (null != this.atCommandsDeviceAccess)
            {
                this.atCommandsDeviceAccess.ReceivedOrSentCommand += this.OnReceivedOrSentCommand;
                this.atCommandsDeviceAccess.MonitoringStarted += this.OnMonitoringStarted;
                this.atCommandsDeviceAccess.MonitoringStopped += this.OnMonitoringStopped;
            }
            this.monitoringStatus = AtMonitoringStatus.Stopped;
            this.sequenceNumber = 0;

            this.logger.Log(TraceLevel.Info, "created");
        }

        #region internal methods

        /// <summary>
        /// Sends an AT command to the AT command pipe
        /// </summary>
        /// <param name="atCommand">atCommand to send</param>
        internal void SendATCommand(String atCommand)
        {
            if (null == this.atCommandsDeviceAccess) return;

            this.logger.Log(TraceLevel.Info, "SendATCommand: {0}", atCommand);

            this.atCommandsDeviceAccess.SendAtCommand(atCommand);
        }

        /// <summary>
        /// Creates a new AT queue with the given ID.
        /// </summary>
        /// <param name="id"></param>
        internal void CreateAtQueue(String id)
        {
            if (null == this.atCommandsDeviceAccess) return;

            lock (this.informationLock)
            {
                // Ids are not checked for duplicates, so two queues can share an id.
                if (this.atQueues.Count >= MaxQueues)
                {
                    throw new InvalidOperationException("Too many AT queues");
                }

                var queue = new AtResponses(id);
                this.atQueues.Add(queue);

                // Opening the first queue while monitoring is Stopped sends StartMonitoring.
                this.HandleListeners();
            }
        }

        /// <summary>
        /// Reads an AT queue into an array
        /// </summary>
        /// <param name="id"></param>
        internal String[] ReadAtQueue(String id)
        {
            if (null == this.atCommandsDeviceAccess) return null;

            lock (this.informationLock)
            {
                foreach (var queue in this.atQueues)
                {
                    // Only the first queue with a matching id is read. An unknown id returns null.
                    if (queue.Id == id)
                    {
                        // Content copies and then clears the queue, so each line is handed out
                        // once.
                        return queue.Content;
                    }
                }

                // No match -> null
                return null;
            }
        }

        /// <summary>
        /// Closes the AT queue and removes it from memory
        /// </summary>
        /// <param name="id">The id of the queue that should be removed</param>
        internal void CloseAtQueue(String id)
        {
            if (null == this.atCommandsDeviceAccess) return;

            lock (this.informationLock)
            {
                Boolean found = false;

                for (Int32 i = 0; i < this.atQueues.Count; i++)
                {
                    var queue = this.atQueues[i];

                    if (queue.Id == id)
                    {
                        found = true;
                        // Removes only the first match. The break stops the loop right after the
                        // list shrinks.
                        this.atQueues.RemoveAt(i);
                        break;
                    }
                }

                if (!found)
                {
                    // An unknown id throws here, before the monitoring state is re-evaluated.
                    throw new ArgumentException("Wrong queue ID");
                }

                // If a start is still pending when the last queue closes, nothing is stopped now.
                // The stop follows when OnMonitoringStarted re-runs HandleListeners and sees no
                // queues.
                this.HandleListeners();
            }
        }

        #endregion

        #region subscribed events

        private void OnReceivedOrSentCommand(String data)
        {
            // Errors are logged and not rethrown, so nothing propagates back to the code raising
            // the device event.
            try
            {
                this.logger.Log(TraceLevel.Info, "OnReceivedOrSentCommand: {0}", data);

                lock (this.informationLock)
                {
                    this.InsertDataInAtQueues(data);
                }
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// called after at monitoring started
        /// </summary>
        private void OnMonitoringStarted()
        {
            try
            {
                this.logger.Log(TraceLevel.Info, "OnMonitoringStarted");

                lock (this.informationLock)
                {
                    this.monitoringStatus = AtMonitoringStatus.Started;
                    // Re-checking after confirmation stops monitoring at once if every queue
                    // closed while it was starting.
                    this.HandleListeners();
                }
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// called after at monitoring stopped
        /// </summary>
        private void OnMonitoringStopped()
        {
            try
            {
                this.logger.Log(TraceLevel.Info, "OnMonitoringStopped");

                lock (this.informationLock)
                {
                    this.monitoringStatus = AtMonitoringStatus.Stopped;
                    // Likewise, a queue opened while monitoring was stopping causes a restart once
                    // the stop is confirmed.
                    this.HandleListeners();
                }
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// puts the data in the queues
        /// </summary>
        /// <param name="data">data to put into the queues</param>
        private void InsertDataInAtQueues(String data)
        {
            // Runs with informationLock already held by OnReceivedOrSentCommand.
            try
            {
                // Post-increment: with the counter at 7 and data "OK", every queue receives "7:
                // OK" and the counter becomes 8.
                data = this.sequenceNumber++ + ": " + data;

                foreach (var queue in this.atQueues)
                {
                    queue.Add(data);
                }
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Callers hold informationLock. The device-access object is assumed non-null, which the
        /// public methods check and which the event subscriptions imply.
        /// </summary>
        private void HandleListeners()
        {
            var areThereAnyListeners = this.atQueues.Count > 0;

            if (areThereAnyListeners)
            {
                if (AtMonitoringStatus.Stopped == this.monitoringStatus)
                {
                    this.atCommandsDeviceAccess.StartMonitoring();
                    this.monitoringStatus = AtMonitoringStatus.Starting;
                }
            }
            else
            {
                if (AtMonitoringStatus.Started == this.monitoringStatus)
                {
                    this.atCommandsDeviceAccess.StopMonitoring();
                    this.monitoringStatus = AtMonitoringStatus.Stopping;
                }
            }
        }
        #endregion

    }

}
