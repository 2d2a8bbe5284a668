/*
 * Builds the taskbar view objects once per process and hands them to the model through
 * InitTaskBarFeatures. A static flag means only the first instance creates a Taskbar; any later
 * instance only stores the model and keeps default fields, so IsPlatformSupported reads false
 * there. When the platform is unsupported, the model gets a NotificationIconArea and null taskbar,
 * progress bar and balloon view. Otherwise the same Taskbar object also serves as the progress
 * bar, a BalloonView and a NotificationOverlayArea are created, and an IPC remoting endpoint is
 * opened.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Security.Permissions;
using System.Security.Principal;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Model.TaskBar;

namespace Galrotro.View.Taskbar
{
    using View.Notification;

    [SecurityPermission(SecurityAction.Demand)]
    public class TaskbarPresenter : ITaskbarPresenter
    {
        /// <summary>
        /// Shared by all instances and never reset, so the setup below runs at most once per
        /// process.
        /// </summary>
        private static bool isInvoked;

        //fields
        private readonly ITaskBar taskbar;
        private readonly bool isPlatformSupported;
        private readonly IBalloonView balloonView;
        private readonly INotificationArea notificationArea;
        private ITaskBarProgressBar progressBar;
        private readonly ITaskbarModel model;

        public TaskbarPresenter(ITaskbarModel model)
        {
            this.model = model;
            TaskbarModel = model;

            // Later instances return here with taskbar, progressBar and notificationArea null, so
            // their progress methods do nothing.
            if (isInvoked)
                return;
            isInvoked = true;
            taskbar = new Taskbar();
            isPlatformSupported = taskbar.IsPlatformSupported;
            
            if (!isPlatformSupported)
            {
                taskbar = null;
                progressBar = null;
                balloonView = null;
                notificationArea = new NotificationIconArea(model.NotificationModel);
                // The model is still initialized, with null taskbar features and the icon-based
                // notification area.
                this.model.InitTaskBarFeatures(isPlatformSupported,notificationArea, taskbar, progressBar, balloonView);
                return;
            }
            // Taskbar implements ITaskBarProgressBar, so progress calls go to the same object as
            // the other taskbar features.
            progressBar= taskbar; 
            balloonView = new BalloonView();
            // Reads the Taskbar property, which returns the field assigned above, so this line has
            // to come after the Taskbar is created.
            notificationArea = new NotificationOverlayArea(Taskbar,model.NotificationModel);
            this.model.InitTaskBarFeatures(isPlatformSupported, notificationArea, taskbar, progressBar, balloonView);
            // Opened only on supported platforms, after the model has received its features.
            InitRemoteAccess();
        }

        #region private methods

        /// <summary>
        /// Remote channel for other process of the current user to communicate with this one
        /// </summary>
        private void InitRemoteAccess()
        {
            // Runs once per process because of the isInvoked guard; registering a second channel
            // under the same name would make RegisterChannel throw.
            var properties = new Hashtable();
            properties["portName"] = TaskBarRemoteAccess.RemotingName;
            using (var identity = WindowsIdentity.GetCurrent())
            {
                // The IPC channel's authorizedGroup limits who may connect to the pipe to the
                // account named by the current Windows identity.
                properties["authorizedGroup"] = identity.Name;
            }
            // TypeFilterLevel.Low limits remoting deserialization to the basic type set.
            var serverProvider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Low };
            var channel = new IpcChannel(properties, null, serverProvider);
            ChannelServices.RegisterChannel(channel, false);
            RemotingConfiguration.CustomErrorsMode = CustomErrorsModes.Off;
            RemotingConfiguration.ApplicationName = TaskBarRemoteAccess.Application;
            // SingleCall creates a new TaskBarRemoteAccess for every request, so its events must
            // be static to reach the objects wired in Taskbar's constructor.
            RemotingConfiguration.RegisterWellKnownServiceType(
                typeof (TaskBarRemoteAccess), TaskBarRemoteAccess.Interface,
                WellKnownObjectMode.SingleCall);
        }

        #endregion

        #region properties

        /// <summary>
        /// Returns the current notification area view
        /// </summary>
        public INotificationArea NotificationArea
        {
            get { return notificationArea; }
        }

        /// <summary>
        /// Returns the taskbar of the view
        /// </summary>
        public ITaskBar Taskbar
        {
            get { return taskbar; }
        }

        /// <summary>
        /// Returns the balloon overlay of the view
        /// </summary>
        public IBalloonView BalloonView
        {
            get { return balloonView; }
        }

        public bool IsPlatformSupported
        {
            get { return isPlatformSupported; }
        }

        public ITaskBarProgressBar ProgressBar
        {
            get { return progressBar; }
            // Assignments are ignored when the platform is unsupported, so progressBar stays null
            // there.
            set
            {
                if (isPlatformSupported)
                    progressBar = value;
            }
        }
        

        #endregion

        #region public methods

        public void InitProgressbar(IntPtr handle, int appId)
        {
            // Forwards handle and appId; Taskbar ignores both and uses its own ViewHandle.
            if (isPlatformSupported)
                progressBar.InitProgressbar(handle, appId);

        }

        /// <summary>
        /// Set the values of the progress bar
        /// </summary>
        /// <param name="maxValue"></param>
        /// <param name="currentValue"></param>
        public void SetProgressbar(int maxValue, int currentValue)
        {
            if (isPlatformSupported)
                progressBar.SetProgressbar(maxValue, currentValue);
        }

        public ITaskbarModel TaskbarModel { get; set; }

        #endregion
    }
}
