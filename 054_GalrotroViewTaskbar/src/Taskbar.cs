/*
 * Implements ITaskBar and ITaskBarProgressBar by routing each call to one of four presenters: jump
 * list, overlay, progress bar and thumbnail. Most entry points first check
 * TaskbarManager.IsPlatformSupported and return quietly when it is false. The progress calls also
 * need ViewHandle to be set, and they always use that stored handle. AdjustThumbnail caches the
 * last service type and state, so the thumbnail buttons are redrawn only when that pair changes.
 * The constructor subscribes the jump list to TaskBarRemoteAccess's static events, so requests
 * arriving through remoting are handled by this instance's jump list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.Taskbar;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Model.TaskBar;

namespace Galrotro.View.Taskbar
{
    using Images = Galrotro.Resources.Images;

    /// <summary>
    /// Taskbar View that acts as wrapper around the 
    /// Microsoft.WindowsAPCodePack Framework.
    /// </summary>
    public class Taskbar : ITaskBar,
                           ITaskBarProgressBar
    {
        #region members

        /// <summary>
        /// Created once in the constructor and never replaced, so every call reaches the same
        /// presenter instances.
        /// </summary>
        private readonly JumpListPresenter jumpList;
        private readonly OverlayPresenter overlay;
        private readonly ProgressbarPresenter progressBar;
        private readonly ThumbnailPresenter thumbNail;

        /// <summary>
        /// Last pair rendered by AdjustThumbnail; starting at the enum default and State.Unknown
        /// means the first call is skipped only if the service reports exactly that pair.
        /// </summary>
        private ServiceType serviceType;
        private State serviceState = State.Unknown;

        /// <summary>
        /// Zero means no window is known yet, and all three progress methods return without doing
        /// anything until it is set.
        /// </summary>
        private IntPtr viewHandle = IntPtr.Zero;

        #endregion

        #region constructor
        /// <summary>
        /// Ctor which initialize Microsofts Taskbar Class.
        /// Specify if the platform is supported for windows 7
        /// use of Progressbar, Thumbnails,
        /// </summary>
        public Taskbar()
        {
            progressBar = new ProgressbarPresenter();
            overlay = new OverlayPresenter();
            jumpList = new JumpListPresenter();
            thumbNail = new ThumbnailPresenter();
            // TaskBarRemoteAccess is addressed through its type, so these are static events shared
            // by every remoting call object.
            TaskBarRemoteAccess.SwitchToFunctionalTab += jumpList.SwitchToJumpListItem;
            TaskBarRemoteAccess.LogMessage += jumpList.LogException;
            // Re-raises the jump list's request through this class's own event; the null check
            // makes it harmless when nobody subscribes.
            jumpList.StartProgram += program => { if (StartProgram != null) StartProgram(program); };
        }

        #endregion

        #region events
        public event Action AdjustJumpList;
        public event Action<ToolStripMenuItem> StartProgram;
        #endregion

        #region property

        /// <summary>
        /// Returns whether the platform has WindowsAPICode support
        /// </summary>
        public bool IsPlatformSupported
        {
            get { return TaskbarManager.IsPlatformSupported; }
        }

        public IBalloonView BalloonView
        {
            get { return overlay.BalloonView; }
        }

        public IntPtr ViewHandle
        {
            get { return viewHandle; }
            // Raises AdjustJumpList on every assignment, even when the value is unchanged or Zero.
            set
            {
                viewHandle = value;
                if (AdjustJumpList != null)
                    AdjustJumpList();
            }
        }
        #endregion
        #region public methods
        /// <summary>
        /// Method to add a thumbnail with balloon overlay.
        /// </summary>
        /// <param name="handle">Current Application Handle</param>
        /// <param name="icon">Thumbnail Icon</param>
        public void AddBalloonThumbnail(IntPtr handle, Icon icon)
        {
            if (!TaskbarManager.IsPlatformSupported)
                return;

            thumbNail.AddBalloonThumbnail(handle, icon);
        }

        /// <summary>
        /// Forwards without checking platform support, as do HideThumbnail and ShowThumbnail.
        /// </summary>
        public void InitializeThumbnail(IntPtr stdHandle, IntPtr advHandle, Image displayImage, String text, IJumpListTool tool)
        {
            thumbNail.InitializeThumbnail(stdHandle, advHandle, displayImage, text, tool);
        }

        public void HideThumbnail()
        {
            thumbNail.HideThumbnail();
        }

        public void ShowThumbnail()
        {
            thumbNail.ShowThumbnail();
        }

        /// <summary>
        /// Add image thumbail toolbar button to indicate to connect
        /// </summary>
        /// <param name="image">the icon to use</param>
        /// <param name="displayText">the tip to show</param>
        public void AddThumbnail(Image image, String displayText)
        {
            if (!TaskbarManager.IsPlatformSupported)
                return;

            thumbNail.AddThumbnail(image, displayText);
        }

        /// <summary>
        /// Add icon thumbail toolbar button to indicate to connect
        /// </summary>
        /// <param name="icon">the icon to use</param>
        /// <param name="displayText">the tip to show</param>
        public void AddThumbnail(Icon icon, String displayText)
        {
            if (!TaskbarManager.IsPlatformSupported)
                return;
            thumbNail.AddThumbnail(icon, displayText);
        }

        /// <summary>
        /// Remove the complete Jumplist.
        /// </summary>
        /// <remarks>
        /// Jumplists are not removed automaticly because this is not expected by the user.
        /// This method is prefered to clean up the jumplist at application exit.
        /// </remarks>
        public void RemoveJumpList()
        {
            if (!TaskbarManager.IsPlatformSupported)
                return;

            jumpList.RemoveJumpList();
        }

        /// <summary>
        /// Generates the jumplist from the given context menu.
        /// </summary>
        /// <param name="contextMenu"></param>
        /// <returns></returns>        
        public bool GenerateJumpList(ToolStrip contextMenu)
        {
            if (!TaskbarManager.IsPlatformSupported)
                return false;

            jumpList.GenerateJumpList(contextMenu);

            return TaskbarManager.IsPlatformSupported;
        }
        #endregion

        #region ITaskbarProgressBar

        /// <summary>
        /// Add a progress bar in the given taskabr thumbnail according to the 
        /// current computed values .
        /// </summary>
        /// <param name="max"></param>
        /// <param name="current"></param>
        public void SetProgressbar(int max, int current)
        {
            // Needs both platform support and a stored handle; the progress bar is always drawn on
            // viewHandle.
            if (!TaskbarManager.IsPlatformSupported || viewHandle == IntPtr.Zero)
                return;

            // Any exception from the taskbar call is swallowed, so progress updates never reach
            // the caller as errors.
            try
            {
                progressBar.SetProgressbar(max, current, viewHandle);
            }
            catch
            {
                //to avoid windows explorer bug (MB 239885)
            }
        }
        /// <summary>
        /// Initilaize of the taskbar thumbnail progress bar.
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="appId"></param>
        public void InitProgressbar(IntPtr handle, int appId)
        {
            if (!TaskbarManager.IsPlatformSupported || viewHandle == IntPtr.Zero)
                return;

            try
            {
                progressBar.InitProgressbar(viewHandle);
            }
            catch
            {
                //to avoid windows explorer bug (MB 239885)		
            }
        }
        /// <summary>
        /// Deinitilaize the taskbar thumbnail progress bar.without 
        /// its state
        /// </summary>
        public void DeinitProgressbar()
        {
            if (!TaskbarManager.IsPlatformSupported || viewHandle == IntPtr.Zero)
                return;

            try
            {
                progressBar.DeinitProgressbar(viewHandle);
            }
            catch
            {
                //to avoid windows explorer bug(MB 239885)		
            }
        }
        #endregion

        #region implenmentation of ITaskbar

        /// <summary>
        /// Set an overlay icon
        /// </summary>
        /// <param name="image"></param>
        public void SetOverlayIcon(Image image)
        {
            overlay.SetOverlayIcon(image);
        }

        /// <summary>
        /// set an overlay icon
        /// </summary>
        /// <param name="icon"></param>
        public void SetOverlayIcon(Icon icon)
        {
            overlay.SetOverlayIcon(icon);
        }

        /// <summary>
        /// Ovelay for the taskabr window to display the operation
        /// interaction to the user
        /// </summary>
        public void IndicateSwitching()
        {
            overlay.IndicateSwitching();
        }

        #endregion

        public ToolStrip JumpListContainer
        {
            get { return jumpList.JumpListContainer; }
            set { jumpList.JumpListContainer = value; }
        }

        /// <summary>
        /// Chooses the thumbnail button icon from the service's state, using item.Text as the
        /// tooltip.
        /// </summary>
        public void AdjustThumbnail(IService service, ToolStripMenuItem item)
        {
            // With no service or no item, the buttons are hidden, showing the not-available image
            // when an item exists; the cached pair is left unchanged.
            if (service == null || item == null)
            {
                if (item != null)
                    AddThumbnail(Images.ThumbnailNotavailableState, item.Text);
                HideThumbnail();
                return;
            }
            // Skips all work when the pair matches the last render, e.g. two calls in a row that
            // both report Connected for the same type.
            if (serviceType == service.ServiceType && serviceState == service.State)
                return;

            // The cache is updated before any branch below, so a Vpn service is recorded too.
            serviceType = service.ServiceType;
            serviceState = service.State;

            // A Vpn service always gets the not-available image and hidden buttons, and
            // item.Visible is not changed.
            if (service.ServiceType == ServiceType.Vpn)
            {
                AddThumbnail(Images.ThumbnailNotavailableState, item.Text);
                HideThumbnail();
                return;
            }
            // Made visible up front; only the default branch hides the item again.
            item.Visible = true;
            switch (service.State)
            {
                case State.Connected:
                    AddThumbnail(Images.ThumbnailConnectedState, item.Text);
                    break;
                case State.Disconnected:
                // Both states use the disconnected image.
                case State.Connectable:
                    AddThumbnail(Images.ThumbnailDisconnectedState, item.Text);
                    break;
                case State.WaitingForNetwork:
                case State.PrepareForDownload:
                    AddThumbnail(Images.ThumbnailOnClickState, item.Text);
                    break;
                // Every other state, such as Unknown, hides the menu item and shows the
                // not-available image.
                default:
                    item.Visible = false;
                    AddThumbnail(Images.ThumbnailNotavailableState, item.Text);
                    break;
            }
        }
    }
}
