/*
 * Watches a connection's statistics reports and raises a callback when its traffic falls idle.
 * Each report's cumulative byte counters are kept as a sample in sampleList. Samples at least
 * idleTime seconds old are pruned. Throughput is the difference in counters between the last and
 * first remaining samples, and it counts as idle below idleThreshold. CheckGotIdle runs after each
 * report and when the timer fires. It notifies only on a change from busy to idle. While busy, it
 * re-arms the timer for the moment the oldest fresh sample expires. sampleList and wasIdle are
 * updated under syncRoot in both of those paths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using Galrotro.Base.Contracts;
using Galrotro.BusinessLogic.Main;
using Galrotro.Common;
using Galrotro.Core.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;


namespace Galrotro.BusinessLogic
{
    internal class ThroughputWatcher
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Unknown, "*TPW*");
        
        internal delegate void Action();

        private readonly IConnection connection;
        /// <summary>
        /// Measured in seconds: IsOldSample compares it with a duration in seconds, and the timer
        /// code multiplies it by 1000 to get milliseconds.
        /// </summary>
        private readonly long idleTime;
        private readonly ulong idleThreshold;

        private List<ThroughputSample> sampleList;
        private System.Threading.Timer checkTimer;
        private bool wasIdle;
        private readonly object syncRoot = new object();
        
        private ThroughputWatcher.Action idleNotification;


        public ThroughputWatcher(IConnection connection, Action idleNotification, long idleTime, ulong idleThreshold)
        {
            this.connection = connection;
            this.idleNotification = idleNotification;
            this.idleTime = idleTime;
            this.idleThreshold = idleThreshold;

            this.sampleList = new List<ThroughputSample>();
            // This constructor leaves the timer unscheduled; it first fires after CheckGotIdle
            // calls Change.
            checkTimer = new System.Threading.Timer(this.CheckGotIdle);

            if (connection == null)
            {
                return;
            }

            // Hooks AcceptThroughputSample to the connection's Changed event through add and
            // remove lambdas. The handler receives the watcher instance as a parameter instead of
            // capturing it.
            WeakEventHandler<ConnectionEventArgs>.Register<IConnection, ThroughputWatcher>(
                connection,
                (d, eh) => d.Changed += eh,
                (d, eh) => d.Changed -= eh,
                this,
                (me, sender, args) => me.AcceptThroughputSample(sender, args)
            );
        }

        internal bool IsConnectionIdle(bool loggerOn)
        {
            string methodTag = "IsConnectionIdle(): return => ";
            RemoveOldSamples();

            if (sampleList.Count == 0)
            {
                logger.Log(TraceLevel.Info, methodTag + "True: sampleList.Count = 0");
                return true;
            }
            ThroughputSample lastSample = sampleList[sampleList.Count - 1];

            if (IsOldSample(lastSample))
            {
                logger.Log(TraceLevel.Info, methodTag + "True: sample is old;");
                return true;
            }
            
            // The counters are cumulative, so a single sample counts all traffic. With two or more
            // samples the first is subtracted. Example: first 1000 + 500, last 4000 + 1500 gives
            // 4000 bytes, which is idle for a threshold of 5000.
            ulong curThroughput = lastSample.BytesReceived + lastSample.BytesTransmitted;
            if (sampleList.Count > 1)
            {
                ThroughputSample firstSample = sampleList[0];
                curThroughput -= firstSample.BytesReceived + firstSample.BytesTransmitted;
            }
            
            bool result = curThroughput < idleThreshold;
            if (loggerOn)
            {
                logger.Log(TraceLevel.Info, methodTag + "{0}: : throughput:{1}; threshold: {2}", result, curThroughput, idleThreshold);
            }
            return result;
        }


        private void AddSample(ThroughputSample sample)
        {
            RemoveOldSamples();

            // Sample numbers must increase. A duplicate or older number is dropped.
            if (sampleList.Count > 0 && sample.Number <= sampleList[sampleList.Count - 1].Number)
            {
                // already got recent sample
                return;
            }
            sampleList.Add(sample);
        }

        private void RemoveOldSamples()
        {
            int i;
            for (i = 0; i < sampleList.Count; i++)
            {
                if (!IsOldSample(sampleList[i]))
                {
                    break;
                }
            }
            if (i > 0)
            {
                // Removes i - 1 entries, so the newest of the leading old samples stays at index
                // 0. Example with idleTime 20: ages 30, 25 and 5 give i = 2, one entry is removed,
                // and 25 and 5 remain.
                sampleList.RemoveRange(0, i - 1);
            }
        }

        private long FirstNewSampleAge()
        {
            int i;
            for (i = 0; i < sampleList.Count; i++)
            {
                if (!IsOldSample(sampleList[i]))
                {
                    break;
                }
            }
            
            // The age is capped at the whole window in milliseconds. A capped age makes nextCheck
            // in CheckGotIdle zero, so the timer is not re-armed.
            if (i == sampleList.Count)
            {
                // there are only old samples; return large number;
                return 1000L * idleTime;
            }
            
            long age = Utilities.DurationInMilliseconds(sampleList[i].Timestamp);
            if (age > 1000L * idleTime)
            {
                age = 1000L * idleTime;
            }
            return age;
        }

        private bool IsOldSample(ThroughputSample sample)
        {
            long age = Utilities.DurationInSeconds(sample.Timestamp);
            return age >= idleTime;
        }


        private void AcceptThroughputSample(object sender, ConnectionEventArgs e)
        {
            // Ignores events from any other connection and events with null arguments.
            if (sender != connection || e == null)
            {
                return;
            }
            if (e.Change != ConnectionChange.StatisticsReport)
            {
                return;
            }
            lock (syncRoot)
            {
                // A sample number of 0 marks a new connection. Earlier samples are discarded, and
                // no idle check runs for this report.
                if (connection.Throughput.Number == 0)
                {
                    // new connection, clear the list
                    sampleList.Clear();
                    return;
                }
                AddSample(connection.Throughput);
            }
            // Called outside the lock, because CheckGotIdle takes syncRoot itself.
            CheckGotIdle(null);
        }

        private void CheckGotIdle(object o)
        {
            bool notify;
            lock (syncRoot)
            {
            bool isIdle = IsConnectionIdle(false);
            // Notification fires only on the step from busy to idle; repeated idle checks stay
            // silent until traffic resumes.
            notify = isIdle && !wasIdle;
            if (!isIdle)
            {
                // The delay until the oldest fresh sample expires. Example: idleTime 20 gives
                // 20000 ms, and a sample 12000 ms old gives a recheck in 8000 ms.
                long nextCheck = 1000L * idleTime - this.FirstNewSampleAge();
                if(nextCheck > 0) 
                {
                    checkTimer.Change(nextCheck, Timeout.Infinite);
                }
            }
            wasIdle = isIdle;
            }
            if (notify)
            {
                // The callback runs after the lock is released, so it never runs while syncRoot is
                // held.
                idleNotification();
            }
            return;
        }

    }
}
