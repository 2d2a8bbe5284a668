/*
 * Wraps a frmProgressMessage progress form and keeps each instance made by Create in a static list
 * guarded by lockIt, so ResetTopmost can take every open progress form out of the top-most layer
 * at once. Create normalises the timeout and the constructor normalises the min and max range
 * before building the form and subscribing to its SetValues and ProgressBarClosing events. Values
 * go in through SetCurrentValue, which clamps or wraps them, raises SetValues and passes them on
 * to the form. An instance leaves the list when the form reports that it is closing, which also
 * raises ProgressBarClosing, or when Close is called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Galrotro.CommonDialogs.Notifications;
using Galrotro.LogEngine;

namespace Galrotro.CommonDialogs
{
    public class ProgressMessage
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.CommonDialogs);
        /// <summary>
        /// Instances from Create that are not yet closed; every access in this class holds lockIt.
        /// </summary>
        private static readonly List<ProgressMessage> activeList = new List<ProgressMessage>();
        /// <summary>
        /// Timeout used by Create when the requested one is zero or negative, in the same unit as
        /// TimeToTimeout.
        /// </summary>
        private const int MaximalWaitTime = 180;


        /// <summary>
        /// Backing delegate for ProgressBarClosing, raised from ProgressBarIsClosing with the
        /// reason the form reports.
        /// </summary>
        private Action<ProgressClosingReason> progressBarClosing;
        public event Action<ProgressClosingReason> ProgressBarClosing
        {
            // Lock-free subscribe: combine with the value last read and publish it with
            // CompareExchange; if another thread changed the field meanwhile, the exchange returns
            // the newer value and the loop retries against it.
            add
            {
                Action<ProgressClosingReason> initialValue = progressBarClosing;

                Action<ProgressClosingReason> wasValue;

                do
                {
                    wasValue = initialValue;

                    Action<ProgressClosingReason> newValue = (Action<ProgressClosingReason>)Delegate.Combine(wasValue, value);

                    initialValue = Interlocked.CompareExchange(ref progressBarClosing, newValue, wasValue);

                } while (initialValue != wasValue);
            }
            // Same retry loop as add, using Delegate.Remove.
            remove
            {
                Action<ProgressClosingReason> initialValue = progressBarClosing;

                Action<ProgressClosingReason> wasValue;

                do
                {
                    wasValue = initialValue;

                    Action<ProgressClosingReason> newValue = (Action<ProgressClosingReason>)Delegate.Remove(wasValue, value);

                    initialValue = Interlocked.CompareExchange(ref progressBarClosing, newValue, wasValue);

                } while (initialValue != wasValue);
            }
        }

        public static ProgressMessage Create(ProgressBarCreationParams creationParams)
        {
            // A timeout of 0 or below becomes MaximalWaitTime, so 0 and -5 both become 180.
            creationParams.TimeToTimeout = creationParams.TimeToTimeout <= 0 ? MaximalWaitTime : creationParams.TimeToTimeout;
            ProgressMessage pm = new ProgressMessage(creationParams);
            lock (lockIt)
            {
                activeList.Add(pm);
            }
            return pm;
        }

        private static readonly object lockIt = new object();

        /// <summary>
        /// Clears TopMost on every open progress form and repaints it; entries whose form is gone
        /// (progressBar null) are skipped. Holding lockIt keeps the list from changing while it is
        /// iterated.
        /// </summary>
        public static void ResetTopmost()
        {
            try
            {
                lock (lockIt)
                {
                    logger.Log(TraceLevel.Verbose, "ResetTopmost: Count=" + activeList.Count);
                    foreach (ProgressMessage progressMessage in activeList)
                    {
                        if (progressMessage.progressBar != null)
                        {
                            progressMessage.progressBar.TopMost = false;
                            progressMessage.Refresh();
                        }
                    }

                }
            }
            catch (System.Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Shows the form modelessly, owned by DisplayMessages.MainHandle.
        /// </summary>
        public void Show()
        {
            progressBar.Show(DisplayMessages.MainHandle);
        }
        internal System.Threading.SynchronizationContext SyncContext
        {
            get
            {
                return progressBar.SyncContext;
            }
        }

        /// <summary>
        /// Normalises the range before the form sees it: a negative minimum becomes 0, and a
        /// maximum below the minimum becomes minimum + 1, so min -5 and max -3 give 0 and 1. If
        /// building the form throws, the error is logged, progressBar stays null and IsCanceled
        /// reports true.
        /// </summary>
        private ProgressMessage(ProgressBarCreationParams creationParams)
        {
            try
            {
                creationParams.MinimumValue = creationParams.MinimumValue < 0 ? 0 : creationParams.MinimumValue;
                creationParams.MaximumValue = creationParams.MaximumValue < creationParams.MinimumValue ? creationParams.MinimumValue + 1 : creationParams.MaximumValue;
                min = creationParams.MinimumValue;
                max = creationParams.MaximumValue;
                
                progressBar = new frmProgressMessage(creationParams);
                progressBar.SetValues += OnSetValues;
                progressBar.ProgressBarClosing += ProgressBarIsClosing;
                // Each new progress form starts top-most; ResetTopmost clears this.
                progressBar.TopMost = true;
            }
            catch (System.Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Handles the form's own closing: drops this instance from activeList, then passes the
        /// reason on to ProgressBarClosing subscribers.
        /// </summary>
        private void ProgressBarIsClosing(ProgressClosingReason reason)
        {
            try
            {
                lock (lockIt)
                {
                    activeList.Remove(this);
                }

                Action<ProgressClosingReason> handler = progressBarClosing;
                if (handler != null)
                {
                    handler(reason);
                }
            }
            catch (System.Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "ProgressBarIsClosing");
            }
        }

        public bool IsCanceled
        {
            get
            {
                // An instance without a form, closed or never built, counts as canceled.
                if (progressBar == null)
                {
                    return true;
                }
                return progressBar.IsCanceled;
            }
        }

        internal void ReInitPanel()
        {
            progressBar.ReInitPanel();
        }

        internal void SetMessageHeader(string v)
        {
            progressBar.SetMessageHeader(v);
        }

        internal void SetDescription(string v)
        {
            progressBar.SetDescription(v);
        }

        internal void SetAdditionalText(string v)
        {
            progressBar.SetAdditionalText(v);
        }

        /// <summary>
        /// Backing delegate for SetValues, which fires for values the form reports and for values
        /// set through SetCurrentValue.
        /// </summary>
        private EventHandler setValues;
        public event EventHandler SetValues
        {
            add
            {
                EventHandler initialValue = setValues;

                EventHandler wasValue;

                do
                {
                    wasValue = initialValue;

                    EventHandler newValue = (EventHandler)Delegate.Combine(wasValue, value);

                    initialValue = Interlocked.CompareExchange(ref setValues, newValue, wasValue);

                } while (initialValue != wasValue);
            }
            remove
            {
                EventHandler initialValue = setValues;

                EventHandler wasValue;

                do
                {
                    wasValue = initialValue;

                    EventHandler newValue = (EventHandler)Delegate.Remove(wasValue, value);

                    initialValue = Interlocked.CompareExchange(ref setValues, newValue, wasValue);

                } while (initialValue != wasValue);
            }
        }

        /// <summary>
        /// Relays the form's SetValues event, first copying the form's CurrentValue into this
        /// wrapper when there is a subscriber.
        /// </summary>
        private void OnSetValues(object sender, EventArgs e)
        {
            EventHandler handler = setValues;
            if (handler != null)
            {
                CurrentValue = progressBar.CurrentValue;
                handler(sender, e);
            }
        }

        /// <summary>
        /// Clamps low values to min and wraps high values down by max until they fit, then stores
        /// the result, raises SetValues with the value itself as sender and null args, and passes
        /// it to the form. With min 0 and max 100, 250 becomes 150 and then 50; with max 0, any
        /// value above 0 becomes 0.
        /// </summary>
        internal void SetCurrentValue(int v)
        {
            while (v < min)
            {
                v = min;
            }
            while (v > max)
            {
                v = max > 0 ? v - max : max;
            }
            CurrentValue = v;

            EventHandler handler = setValues;
            if (handler != null)
            {
                handler(v, null);
            }
            progressBar.SetCurrentValue(v);
        }

        /// <summary>
        /// The bound after the constructor's normalisation, which can differ from the requested
        /// maximum.
        /// </summary>
        public int MaxValue
        {
            get
            {
                return max;
            }
        }

        /// <summary>
        /// The last value set through SetCurrentValue or copied from the form in OnSetValues.
        /// </summary>
        public int CurrentValue
        {
            get;
            private set;
        }

        public bool UseTimer
        {
            get { return progressBar.UseTimer; }
            set { progressBar.UseTimer = value; }
        }

        /// <summary>
        /// After a successful close progressBar is null, so a later call returns at once.
        /// </summary>
        public void Close()
        {
            if (progressBar == null)
            {
                return;
            }

            try
            {
                // Detached first so closing the form does not run ProgressBarIsClosing; the
                // removal from the list below is done directly instead.
                progressBar.ProgressBarClosing -= ProgressBarIsClosing;
                progressBar.Close();
                progressBar.Dispose();
                progressBar = null;
            }
            catch (System.Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "ProgressBarClose");
            }

            // Runs even when closing the form threw, so the instance still leaves activeList.
            try
			{
                lock (lockIt)
                {
                    activeList.Remove(this);
                }
            }
            catch (System.Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "ProgressBarClose/Remove");
            }
        }

        /// <summary>
        /// Called from ResetTopmost; a failing repaint is logged so the loop carries on with the
        /// remaining forms.
        /// </summary>
        private void Refresh()
        {
            try
            {
                progressBar.Refresh();
            }
            catch (System.Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private frmProgressMessage progressBar;
        /// <summary>
        /// Both bounds are set once in the constructor from the normalised creation parameters.
        /// </summary>
        private readonly int min;
        private readonly int max;
    }
}
