/*
 * Drives the Windows taskbar progress indicator for one window handle through TaskbarManager.
 * SetProgressbar shows a determinate value, InitProgressbar switches to the indeterminate state,
 * and DeinitProgressbar fills the bar to 100 and starts a 500 ms timer whose tick clears it. While
 * that timer exists it works as a lock: SetProgressbar ignores updates, so a late value cannot
 * overwrite the finishing display. currentView keeps the last handle passed in so the timer
 * callback knows which window to clear.
 */
using System;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.Taskbar;

namespace Galrotro.View.Taskbar
{
    public class ProgressbarPresenter
    {
        /// <summary>
        /// Percentage scale used for the full bar and for the counter in OnProgressConnect.
        /// </summary>
        private const int MaxValue = 100;
        private const int IncrementValue = 10;
        /// <summary>
        /// Step counter read and advanced only by OnProgressConnect.
        /// </summary>
        private int currentValue;

        private Timer progressTimer;

        private IntPtr currentView;

        public ProgressbarPresenter()
        {
            progressTimer = null;
            currentView = IntPtr.Zero;
        }

        /// <summary>
        /// Initilaizes an active progress bar with the particular values 
        /// </summary>
        /// <param name="max">Max defines 100 Percentage</param>
        /// <param name="current">Current State of the progress</param>
        public void SetProgressbar(int max, int current, IntPtr view)
        {
            // A clearing timer is pending after DeinitProgressbar, so new values are dropped until
            // OnProgressFinished nulls the field.
            if (progressTimer != null)
                return;

            currentView = view;
            TaskbarManager.Instance.SetProgressValue(current, max, view);
        }

        /// <summary>
        /// Activation of the progress bar with state init.
        /// </summary>
        public void InitProgressbar(IntPtr view)
        {
            currentView = view;
            TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.Indeterminate, view);
        }

        public void DeinitProgressbar(IntPtr view)
        {
            currentView = view;
            // Shows a completely full bar (100 of 100) before the delayed clear.
            TaskbarManager.Instance.SetProgressValue(MaxValue, MaxValue, view);

            // Tears down any earlier timer so at most one timer is alive and ticking.
            if (progressTimer != null)
            {
                progressTimer.Enabled = false;
                progressTimer.Tick -= OnProgressConnect;
                progressTimer.Dispose();
                progressTimer = null;
            }

            progressTimer = new Timer();
            // The full bar stays visible for half a second before OnProgressFinished removes it.
            progressTimer.Interval = 500;
            progressTimer.Tick += OnProgressFinished;
            progressTimer.Enabled = true;
        }

        private void OnProgressFinished(object sender, EventArgs e)
        {
            try
            {
                // One-shot timer: it is stopped and disposed on the first tick, and nulling the
                // field lets SetProgressbar take values again.
                if (progressTimer != null)
                {
                    progressTimer.Enabled = false;
                    progressTimer.Tick -= OnProgressFinished;
                    progressTimer.Dispose();
                    progressTimer = null;
                }

                // With no recorded handle, the handle-less overloads act on the application's main
                // window instead.
                if (currentView != IntPtr.Zero)
                {
                    // Resets the value to 0 of 0, then sets NoProgress to hide the indicator.
                    TaskbarManager.Instance.SetProgressValue(0, 0, currentView);
                    TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.NoProgress, currentView);
                }
                else
                {
                    TaskbarManager.Instance.SetProgressValue(0, 0);
                    TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.NoProgress);
                }
            }
            catch
            {
                //not to cause a trace file.
            }
        }

        /// <summary>
        /// Cycles the bar in steps of 10: from 100 the counter becomes 110, which the check below
        /// wraps to 0 on the next tick, giving 0, 10, …, 100, 0.
        /// </summary>
        private void OnProgressConnect(object sender, EventArgs e)
        {
            try
            {
                if (progressTimer == null)
                    return;

                if (currentValue > MaxValue)
                    currentValue = 0;

                // Writes the value to the default window and, if one is recorded, also to
                // currentView.
                TaskbarManager.Instance.SetProgressValue(currentValue, MaxValue);
                if (currentView != IntPtr.Zero)
                    TaskbarManager.Instance.SetProgressValue(currentValue, MaxValue, currentView);

                currentValue += IncrementValue;
            }
            catch
            {
                //not to cause a trace file.
            }
        }
    }
}
