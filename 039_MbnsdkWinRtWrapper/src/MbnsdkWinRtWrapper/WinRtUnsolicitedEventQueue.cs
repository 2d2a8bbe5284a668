/*
 * Moves SMS events raised by WinRtSms onto one dedicated background thread before handing them to
 * subscribers. The constructor subscribes to WinRtSms.WinRtSmsEvent, and each incoming event is
 * enqueued under a lock and the auto-reset event is signalled. The worker thread drains the queue,
 * sending received-message events to OnSmsNewMessage and device-status events to
 * OnSmsDevStatusChange, then sleeps until the next signal or two seconds pass. Subscribers
 * therefore run on that worker thread, one event at a time, in arrival order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace MbnsdkWinRtWrapper
{
    public class WinRtUnsolicitedEventQueue
    {
        public delegate void WinRtSmsNewMsgEventHandler(object sender, WinRtSmsEventArgs args);
        public delegate void WinRtSmsStatusChangeEventHandler(object sender, string deviceId);

        private WinRtSms winRtSms;
        private Queue<Object> m_EventQueue;
        /// <summary>
        /// Set on each enqueue so the idle worker wakes at once instead of waiting out its
        /// two-second timeout.
        /// </summary>
        private AutoResetEvent m_EventQueueEvent;
        private Object m_EventQueueLock;
        private Thread m_EventQueueThread;

        // Main event handlers, platform components can hook into these
        public WinRtSmsNewMsgEventHandler OnSmsNewMessage;
        public WinRtSmsStatusChangeEventHandler OnSmsDevStatusChange;

        public WinRtUnsolicitedEventQueue(WinRtSms winRtSms)
        {
            this.winRtSms = winRtSms;

            m_EventQueue = new Queue<object>();
            m_EventQueueEvent = new AutoResetEvent(false);
            m_EventQueueLock = new Object();

            m_EventQueueThread = new Thread(WinRtEventQueueThread);
            m_EventQueueThread.Name = "WinRtEvent";
            m_EventQueueThread.IsBackground = true;
            m_EventQueueThread.Start();

            // Subscribed last, after the queue, lock and thread exist, so an event arriving
            // immediately finds everything in place.
            this.winRtSms.WinRtSmsEvent += EventHandler_WinRtSmsEvent;
        }

        void EventQueueAdd(object args)
        {
            lock (m_EventQueueLock)
            {
                m_EventQueue.Enqueue(args);
                m_EventQueueEvent.Set();
            }
        }

        void WinRtEventQueueThread()
        {
            while (true)
            {
                try
                {
                    Object args;

                    while (true)
                    {
                        // The lock covers only the check and dequeue; handlers run outside it, so
                        // a slow subscriber does not block EventHandler_WinRtSmsEvent from
                        // enqueueing.
                        lock (m_EventQueueLock)
                        {
                            if (m_EventQueue.Count == 0)
                            {
                                WinRtLogger.Log(TraceLevel.Verbose, "m_EventQueue is Empty");
                                break;
                            }

                            args = m_EventQueue.Dequeue();
                        }

                        if (args is WinRtSmsEventArgs)
                        {
                            WinRtLogger.Log(TraceLevel.Verbose, "In the WinRt event queue at SmsMessageReceived");

                            WinRtSmsEventArgs smsarg = args as WinRtSmsEventArgs;
                            if (smsarg.Event == WinRtSmsEventType.SmsMessageReceived)
                            {
                                HandleSmsMsgRecdEvent(smsarg);
                            }
                            else if (smsarg.Event == WinRtSmsEventType.SmsDeviceStatusChanged)
                            {
                                HandleSmsDevStatusChangeEvent(smsarg);
                            }
                        }
                    } /* end while */

                    // If an event was enqueued after the empty check, the auto-reset event is
                    // already set and WaitOne returns immediately, so no event waits for the
                    // timeout.
                    m_EventQueueEvent.WaitOne(2000);
                }
                catch (Exception e)
                {
                    // A throwing subscriber is logged and the outer loop resumes, so one bad event
                    // does not stop later dispatch.
                    WinRtLogger.Log(TraceLevel.Error, "WinRtEventQueueThread " + e.ToString());
                }
            } /* End while true */
        }

        #region WinRt Event 

        public void EventHandler_WinRtSmsEvent(WinRtSmsEventArgs args)
        {
            WinRtLogger.Log(TraceLevel.Info, "UnsolicitedEventQueue:handle WinRtSmsEvent from WinRtSms");
            EventQueueAdd(args);
        }

        private void HandleSmsMsgRecdEvent(WinRtSmsEventArgs args)
        {
            WinRtLogger.Log(TraceLevel.Info, "HandleSmsMsgRecdEvent:{0}", args == null ? "NULL" : args.ToString());
            // Copying the delegate to a local keeps it from turning null between the check and the
            // call if another thread unsubscribes.
            var OnSmsNewMessage = this.OnSmsNewMessage;
            if (OnSmsNewMessage != null && args != null)
            {
                OnSmsNewMessage(this, args);
            }
        }

        private void HandleSmsDevStatusChangeEvent(WinRtSmsEventArgs args)
        {
            WinRtLogger.Log(TraceLevel.Info, "HandleSmsDevStatusChangeEvent:{0}", args == null ? "NULL" : args.ToString());
            var OnSmsDevStatusChange = this.OnSmsDevStatusChange;
            if (OnSmsDevStatusChange != null && args != null)
            {
                OnSmsDevStatusChange(this, args.DeviceId);
            }
        }

        #endregion
    }
}
