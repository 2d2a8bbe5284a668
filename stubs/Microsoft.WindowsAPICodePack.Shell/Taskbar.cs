// Stand-in for the Windows API Code Pack's taskbar classes (Microsoft.WindowsAPICodePack.Taskbar in
// Microsoft.WindowsAPICodePack.Shell.dll), written from the callers (054's OverlayPresenter,
// ProgressbarPresenter, ThumbnailPresenter and Taskbar). The Windows 7 taskbar is a host these
// machines lack: this stand-in is that taskbar. It keeps what the code sets (overlay icon, progress
// state and value per window, thumbnail previews, thumbnail toolbar buttons). Window handle IntPtr.Zero is
// the main window.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    public enum TaskbarProgressBarState
    {
        NoProgress = 0,
        Indeterminate = 0x1,
        Normal = 0x2,
        Error = 0x4,
        Paused = 0x8
    }

    /// <summary>
    /// What the taskbar button of one window shows.
    /// </summary>
    public class TaskbarProgress
    {
        public int Value { get; internal set; }
        public int Maximum { get; internal set; }
        public TaskbarProgressBarState State { get; internal set; }
    }

    public class TaskbarManager
    {
        private static TaskbarManager instance;
        private readonly Dictionary<IntPtr, TaskbarProgress> progress = new Dictionary<IntPtr, TaskbarProgress>();

        public static TaskbarManager Instance
        {
            get { return instance ?? (instance = new TaskbarManager()); }
        }

        /// <summary>
        /// The stand-in taskbar is always there.
        /// </summary>
        public static bool IsPlatformSupported
        {
            get { return true; }
        }

        public TabbedThumbnailManager TabbedThumbnail { get; } = new TabbedThumbnailManager();
        public ThumbnailToolBarManager ThumbnailToolBars { get; } = new ThumbnailToolBarManager();
        public Icon OverlayIcon { get; private set; }
        public string OverlayAccessibilityText { get; private set; }

        /// <summary>
        /// A null icon removes the overlay.
        /// </summary>
        public void SetOverlayIcon(Icon icon, string accessibilityText)
        {
            OverlayIcon = icon;
            OverlayAccessibilityText = icon == null ? null : accessibilityText;
        }

        public void SetProgressValue(int currentValue, int maximumValue)
        {
            SetProgressValue(currentValue, maximumValue, IntPtr.Zero);
        }

        /// <summary>
        /// As on Windows, a bar without progress or with indeterminate progress turns normal when
        /// given a value.
        /// </summary>
        public void SetProgressValue(int currentValue, int maximumValue, IntPtr windowHandle)
        {
            TaskbarProgress bar = GetProgress(windowHandle);
            bar.Value = currentValue;
            bar.Maximum = maximumValue;
            if (bar.State == TaskbarProgressBarState.NoProgress || bar.State == TaskbarProgressBarState.Indeterminate)
                bar.State = TaskbarProgressBarState.Normal;
        }

        public void SetProgressState(TaskbarProgressBarState state)
        {
            SetProgressState(state, IntPtr.Zero);
        }

        public void SetProgressState(TaskbarProgressBarState state, IntPtr windowHandle)
        {
            GetProgress(windowHandle).State = state;
        }

        private TaskbarProgress GetProgress(IntPtr windowHandle)
        {
            TaskbarProgress bar;
            if (!progress.TryGetValue(windowHandle, out bar))
                progress.Add(windowHandle, bar = new TaskbarProgress());
            return bar;
        }
    }

    public class TabbedThumbnailEventArgs : EventArgs
    {
        public TabbedThumbnailEventArgs(IntPtr windowHandle)
        {
            WindowHandle = windowHandle;
        }

        public IntPtr WindowHandle { get; private set; }
    }

    /// <summary>
    /// A preview of WindowHandle shown for the window ParentWindowHandle.
    /// </summary>
    public class TabbedThumbnail
    {
        public event EventHandler<TabbedThumbnailEventArgs> TabbedThumbnailActivated;

        public TabbedThumbnail(IntPtr parentWindowHandle, IntPtr windowHandle)
        {
            ParentWindowHandle = parentWindowHandle;
            WindowHandle = windowHandle;
        }

        public IntPtr ParentWindowHandle { get; private set; }
        public IntPtr WindowHandle { get; private set; }

    }

    public class TabbedThumbnailManager
    {
        private readonly Dictionary<IntPtr, TabbedThumbnail> previews = new Dictionary<IntPtr, TabbedThumbnail>();

        public IEnumerable<TabbedThumbnail> Previews
        {
            get { return previews.Values; }
        }

        /// <summary>
        /// A second preview of the same window throws an ArgumentException, as on Windows.
        /// </summary>
        public void AddThumbnailPreview(TabbedThumbnail preview)
        {
            previews.Add(preview.WindowHandle, preview);
        }
    }

    public class ThumbnailButtonClickedEventArgs : EventArgs
    {
        public ThumbnailButtonClickedEventArgs(IntPtr windowHandle, ThumbnailToolBarButton button)
        {
            WindowHandle = windowHandle;
            ThumbnailButton = button;
        }

        public IntPtr WindowHandle { get; private set; }
        public ThumbnailToolBarButton ThumbnailButton { get; private set; }
    }

    public class ThumbnailToolBarButton
    {
        public event EventHandler<ThumbnailButtonClickedEventArgs> Click;

        public ThumbnailToolBarButton(Icon icon, string tooltip)
        {
            Icon = icon;
            Tooltip = tooltip;
            Enabled = true;
            Visible = true;
            IsInteractive = true;
        }

        public Icon Icon { get; set; }
        public string Tooltip { get; set; }
        public bool Enabled { get; set; }
        public bool Visible { get; set; }
        public bool IsInteractive { get; set; }
        public IntPtr WindowHandle { get; internal set; }

    }

    public class ThumbnailToolBarManager
    {
        private readonly Dictionary<IntPtr, ThumbnailToolBarButton[]> buttons = new Dictionary<IntPtr, ThumbnailToolBarButton[]>();

        public IReadOnlyDictionary<IntPtr, ThumbnailToolBarButton[]> Buttons
        {
            get { return buttons; }
        }

        /// <summary>
        /// A window gets its toolbar once; adding again throws an ArgumentException.
        /// </summary>
        public void AddButtons(IntPtr windowHandle, params ThumbnailToolBarButton[] buttons)
        {
            this.buttons.Add(windowHandle, buttons);
            foreach (ThumbnailToolBarButton button in buttons)
                button.WindowHandle = windowHandle;
        }
    }
}
