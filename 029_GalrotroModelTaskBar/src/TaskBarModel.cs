/*
 * Holds the taskbar feature objects and forwards progress-bar calls to a supplied
 * ITaskBarProgressBar, acting as a wrapper around it. Nothing is wired up until
 * InitTaskBarFeatures runs. Until then the platform flag is false, so the progress methods only
 * raise their events and the ProgressBar setter ignores values. InitProgressbar raises
 * StartProgressbar before delegating, while DeinitProgressbar delegates first and raises
 * FinishProgressbar last, so handlers bracket the wrapped bar's lifetime.
 */
using System;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Model.TaskBar
{
    /// <summary>
    /// TaskBarModel provides methods and events for handling taskbar controls.
    /// </summary>
    public class TaskBarModel : ITaskbarAdapter, ITaskBarProgressBar, ITaskbarModel
    {
        private ITaskBar taskbar;
        /// <summary>
        /// Stays false until InitTaskBarFeatures sets it. Every progress-bar forwarding call and
        /// the ProgressBar setter check it.
        /// </summary>
        private bool isPlatformSupported;
        private IBalloonView balloonView;
        private INotificationArea notificationArea;
        private ITaskBarProgressBar progressBar;

        private readonly string taskbarAssemblyName;

        public TaskBarModel()
        {
            // Copied once from TaskBarRemoteAccess so both classes report the same assembly name.
            this.taskbarAssemblyName = TaskBarRemoteAccess.TaskBarAssemblyName;
        }

        /// <summary>
        /// This event is used to start progressbar.
        /// </summary>		
        public event Action StartProgressbar;

        /// <summary>
        /// This event is used to Finish Progressbar
        /// </summary>		
        public event Action FinishProgressbar;

        /// <summary>
        /// Gets Notification Area.
        /// </summary>
        public INotificationArea NotificationArea
        {
            get { return this.notificationArea; }
        }

        /// <summary>
        /// Gets Taskbar.
        /// </summary>
        public ITaskBar Taskbar
        {
            get { return this.taskbar; }
        }

        /// <summary>
        /// Gets Balloon view.
        /// </summary>
        public IBalloonView BalloonView
        {
            get { return this.balloonView; }
        }

        /// <summary>
        /// Gets a boolean value which shows OS feature is supported or not.
        /// </summary>
        public bool IsPlatformSupported
        {
            get { return this.isPlatformSupported; }

        }

        public ITaskBarProgressBar ProgressBar
        {
            get
            {
                return this.progressBar;
            }
            set
            {
                // Values assigned while unsupported are dropped, so setting this before
                // InitTaskBarFeatures has no lasting effect. InitTaskBarFeatures itself stores its
                // progress bar whatever the flag says.
                if (this.isPlatformSupported)
                    this.progressBar = value;
            }
        }

        public void InitProgressbar(IntPtr handle, int appId)
        {
            // Copying the delegate to a local keeps a subscriber that unsubscribes between the
            // null check and the call from causing a null invocation.
            Action handler = this.StartProgressbar;
            if (handler != null)
                handler();
            // The event above fires even on unsupported platforms; only the delegation is skipped.
            if (this.isPlatformSupported)
                this.progressBar.InitProgressbar(handle, appId);
        }

        public void DeinitProgressbar()
        {
            if (this.isPlatformSupported)
                this.progressBar.DeinitProgressbar();
            // Raised after the wrapped bar has been torn down, so handlers run once
            // deinitialisation is done, and on unsupported platforms too.
            Action handler = this.FinishProgressbar;
            if (handler != null)
                handler();
        }

        public void SetProgressbar(int maxValue, int currentValue)
        {
            if (this.isPlatformSupported)
                this.progressBar.SetProgressbar(maxValue, currentValue);
        }

        public INotificationModel NotificationModel { get; set; }

        public string TaskbarAssemblyName
        {
            get { return taskbarAssemblyName; }
        }

        // Setting necessary feature objects.
        public void InitTaskBarFeatures(bool isSupported, INotificationArea notification, ITaskBar taskBar, ITaskBarProgressBar progressbar, IBalloonView balloon)
        {
            // Replaces every feature reference at once; a second call swaps them all, including
            // for null arguments.
            this.isPlatformSupported = isSupported;
            this.notificationArea = notification;
            this.taskbar = taskBar;
            this.balloonView = balloon;
            this.progressBar = progressbar;
        }
    }
}
