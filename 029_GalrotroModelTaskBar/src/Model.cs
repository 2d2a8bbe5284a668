using System;
using Galrotro.Contracts.Adapter;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.Common;
using Galrotro.Platform;

namespace Galrotro.Model.TaskBar
{
	/// <summary>
	/// The main task bar model, defining the interactions with all other models
    /// and adapters in the visualizer (taskbar is an integral part of the
    /// visualizer itself).
	/// </summary>
    public class Model : ITaskbarAdapter, ITaskBarProgressBar, ITaskbarModel
    {
        private ITaskBar taskbar = null;
        private bool isPlatformSupported = false;
        private IBalloonView balloonView = null;
        private INotificationArea notificationArea = null;
        private ITaskBarProgressBar progressBar = null;

        /// <summary>
        /// Create the task bar model.
        /// </summary>
        public Model()
        {
            // The name is read once here and never refreshed, so later changes to
            // TaskBarRemoteAccess are not seen by this instance.
            this.taskbarAssemblyName = TaskBarRemoteAccess.TaskBarAssemblyName;
        }

        #region events
        private EventHandler startProgressbarEvent;
        /// <summary>
        /// Explicit accessors over a private field let the methods below raise the event directly.
        /// This add and remove pair is not synchronised against concurrent subscribers.
        /// </summary>
        public event EventHandler StartProgressbar
        {
            add
            {
                this.startProgressbarEvent += value;
            }
            remove
            {
                this.startProgressbarEvent -= value;
            }
        }
        private EventHandler finishProgressbarEvent;
        public event EventHandler FinishProgressbar
        {
            add
            {
                this.finishProgressbarEvent += value;
            }
            remove
            {
                this.finishProgressbarEvent -= value;
            }
        }
        #endregion events

        #region properties
        /// <summary>
        /// Access to the task bar notification area.
        /// </summary>
        public INotificationArea NotificationArea
        {
            get { return this.notificationArea; }
        }
        /// <summary>
        /// Access to the host application task bar.
        /// </summary>
        public ITaskBar Taskbar
        {
            get { return this.taskbar; }
        }
        /// <summary>
        /// Access to the balloon on the notification area.
        /// </summary>
        public IBalloonView BalloonView
        {
            get { return this.balloonView; }
        }
        /// <summary>
        /// Get the flag if running application platform is supported
        /// new taskbar features.
        /// </summary>
        public bool IsPlatformSupported
        {
            get { return this.isPlatformSupported; }
        }
        /// <summary>
        /// Access to the taskbar progress bar.
        /// </summary>
        public ITaskBarProgressBar ProgressBar
        {
            get { return this.progressBar; }
            set
            {
                // On an unsupported platform the new value is dropped without notice and the
                // getter keeps returning the old one, usually null.
                if (this.isPlatformSupported == true)
                {
                    this.progressBar = value;
                }
            }
        }
        /// <summary>
        /// Initialize the taskbar progress bar.
        /// </summary>
        /// <param name="handle">The visualizer window handle.</param>
        /// <param name="appId">The AppId.</param>
        public void InitProgressbar(IntPtr handle, Int32 appId)
        {
            // The start event is raised before the progress bar is initialised and even on
            // unsupported platforms, so listeners are told progress display begins whether or not
            // the taskbar shows it.
            if (this.startProgressbarEvent != null)
            {
                this.startProgressbarEvent(this, new EventArgs());
            }

            if (this.isPlatformSupported == true)
            {
                // Only the support flag is checked here, so a supported platform with a null
                // progress bar throws, after the start event has already been raised.
                this.progressBar.InitProgressbar(handle, appId);
            }
        }
        /// <summary>
        /// Deinitialize the taskbar progress bar.
        /// </summary>
        public void DeinitProgressbar()
        {
            if (this.isPlatformSupported == true)
            {
                this.progressBar.DeinitProgressbar();
            }
            // The finish event is raised after deinitialisation, so listeners run only once the
            // taskbar progress bar has been released. It mirrors the start event and fires on
            // unsupported platforms too.
            if (this.finishProgressbarEvent != null)
            {
                this.finishProgressbarEvent(this, new EventArgs());
            }
        }
        /// <summary>
        /// Set the current value of the taskbar progress bar.
        /// </summary>
        /// <param name="maxValue">Current progress bar limit.</param>
        /// <param name="currentValue">Current progress bar value.</param>
        public void SetProgressbar(Int32 maxValue, Int32 currentValue)
        {
            // With no support the update is silently dropped. The values are passed on unchecked,
            // so their range is left to the progress bar implementation.
            if (this.isPlatformSupported == true)
            {
                this.progressBar.SetProgressbar(maxValue, currentValue);
            }
        }
        /// <summary>
        /// Get/set the notification overlay model.
        /// </summary>
        public INotificationOverlayArea NotificationModel { get; set; }
        /// <summary>
        /// The name of the assembly managing the task bar, taken on construction.
        /// </summary>
        private readonly string taskbarAssemblyName;

        /// <summary>
        /// The name (*not* the full path) of the assembly managing the task bar progress bar, if any.
        /// </summary>
        public string TaskbarAssemblyName
        {
            get { return taskbarAssemblyName; }
        }
        #endregion properties

        #region methods
        /// <summary>
        /// Initialize the taskbar and all related features.
        /// </summary>
        /// <param name="isSupported">Flag if running application platform are
        /// supported new taskbar features.</param>
        /// <param name="notification">Notification icon area component.</param>
        /// <param name="taskBar">Taskbar management class with some related 
        /// details.</param>
        /// <param name="progressbar">Applicaion Taskbar progressbar.</param>
        /// <param name="balloon">Taskbar balloon control.</param>
        public void InitTaskBarFeatures(Boolean isSupported,
            INotificationArea notification, ITaskBar taskBar,
            ITaskBarProgressBar progressbar, IBalloonView balloon)
        {
            // Calling this again replaces every feature at once, support flag included. Until it
            // is called the flag stays false and every progress call does nothing.
            this.isPlatformSupported = isSupported;
            this.notificationArea = notification;
            this.taskbar = taskBar;
            this.balloonView = balloon;
            // This assignment bypasses the ProgressBar setter, so the given progress bar is stored
            // even when isSupported is false. The forwarding methods still ignore it in that case.
            this.progressBar = progressbar;
        }
        #endregion methods
    }
}
