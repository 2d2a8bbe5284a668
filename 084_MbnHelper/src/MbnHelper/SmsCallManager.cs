/*
 * Allows at most one SMS read request to be open at a time. readSmsOpen holds the open request ID,
 * with 0 meaning none, and smsCalls counts the calls that arrived while a read was open.
 * OnReadSmsComplete either frees the slot or issues the next read and tells the manager through
 * SendOnUpdateReadSmsHandler. GetEventData hands out eventData once and resets it to empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace MbnHelper
{
    /// <summary>
    /// Serializes ReadSms calls: only one read request is open at a time,
    /// further calls are queued until the open one completes.
    /// </summary>
    internal class SmsCallManager
    {
        private MbbManager mbbManager;
        private uint readSmsOpen = 0;
        private Dictionary<int, MbnSmsEventType> smsCalls = new Dictionary<int, MbnSmsEventType>();
        private object locks;
        private string eventData;
        /// <summary>
        /// Creates the call manager for the given manager.
        /// </summary>
        public SmsCallManager(MbbManager mbbManager)
        {
            this.mbbManager = mbbManager;
            this.locks = new object();
        }

        internal uint ReadSms(string deviceId)
        {
            // With no open read, the ID from MbbSmsManager.ReadSms fills the slot; a 0 from there
            // leaves the slot free. Otherwise the call is queued and 0 is returned, the same value
            // as a failed read.
            if (this.readSmsOpen == 0)
            {
                readSmsOpen = this.mbbManager.SmsManager.ReadSms(deviceId);
                if (this.readSmsOpen == 0)
                {
                    MbnHelperLogger.Log(
                        TraceLevel.Error, 
                        "RequestId of ReadSms call is 0");
                }
                return readSmsOpen;
            }

            lock (locks)
            {
                MbnHelperLogger.Log(TraceLevel.Info, "smsCalls.Count=" + this.smsCalls.Count.ToString());
                // Each key is the current Count, giving 0, 1, 2 and so on, and every value is
                // OnSmsReadComplete, so the dictionary works as a counter of pending calls.
                smsCalls.Add(this.smsCalls.Count, MbnSmsEventType.OnSmsReadComplete);
                MbnHelperLogger.Log(TraceLevel.Info, 
                    "SmsCallManager:Add ReadSms call, Count=" + this.smsCalls.Count.ToString());
                return 0;
            }
        }


        internal void OnReadSmsComplete(uint requestId, string deviceId)
        {
            lock (locks)
            {
                // A mismatched ID is only logged; the queue still moves on.
                if (this.readSmsOpen != requestId)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, 
                        "ReadSms; stored reqId doesn't match returned reqId");
                }
                    
                if (smsCalls.Count == 0)
                {
                    readSmsOpen = 0;
                    MbnHelperLogger.Log(TraceLevel.Info, "No pending ReadSms calls in q");
                }
                else
                {
                    // One new read stands in for one queued call. Removing key Count - 1 keeps the
                    // keys at 0 to Count - 1 for the next Add; for example, with keys 0 and 1
                    // pending, key 1 goes and key 0 stays.
                    readSmsOpen = mbbManager.SmsManager.ReadSms(deviceId);
                    smsCalls.Remove(this.smsCalls.Count - 1);
                    // The manager is told the finished request ID, not the ID of the read just
                    // issued.
                    mbbManager.SendOnUpdateReadSmsHandler(deviceId, requestId);
                    MbnHelperLogger.Log(TraceLevel.Info,
                        "SmsCallManager:{0} ReadSms calls pending",
                        this.smsCalls.Count.ToString());
                }
            }
        }

        /// <summary>
        /// Drops the queued calls but leaves readSmsOpen alone, so an open read still completes and
        /// frees the slot.
        /// </summary>
        internal void ClearRequests()
        {
            this.smsCalls.Clear();
        }

        internal string GetEventData()
        {
            string copy;
            lock (locks)
            {
                // The copy and the reset both happen under the lock, so each value is handed out
                // once; a null field gives an empty string.
                copy = string.Copy(this.eventData ?? string.Empty);
                eventData = string.Empty;
            }

            return copy;
        }

    }
}
