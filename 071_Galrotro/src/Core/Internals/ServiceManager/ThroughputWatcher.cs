using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Galrotro.Core.Contracts;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Base.Contracts;


namespace Galrotro.Core.Internals.ServiceManager
{
    // logic for checking if connection is idle
    internal class ThroughputWatcher
    {
        private IConnection connection;
        private readonly long idleTime;
        private readonly long idleThreshold;
        private List<ThroughputSample> sampleList;
        private Timer checkTimer;
        private bool wasIdle = false;
        private MisaliaAction idleNotification = null;
        private readonly object syncRoot = new object();
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Windows, "*TPW*");

        public ThroughputWatcher(IConnection connection, MisaliaAction idleNotification, long idleTime, long idleThreshold)
        {
            this.connection = connection;
            this.idleNotification = idleNotification;
            this.idleTime = idleTime;
            this.idleThreshold = idleThreshold;
            // The timer is created without a due time, so it does nothing until CheckGotIdle
            // schedules it.
            this.sampleList = new List<ThroughputSample>();
            this.checkTimer = new Timer(CheckGotIdle);
            if (this.connection == null)
                return;
            this.connection.Changed += AcceptThroughputSample;
        }

        private IConnection Connection
        {
            get
            {
                if (connection != null)
                    return connection;
                else
                    return Session.nullConnection;  // a trick to avoid constant checks for the pointer belonging to the connection object
            }
        }

        internal void Deinitialize()
        {
            if (connection != null)
            {
                connection.Changed -= AcceptThroughputSample;
                connection = null;
            }

            if (checkTimer != null)
            {
                checkTimer.Dispose();
                checkTimer = null;
            }

            sampleList = null;
            idleNotification = null;

            logger.Log(TraceLevel.Info, "ThroughputWatcher.Deinitialize(): return;");
        }

        /// <summary>
        /// Idle means fewer than idleThreshold bytes moved, in both directions, across the samples
        /// still inside the last idleTime seconds. No samples, or only a stale newest one, also
        /// counts as idle.
        /// </summary>
        internal bool IsConnectionIdle(bool loggerOn)
        {
            lock (syncRoot)
            {
            RemoveOldSamples();

            if (sampleList.Count < 1)
            {
                logger.Log(TraceLevel.Info, "IsConnectionIdle(1): yes; sampleList.Count = 0");
                return true;
            }

            ThroughputSample youngestSample = sampleList[sampleList.Count - 1];
            if (IsOldSample(youngestSample))
            {
                logger.Log(TraceLevel.Info, "IsConnectionIdle(2): yes; sample is old;");
                return true;  // we are about to become idle
            }

            // Counters are cumulative, so the difference between the newest and oldest kept
            // samples gives the traffic inside the window. With a single sample the whole
            // cumulative total is used.
            long bytesTransferred = youngestSample.BytesReceived + youngestSample.BytesTransmitted;

            if (sampleList.Count > 1)
            {
                ThroughputSample oldestSample = sampleList[0];
                bytesTransferred -= (oldestSample.BytesReceived + oldestSample.BytesTransmitted);
            }

            bool idle = bytesTransferred < idleThreshold;

            if (loggerOn == true)
            {
                logger.Log(TraceLevel.Info, "IsConnectionIdle(3): {0}; bytesTransferred: {1};",
                        idle.ToString(), bytesTransferred.ToString());
            }

            return idle;
            }
        }

        private void AddSample(ThroughputSample sample)
        {
            RemoveOldSamples();

            // ignore the new sample if sampling has fallen behind
            if (sampleList.Count > 0 && sample.Number <= sampleList[sampleList.Count - 1].Number)
                return;

            sampleList.Add(sample);
        }

        private void RemoveOldSamples()
        {
            int i = 0;
            try
            {
                while (i < sampleList.Count)
                {
                    if (!IsOldSample(sampleList[i]))
                    {
                        break;
                    }
                    i++;
                }
                if (i > 0)
                {
                    // Removes i - 1 entries, so one old sample stays at the head and remains the
                    // baseline for the byte difference. Example: with three old samples at the
                    // front, two are removed.
                    sampleList.RemoveRange(0, i - 1);
                }
            }
            catch (Exception ex)
            {
                sampleList.Clear();
                logger.Log(TraceLevel.Warning, "RemoveOldSamples(): => " + ex.ToString());
            }
        }

        private long FirstNewSampleAge()
        {
            // findes the first not-old sample and returns its age (this time interval should not be taken into account when checking the idleness
            int i = 0;
            while (i < sampleList.Count && IsOldSample(sampleList[i]))
                i++;

            // When every sample is old, the full window in milliseconds is returned, which makes
            // the sleep time below zero.
            if (i == sampleList.Count)
                return 1000 * idleTime;

            long sampleAge = Utilities.DurationInMilliseconds(sampleList[i].Timestamp);
            if (sampleAge > 1000 * idleTime)
                sampleAge = 1000 * idleTime;   // this can happend if the clock is changed

            return sampleAge;
        }

        private bool IsOldSample(ThroughputSample sample)
        {
            // idleTime is in seconds here, while the timer arithmetic multiplies it by 1000 to get
            // milliseconds.
            return Utilities.DurationInSeconds(sample.Timestamp) >= idleTime;
        }

        private void AcceptThroughputSample(object sender, ConnectionEventArgs e)
        {
            try
            {
                lock (syncRoot)
                {
                if (Connection.Status == ConnectionStatus.Handover)
                {
                    return; //if we provide throughput sample due to handover, we will get incorrect results regarding the idle state;
                }//because samples is likely to be 0 and MasterSession will not see User(Inet/Lan/GSM) activity in this period
                //we drop since handover => ahndover event from master session will tell us the current state and we will know how to synchronize new samples with old ones
                if (sender != Connection || e == null)
                    return;
                if (e.Change != ConnectionChange.Throughput)
                    return;
                // Number 0 marks the first sample of a new counter series; earlier samples belong
                // to another series and would give a wrong difference, so the buffer is cleared.
                if (Connection.Throughput.Number == 0) // this is the first sample received - ignore it and clear the throughput buffer
                {
                    sampleList.Clear();
                    return;
                }
                AddSample(Connection.Throughput);
                }
                CheckGotIdle(null);
            }

            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void CheckGotIdle(object unused)
        {
            try
            {
                bool notify;
                lock (syncRoot)
                {
                bool isIdle = IsConnectionIdle(false);
                notify = isIdle && !wasIdle;
                if (!isIdle)
                {
                    // Schedules a single recheck for when the oldest sample still in the window
                    // leaves it. Example: idleTime 30 and a sample aged 12000 ms gives a recheck
                    // in 18000 ms.
                    long sleepTime = 1000 * idleTime - FirstNewSampleAge(); 
                    if (sleepTime > 0) 
                    { 
                        checkTimer.Change(sleepTime, -1);
                    }
                }
                wasIdle = isIdle;
                }
                // Called outside the lock, so the synchronous handler cannot block other
                // threads waiting for it.
                if (notify)
                {
                    idleNotification.Invoke();
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }
    }

}
