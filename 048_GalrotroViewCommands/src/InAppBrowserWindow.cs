using System;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// The in-app browser: a window that shows the view model's Url and closes when the view model
    /// asks. ShowBrowser runs it on the calling thread until it is closed.
    /// </summary>
    internal sealed class InAppBrowserWindow : Form, IInAppBrowserWindow
    {
        private readonly IInAppBrowserWindowViewModel viewModel;
        private readonly WebBrowser browser;

        public event Action BrowserClosed;

        internal InAppBrowserWindow(IInAppBrowserWindowViewModel viewModel, IManagedToolTipLogicModel managedToolTip)
        {
            this.viewModel = viewModel;
            browser = new WebBrowser { Dock = DockStyle.Fill };
            Controls.Add(browser);
            Text = viewModel.Title;
            Icon = Images.MISALIA_app_icon;
            Size = new Size(1024, 768);
            StartPosition = FormStartPosition.CenterScreen;
            // The window is created on its own thread; the handle must exist before the owner sets
            // the Url from its thread.
            CreateHandle();
            viewModel.UrlChanged += OnUrlChanged;
            viewModel.CloseBrowser += OnCloseBrowser;
        }

        public void ShowBrowser()
        {
            Application.Run(this);
        }

        public void DisposeBrowser()
        {
            browser.Dispose();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            viewModel.UrlChanged -= OnUrlChanged;
            viewModel.CloseBrowser -= OnCloseBrowser;
            base.OnFormClosed(e);
            Action closed = BrowserClosed;
            if (closed != null)
            {
                closed();
            }
        }

        private void OnUrlChanged(string url)
        {
            BeginInvoke((MethodInvoker)(() => browser.Navigate(url)));
        }

        private void OnCloseBrowser()
        {
            BeginInvoke((MethodInvoker)Close);
        }
    }
}
