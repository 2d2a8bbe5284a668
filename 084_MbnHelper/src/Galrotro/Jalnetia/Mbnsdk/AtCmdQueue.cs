/*
 * Keeps one shared, time-ordered list of pending AT command jobs. Each job carries an Order value,
 * a payload and a caller state. QueAdd stamps each job with a start tick, re-sorts the list and
 * signals an auto-reset event. QueProbeTime reports the earliest start tick, and QueRead removes
 * the head; every list access is made under one lock.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Threading;

namespace Galrotro.Jalnetia.Mbnsdk
{
    /// <summary>
    /// This class takes care of what is commonly known as the AtC queue.
    /// </summary>
    internal class AtCmdQueue
    {
        /// <summary>
        /// ATMonitoring through DeletePhonebook have explicit values, and the unnumbered members
        /// continue the count, so SendUssd is 105 and GetBearerPreference is 108.
        /// </summary>
        internal enum Order
        {
            None = 0,
            ATMonitoring = 100,
            EvaluatePhonebookData = 101,
            ReadPhonebook = 102,
            WritePhonebook = 103,
            DeletePhonebook = 104,
            SendUssd,
            SendAtCommand,
            SetBearerPreference,
            GetBearerPreference,
        }

        internal class QueElement
        {
            /// <summary>
            /// This is the tick at which the element is due: the enqueue tick plus the requested
            /// delay. It is also the queue's sort key.
            /// </summary>
            internal long startTick;
            internal Order order;
            internal object obj;
            internal object state;
        }

        private static object queueLock = new object();
        private static List<QueElement> queElements = new List<QueElement>();
        private static EventWaitHandle queEventHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

        internal static void QueAdd(Order order, object obj, object state)
        {
            QueAdd(order, 0, obj, state);
        }

        /// <summary>
        /// With ms = 500 and a current tick of 1000, startTick is 1500, so the element sorts behind
        /// entries due earlier.
        /// </summary>
        internal static void QueAdd(Order order, long ms, object obj, object state)
        {
            lock (queueLock)
            {
                QueElement el = new QueElement();

                el.startTick = JalnetiaTickCount.TickCount + ms;
                el.order = order;
                el.obj = obj;
                el.state = state;

                queElements.Add(el);
                // List.Sort is not stable, so elements with equal start ticks may swap their
                // relative order.
                queElements.Sort(QueueCompare);
                queEventHandle.Set();
            }
        }

        /// <summary>
        /// Takes the head without comparing its start tick to the current tick.
        /// </summary>
        internal static QueElement QueRead(bool trigger)
        {
            QueElement el = null;

            lock (queueLock)
            {
                if (queElements.Count > 0)
                {
                    el = queElements[0];
                    queElements.RemoveAt(0);
                }

                // On an empty queue with trigger set, the event is signalled again.
                if (el == null && trigger)
                {
                    queEventHandle.Set();
                    JalnetiaLogger.Log(TraceLevel.Verbose, "AtC QueRead EventHandle set");
                }

                return el;
            }
        }

        /// <summary>
        /// When the queue is empty, time is left unchanged and the method returns false.
        /// </summary>
        internal static bool QueProbeTime(ref long time)
        {
            lock (queueLock)
            {
                if (queElements.Count == 0)
                {
                    return false;
                }

                time = queElements[0].startTick;

                return true;
            }
        }

        private static int QueueCompare(QueElement x, QueElement y)
        {
            long diff = x.startTick - y.startTick;

            if (diff < 0)
            {
                return -1;
            }
            else if (diff > 0)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        internal static EventWaitHandle QueEventHandle
        {
            get { return queEventHandle; }
        }
    }
}
