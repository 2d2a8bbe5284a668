/*
 * Captures the modem's monitored AT traffic for any number of registered callers. The first
 * CreateAtQueue subscribes to the MWan receive and transmit monitor events. Each event string then
 * gets a running sequence prefix and is appended to every open per-caller buffer. ReadAtQueue
 * drains the buffer matching an id, and CloseAtQueue removes it; closing the last one unsubscribes
 * and nulls the list, so the next CreateAtQueue starts over. The static lockIt guards the list and
 * is also taken inside each buffer, so all queue operations serialize on one object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Galrotro.LogEngine;
using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;
using System.Diagnostics;


namespace QUALALIA.ConnectionServices
{
    internal static class AtQueue
    {
        /// <summary>
        /// Capacity given to each buffer. AtResponses.Add drops the oldest entry once the count
        /// reaches this value, so a buffer holds at most 49 lines.
        /// </summary>
        private const int MaxEntries = 50;
        /// <summary>
        /// Checked as Count &gt; MaxEQueues, so creation succeeds while five or fewer buffers exist
        /// (a sixth can still be added) and throws once six are open.
        /// </summary>
        private const int MaxEQueues = 5;

        /// <summary>
        /// Incremented once per monitored event, so the same line carries the same number in every
        /// buffer; the first event is tagged 0.
        /// </summary>
        static long sequenceNumber = 0;

        /// <summary>
        /// Bounded buffer for one caller id; it locks the outer class's static lockIt, not a
        /// per-instance object.
        /// </summary>
        internal class AtResponses
        {   
            private Queue<string> atQueue;
            private int maxEntries;
            private System.DateTime created;

            internal string ID {
                get { return id; }
            }

            internal System.DateTime Created {
                get { return created; }
            }

            internal AtResponses(string id, int maxEntries)
            {
                this.id = id;
                this.maxEntries = maxEntries;
                atQueue = new Queue<string>(maxEntries);
                created = System.DateTime.Now;
            }
            private string id = string.Empty;

            internal void Add(string data)
            {
                lock (lockIt)
                {
                    atQueue.Enqueue(data);
                    // The enqueue happens first, so the oldest line is dropped when the count
                    // reaches maxEntries: with 50, adding the 50th line leaves 49.
                    if (atQueue.Count >= maxEntries)
                        atQueue.Dequeue();
                }
            }

            /// <summary>
            /// Reading is destructive: it copies the buffered lines in order and empties the
            /// buffer, so each line is returned once, and an empty buffer yields an empty array.
            /// </summary>
            internal string[] Content
            {
                get
                {
                    lock (lockIt)
                    {
                        string[] ret = atQueue.ToArray();
                        atQueue.Clear();
                        return ret;
                    }
                }
            }

            /// <summary>   Converts this object to a string. Used for debug in mgmt console.</summary>
            /// <returns>   This object as a string. </returns>
            public override string ToString()
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("ID="+id+" "+created.ToString());
                foreach (string str in atQueue)
                    builder.AppendLine("->"+str);
                return builder.ToString();
            }
        }

        static List<AtResponses> atQueue = null;

        static object lockIt = new object();

        /// <summary>
        /// Create a queue for the specified caller
        /// </summary>
        internal static void CreateAtQueue(Tracer myTracer, string id)
        {
            lock (lockIt)
            {
                // Builds the list and hooks the monitor events on first use, or after Cleanup has
                // set the list back to null.
                if (atQueue == null)
                    Initialize(myTracer);

                if (atQueue.Count > MaxEQueues)
                    throw new InvalidOperationException("Too much AT queues");

                // Ids are not checked for duplicates; a buffer with a repeated id is appended
                // after the earlier one.
                AtResponses atResponses = new AtResponses(id, MaxEntries);
                atQueue.Add(atResponses);
                myTracer.WriteTraceLine("Queue: " + atQueue.Count + " " + atResponses, new object[] { });
            }
        }

        /// <summary>
        /// Read the data from the queue belonging to the specified caller
        /// </summary>
        internal static string[] ReadAtQueue(Tracer myTracer, string id)
        {
            lock (lockIt)
            {
                // Reads the first buffer in list order whose id matches, so with duplicate ids the
                // earliest one is drained; an unknown id yields null rather than an empty array.
                foreach (AtResponses atQ in atQueue)
                {
                    if (atQ.ID == id)
                    {
                        string[] content = atQ.Content;
                        if (content == null) {
                            myTracer.WriteTraceLine("..null"); }
                        else if (content.Length == 0) {
                            myTracer.WriteTraceLine("..no response"); }
                        else {
                            StringBuilder sb = new StringBuilder();
                            foreach (string line in content) {
                                sb.AppendLine(line);
                            }
                            myTracer.WriteTraceLine(sb.ToString());
                        }
                        return content;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Close the queue for the specified caller
        /// </summary>
        internal static void CloseAtQueue(Tracer myTracer, string id)
        {
            lock (lockIt)
            {
                // Scans from the end and stops at the first match, so with duplicate ids the most
                // recently created buffer is removed.
                for (int i = atQueue.Count-1; i >= 0; i--)
                {
                    AtResponses atQ = atQueue[i];
                    if (atQ.ID == id)
                    {
                        myTracer.WriteTraceLine("Queue: " + atQueue.Count + " " + atQ, new object[] { });
                        atQueue.Remove(atQ);
                        break;
                    }
                }
                // Once no buffers remain, the handlers are detached and monitored traffic is no
                // longer formatted or stored.
                if (atQueue.Count == 0)
                    Cleanup(myTracer);
            }
        }

        static void Initialize(Tracer myTracer)
        {
            atQueue = new List<AtResponses>();
            ObraTo.MWan.DeviceMonitorRx += new EventHandler<DeviceMonitorRxEventArgs>(FilterRxData);
            ObraTo.MWan.DeviceMonitorTx += new EventHandler<DeviceMonitorTxEventArgs>(FilterTxData);
            myTracer.WriteTraceLine("DeviceMonitorRx/DeviceMonitorTx added", new object[] { });
        }

        static void Cleanup(Tracer myTracer)
        {
            atQueue = null;
            // A new delegate for the same static method compares equal to the one added in
            // Initialize, so this detaches it.
            ObraTo.MWan.DeviceMonitorRx -= new EventHandler<DeviceMonitorRxEventArgs>(FilterRxData);
            ObraTo.MWan.DeviceMonitorTx -= new EventHandler<DeviceMonitorTxEventArgs>(FilterTxData);
            myTracer.WriteTraceLine("DeviceMonitorRx/DeviceMonitorTx removed", new object[] { });
        }

        static void FilterRxData(object sender, DeviceMonitorRxEventArgs e)
        {
            Add(e.Received);
        }

        static void FilterTxData(object sender, DeviceMonitorTxEventArgs e)
        {
            Add(e.Transmitted);
        }

        static void Add(string data)
        {
            try
            {
                // The prefix puts received and transmitted lines into one shared ordering; for
                // example, the fourth event becomes "3: " followed by its data.
                data = (sequenceNumber++).ToString() + ": " + data;
                lock (lockIt)
                {
                    foreach (AtResponses atQ in atQueue)
                    {
                        atQ.Add(data);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so they do not propagate back into the
                // code raising the MWan event.
                ObraTo.logger.Log(TraceLevel.Error, ex, "AtQueue");
            }
        }

    }
}
