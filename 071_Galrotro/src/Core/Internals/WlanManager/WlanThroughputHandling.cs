/*
 * Tracks connection state, byte counters and throughput of a WLAN interface between successive
 * polls of WlanThroughputUpdate. A disconnected poll resets everything. The first connected poll
 * records the raw octet counters and the tick count as baselines. Later polls express the data as
 * bytes since connect and derive speeds from the byte difference over the elapsed milliseconds.
 * Minimum and maximum speeds are seeded on the second connected poll and widened afterwards.
 * CleanInternalInformation logs the collected figures and resets the same way a disconnect does.
 */
using System;
using System.Diagnostics;

using Galrotro.Base.Contracts;

namespace Galrotro.Core.Internals.WlanManager
{
    internal class WlanThroughputHandling
    {
        /// <summary>
        /// Format strings for WlanManager.LogMessage. The number of placeholders must match the
        /// arguments each call passes.
        /// </summary>
        private const string MessageForStatusChangedOrReset = "Current status in {0} is {1} ({2} -> {3}).";
        private const string MessageForDataChangedOrReset = "{0} current_data/current_speed/min_speed/max_speed in {1} is {2} ({3}/{4}/{5}/{6} -> 0/0/0/0).";
        private const string MessageForDataCorrection = "Current {0} in {1} must be corrected ({2} -> {3})!";
        private const string MessageForChanged = "{0} {1} in {2} is changed ({3} -> {4}).";

        private const string StringForChanged = "changed";
        private const string StringForReset = "reset";

        private const string StringForNotConnected = "not connected";
        private const string StringForConnected = "connected";

        private const string StringForReceivedBytes = "received bytes";
        private const string StringForSentBytes = "sent bytes";

        private const string StringForReceivedSpeed = "received speed";
        private const string StringForSentSpeed = "sent speed";

        private const string StringForMinimum = "Minimum";
        private const string StringForMaximum = "Maximum";

        private readonly WlanManager parent;

        /// <summary>
        /// False until the minimum and maximum speeds have been seeded from a computed speed.
        /// ResetSpeed clears it again.
        /// </summary>
        private bool     currentSpeedComparing;
        /// <summary>
        /// Raw counter value captured at the first connected poll. It is subtracted later so that
        /// the Current data properties count bytes since connect.
        /// </summary>
        private long     initialReceivedData;
        private long     initialSentData;

        internal bool CurrentConnected
        {
            get;
            private set;
        }

        internal long   CurrentReceivedData
        {
            get;
            private set;
        }

        internal long   CurrentReceivedSpeed
        {
            get;
            private set;
        }

        internal long   MinimumReceivedSpeed
        {
            get;
            private set;
        }

        internal long   MaximumReceivedSpeed
        {
            get;
            private set;
        }

        internal long   CurrentSentData
        {
            get;
            private set;
        }

        internal long   CurrentSentSpeed
        {
            get;
            private set;
        }

        internal long   MinimumSentSpeed
        {
            get;
            private set;
        }

        internal long   MaximumSentSpeed
        {
            get;
            private set;
        }

        /// <summary>
        /// Tick count of the last connect or reset.
        /// </summary>
        internal long   InitialTicks
        {
            get;
            private set;
        }

        /// <summary>
        /// Tick count of the last poll that read an entry, used as the start of the next elapsed
        /// interval.
        /// </summary>
        internal long   CurrentTicks
        {
            get;
            private set;
        }

        /// <summary>
        /// Logs the current figures, then zeroes all state. Unlike a disconnect inside
        /// WlanThroughputUpdate, it reports nothing through out parameters.
        /// </summary>
        internal void CleanInternalInformation()
        {
            LogAllBeforeSettingToZero(StringForReset);

            ResetAll();
        }

        /// <summary>
        /// currentConnectedChanged is set on a connect or disconnect transition. currentDataChanged
        /// is set when received or sent bytes grew, after corrections.
        /// </summary>
        internal void WlanThroughputUpdate(WlanInterfaceInfo currentWlanInterface, out bool currentConnectedChanged, out bool currentDataChanged)
        {
            currentConnectedChanged = false;
            currentDataChanged      = false;

            bool connected = currentWlanInterface.Connected;

            // A change is reported only if the interface was connected before. ResetAll runs on
            // every disconnected poll and moves the ticks to now.
            if (!connected)
            {
                if (this.CurrentConnected)
                {
                    currentConnectedChanged = true;

                    LogAllBeforeSettingToZero(StringForChanged);
                }

                ResetAll();

                return;
            }

            long curIndex;
            curIndex = currentWlanInterface.Index;

            IWin32MibIfrow entry;
            bool bRet;

            // If the entry cannot be read, the method returns without touching any state and both
            // outs stay false. The next interval is then measured from the last successful poll.
            bRet = this.parent.ipHelperApi.CliGetIfEntry(curIndex, out entry);

            if (!bRet)
            {
                return;
            }

            long v           = TickProvider.GetTickCount();
            long currentData = entry.InOctets;
            long currentSent = entry.OutOctets;

            // The baselines are taken here and the speeds stay zero. currentDataChanged stays
            // false on this poll.
            if (!this.CurrentConnected)
            {
                // first measurement

                currentConnectedChanged = true;

                this.CurrentConnected = true;

                this.initialReceivedData = currentData;

                this.CurrentReceivedData = 0;

                this.initialSentData = currentSent;

                this.CurrentSentData = 0;

                this.ResetSpeed();

                this.InitialTicks = v;
                this.CurrentTicks = v;

                WlanManager.LogMessage(TraceLevel.Info,  MessageForStatusChangedOrReset, "WLAN core", StringForChanged, StringForNotConnected, StringForConnected);
                WlanManager.LogMessage(TraceLevel.Info,  "Initial_ticks/initial_received_bytes/initial_sent_bytes in {0} are {1}/{2}/{3}).", "WLAN core", this.InitialTicks.ToString(), this.initialReceivedData.ToString(), this.initialSentData.ToString());

                return;
            }

            // Elapsed milliseconds since the last successful poll. CurrentTicks advances before
            // the checks below.
            long history   = v - this.CurrentTicks;
            this.CurrentTicks = v;

            currentData -= this.initialReceivedData;
            currentSent -= this.initialSentData;

            // The raw counter is below the value captured at connect, so the relative figure is
            // clamped to zero.
            if (currentData < 0)
            {
                WlanManager.LogMessage(TraceLevel.Warning, MessageForDataCorrection, StringForReceivedBytes, "WLAN core", currentData.ToString(), "0");

                currentData = 0;
            }
            if (currentSent < 0)
            {
                WlanManager.LogMessage(TraceLevel.Warning, MessageForDataCorrection, StringForSentBytes, "WLAN core", currentSent.ToString(), "0");

                currentSent = 0;
            }

            // Bytes added since the previous poll; the relative totals were stored then.
            long currentDataDifference = currentData - this.CurrentReceivedData;
            long currentSentDifference = currentSent - this.CurrentSentData;


            bool currentDataChanged_local = (currentDataDifference != 0);
            bool currentSentChanged_local = (currentSentDifference != 0);

            // With zero or negative elapsed time, no speed is computed, which avoids dividing by
            // zero. The totals are stored as they are, even if they dropped, and the speeds keep
            // their previous values.
            if (history < 1)
            {
                CurrentReceivedData = currentData;
                CurrentSentData = currentSent;
                if (history < 0)
                {
                    WlanManager.LogMessage(TraceLevel.Warning, "Current ticks in {0} are decreased, difference is negative ({1})!", "WLAN core", history.ToString());
                }
            }
            else
            {
                if (currentDataChanged_local)
                {
                    // A drop against the stored total is logged. The stored total is kept, the
                    // delta becomes zero and no change is reported.
                    if (currentDataDifference < 0)
                    {
                        WlanManager.LogMessage(TraceLevel.Warning, MessageForDataCorrection, StringForReceivedBytes, "WLAN core", currentData.ToString(), this.CurrentReceivedData.ToString());

                        currentDataDifference = 0;
                        currentDataChanged_local = false;
                    }
                    else
                    {
                        this.CurrentReceivedData = currentData;
                    }
                }

                if (currentSentChanged_local)
                {
                    if (currentSentDifference < 0)
                    {
                        WlanManager.LogMessage(TraceLevel.Warning, MessageForDataCorrection, StringForSentBytes, "WLAN core", currentSent.ToString(), this.CurrentSentData.ToString());

                        currentSentDifference = 0;
                        currentSentChanged_local = false;
                    }
                    else
                    {
                        CurrentSentData = currentSent;
                    }

                }

                long speed;
                // Bytes times 8 gives bits, and times 1000 turns per-millisecond into per-second,
                // so the result is bits per second. For example, 125000 bytes over 1000 ms gives
                // 125000*8000/1000 = 1000000.
                speed = currentDataDifference * 8000 / history;
                // A negative result, or one above int.MaxValue, is logged and the previous speed
                // is kept.
                if (speed < 0 || speed > int.MaxValue)
                {
                    WlanManager.LogMessage(TraceLevel.Warning, MessageForDataCorrection, StringForReceivedSpeed, "WLAN core", speed.ToString(), this.CurrentReceivedSpeed.ToString());
                }
                else
                {
                    this.CurrentReceivedSpeed = speed;
                }

                speed = currentSentDifference * 8000 / history;
                if (speed < 0 || speed > int.MaxValue)
                {
                    WlanManager.LogMessage(TraceLevel.Warning, MessageForDataCorrection, StringForSentSpeed, "WLAN core", speed.ToString(), this.CurrentSentSpeed.ToString());
                }
                else
                {
                    this.CurrentSentSpeed = speed;
                }
            }

            // Reflects the corrected flags, so a rejected negative delta does not count as a
            // change.
            currentDataChanged = (currentDataChanged_local || currentSentChanged_local);

            // Runs on the first poll after speeds were reset. Min and max are seeded with whatever
            // speeds are current, including 0 when the elapsed time was under 1 ms, and comparison
            // starts on the next poll.
            if (!this.currentSpeedComparing)
            {
                this.MinimumReceivedSpeed = this.CurrentReceivedSpeed;
                this.MaximumReceivedSpeed = this.CurrentReceivedSpeed;
                this.MinimumSentSpeed     = this.CurrentSentSpeed;
                this.MaximumSentSpeed     = this.CurrentSentSpeed;

                this.currentSpeedComparing = true;

                WlanManager.LogMessage(TraceLevel.Info, "Initial (minimum/maximum) received/sent speed in {0} is {1}/{2}.", "WLAN core", this.CurrentReceivedSpeed.ToString(), this.CurrentSentSpeed.ToString());

                return;
            }

            // Each widening of a minimum or maximum is logged with the old and new value before it
            // is stored.
            if (this.CurrentReceivedSpeed < this.MinimumReceivedSpeed)
            {
                WlanManager.LogMessage(TraceLevel.Info, MessageForChanged, StringForMinimum, StringForReceivedSpeed, "WLAN core", this.MinimumReceivedSpeed.ToString(), this.CurrentReceivedSpeed.ToString());

                this.MinimumReceivedSpeed = this.CurrentReceivedSpeed;
            }

            if (this.CurrentReceivedSpeed > this.MaximumReceivedSpeed)
            {
                WlanManager.LogMessage(TraceLevel.Info, MessageForChanged, StringForMaximum, StringForReceivedSpeed, "WLAN core", this.MaximumReceivedSpeed.ToString(), this.CurrentReceivedSpeed.ToString());

                this.MaximumReceivedSpeed = this.CurrentReceivedSpeed;
            }

            if (this.CurrentSentSpeed < this.MinimumSentSpeed)
            {
                WlanManager.LogMessage(TraceLevel.Info, MessageForChanged, StringForMinimum, StringForSentSpeed, "WLAN core", this.MinimumSentSpeed.ToString(), this.CurrentSentSpeed.ToString());

                this.MinimumSentSpeed = this.CurrentSentSpeed;
            }

            if (this.CurrentSentSpeed > this.MaximumSentSpeed)
            {
                WlanManager.LogMessage(TraceLevel.Info, MessageForChanged, StringForMaximum, StringForSentSpeed, "WLAN core", this.MaximumSentSpeed.ToString(), this.CurrentSentSpeed.ToString());

                this.MaximumSentSpeed = this.CurrentSentSpeed;
            }
        }

        /// <summary>
        /// Returns to the disconnected state: zero baselines, totals and speeds, with both tick
        /// values set to now.
        /// </summary>
        private void ResetAll()
        {
            this.CurrentConnected    = false;

            this.initialReceivedData = 0;
            this.CurrentReceivedData = 0;

            this.initialSentData     = 0;
            this.CurrentSentData     = 0;

            this.ResetSpeed();

            this.InitialTicks = TickProvider.GetTickCount();
            this.CurrentTicks = this.InitialTicks;
        }

        /// <summary>
        /// Clearing currentSpeedComparing makes the next update reseed the minimum and maximum
        /// speeds.
        /// </summary>
        private void ResetSpeed()
        {
            this.currentSpeedComparing = false;

            this.CurrentReceivedSpeed = 0;
            this.MinimumReceivedSpeed = 0;
            this.MaximumReceivedSpeed = 0;

            this.CurrentSentSpeed     = 0;
            this.MinimumSentSpeed     = 0;
            this.MaximumSentSpeed     = 0;
        }

        /// <summary>
        /// Must run before ResetAll, which zeroes these values. It logs the connection status only
        /// if connected, and a download or upload summary only if some data or a maximum speed is
        /// nonzero.
        /// </summary>
        private void LogAllBeforeSettingToZero(string changedOrReset)
        {
            if (this.CurrentConnected)
            {
                WlanManager.LogMessage(TraceLevel.Info, MessageForStatusChangedOrReset, "WLAN core", changedOrReset, StringForConnected, StringForNotConnected);
            }

            if ((this.CurrentReceivedData > 0) || (this.MaximumReceivedSpeed > 0))
            {
                WlanManager.LogMessage(TraceLevel.Info, MessageForDataChangedOrReset, "Download", "WLAN core", changedOrReset, this.CurrentReceivedData, this.CurrentReceivedSpeed, this.MinimumReceivedSpeed, this.MaximumReceivedSpeed);
            }

            if ((this.CurrentSentData > 0) || (this.MaximumSentSpeed > 0))
            {
                WlanManager.LogMessage(TraceLevel.Info, MessageForDataChangedOrReset, "Upload", "WLAN core", changedOrReset, this.CurrentSentData, this.CurrentSentSpeed, this.MinimumSentSpeed, this.MaximumSentSpeed);
            }
        }

        /// <summary>
        /// parent supplies ipHelperApi for reading interface entries. ResetAll starts the object
        /// disconnected, with both tick values at construction time.
        /// </summary>
        internal WlanThroughputHandling(WlanManager parent)
        {
            this.parent = parent;

            this.ResetAll();

            WlanManager.LogMessage(TraceLevel.Info, "Current ticks (milliseconds) in {0} are {1}.", "WLAN core", this.CurrentTicks);
        }
    }
}
