/*
 * Form that hosts a WebBrowser showing Url. It navigates when the form loads, on F5, and on
 * LaunchHotspotFinder when asked to. ViewClosingDisabled decides whether a close attempt is
 * cancelled, and LauncherClosed is raised on every attempt, cancelled or not. HideHotspotFinder
 * only hides the form and removes its taskbar entry, while LeaveHotspotFinder really closes it. A
 * display-settings subscription made in the constructor recomputes the browser and client sizes
 * until OnClosed removes it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Galrotro.Base.Win32;
using Galrotro.Base.Win32.Messages;
using Galrotro.Contracts.View;
using Galrotro.Resources;

namespace Galrotro.View.AdvancedView
{
    internal sealed class GlobalWiFiLaunchView : GlobalWiFi, IGlobalWiFiLaunchView
    {
        #region Fields
        private WebBrowser browser;
        #endregion

        #region Events
        public event EventHandler LauncherClosed;
        #endregion

        #region Behavior
        public GlobalWiFiLaunchView(string uri)
        {
            Url = uri;
            ViewClosingDisabled = false;
            ClientWidth = 1024;
            ClientHeight = 699;
            // Must follow the ClientWidth and ClientHeight assignments, because Initialize sizes
            // the browser from them.
            Initialize();
            Header = StringsResolverProxy.GetString(Strings.GlobalWiFiHeaderManage);
            Icon = Images.WLAN;
            ShowInTaskbar = true;
            ShowIcon = false;
            // SystemEvents is static and keeps this form referenced until OnClosed detaches the
            // handler.
            SystemEvents.DisplaySettingsChanged += OnResolutionChanged;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            //F5 changes the browsers default behavior...
            if (e.KeyCode == Keys.F5)
            {
                // Suppressing the key stops the browser's own F5 handling; the form navigates to
                // Url again instead.
                e.SuppressKeyPress = true;
                NavigateToCurrentUri();
                return;
            }
            base.OnKeyDown(e);
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // Marking the request handled stops default help processing, so only the
            // hotspot-finder topic is shown.
            hevent.Handled = true;
            ShowHelpContent(QualaliaHelpTopics.GlobalWiFiHotspotFinder);
        }

        protected override void OnLoad(EventArgs e)
        {
            NavigateToCurrentUri();
            base.OnLoad(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            SystemEvents.DisplaySettingsChanged -= OnResolutionChanged;
            base.OnClosed(e);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // LeaveHotspotFinder clears ViewClosingDisabled before calling Close, so its close
            // goes through while other close attempts follow the flag.
            e.Cancel = ViewClosingDisabled;
            base.OnClosing(e);
            if (LauncherClosed != null)
            {
                // The CancelEventArgs is passed as is, so subscribers can read Cancel to tell
                // whether the form really closes.
                LauncherClosed(this, e);
            }
        }

        private void OnResolutionChanged(object sender, EventArgs e)
        {
            NewClientSize();
        }
        #endregion

        #region Contracts implementation
        public string Url
        {
            get;
            set;
        }

        public void LaunchHotspotFinder(bool navigate)
        {
            ShowInTaskbar = true;
            RestoreLauncher(navigate);
        }

        public void LeaveHotspotFinder()
        {
            ViewClosingDisabled = false;
            Close();
        }

        public void HideHotspotFinder()
        {
            ShowInTaskbar = false;
            Hide();
        }
        #endregion

        #region 'private' Helpers
        /// <summary>
        /// The result only reports whether Url is non-empty, not whether navigation worked. For
        /// example, Url "abc" throws UriFormatException, a modal error view shows "abc: " plus the
        /// exception message with the form text as title, and the method still returns true.
        /// </summary>
        private bool NavigateToCurrentUri()
        {
            try
            {
                if (!string.IsNullOrEmpty(Url))
                {
                    browser.Navigate(new Uri(Url));
                }
                return !string.IsNullOrEmpty(Url);
            }
            catch (UriFormatException uriFormatException)
            {
                using (var uriErrorView = new GlobalWiFiErrorView(string.Format("{0}: {1}", Url, uriFormatException.Message), Text))
                {
                    uriErrorView.ShowView(this);
                }
                return !string.IsNullOrEmpty(Url);
            }
        }

        /// <summary>
        /// When navigate is true and Url is empty, the window is left as it is and is not restored.
        /// </summary>
        private void RestoreLauncher(bool navigate = true)
        {
            //HotspotFinder cannot be shown through Owner because it is docked through OOB. Hence it needs to be restored manually...
            if (navigate && (!NavigateToCurrentUri()))
            {
                return;
            }
            //SetForegroundWindow can not be used for bringing window to foreground
            //http://msdn.microsoft.com/en-us/library/windows/desktop/ms633539%28v=vs.85%29.aspx
            TopMost = true;
            User32Dll.CliSendMessageW(Handle, (uint)QualaliaMessages.WM_SYSCOMMAND, new IntPtr(QualaliaSysCommands.SC_RESTORE), IntPtr.Zero);
            TopMost = false;
        }

        protected override Size NewClientSize()
        {
            Size size = base.NewClientSize();
            // A scrollbar width is reserved only when the content height exceeds the height from
            // the base. Example: base returns 1024×600 and ClientHeight is 699, so with a 17-pixel
            // scrollbar the browser becomes 1007×699 and the client area 1024×600.
            int width = ClientHeight <= size.Height ? 0 : SystemInformation.VerticalScrollBarWidth;
            browser.Size = new Size(size.Width - width, ClientHeight);
            ClientSize = new Size(size.Width, size.Height);
            return size;
        }

        protected override bool DecideOnAutoScrolling()
        {
            // Scrolling is needed only when the content height is larger than the visible client
            // height.
            return ClientHeight > ClientSize.Height;
        }

        private void Initialize()
        {
            SuspendLayout();
            browser = new WebBrowser
            {
                Dock = DockStyle.Fill,
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                Name = "browser",
                AutoSize = true,
                AllowNavigation = true,
                Location = new Point(0, 0),
                Size = new Size(ClientWidth, ClientHeight),
                ScrollBarsEnabled = true,
                ScriptErrorsSuppressed = true,
                AllowWebBrowserDrop = false,
                WebBrowserShortcutsEnabled = false,
                IsWebBrowserContextMenuEnabled = true
            };
            // Called after the browser exists, because NewClientSize resizes it.
            NewClientSize();
            //continue commonly ...
            AutoScroll = true;
            // Clearing first leaves the browser as the only child control.
            Controls.Clear();
            Controls.Add(browser);
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            MaximizeBox = false;
            MinimizeBox = true;
            //Only the parent should be listed in taskbar (due to multiple instances of Manage Hotspot dialog...)
            ShowInTaskbar = false;
            // The window is centered only when the content needs scrolling; otherwise the
            // inherited start position is kept.
            StartPosition = DecideOnAutoScrolling() ? FormStartPosition.CenterScreen : StartPosition;
            Name = "GlobalWiFiBrowserView";
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
