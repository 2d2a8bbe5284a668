/*
 * Shows messaging content in a flyout that holds a web browser control. A null or empty message
 * hides the flyout, a URI is navigated to, and otherwise the content string is loaded as the
 * document text. The browser keeps a fixed height and follows the control's width on resize.
 */
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.Messaging
{
    internal sealed class MessagingView : Flyout, IUserControl, IMessagingView
    {
        private const int DefaultViewWidth = 605;
        private const int DefaultViewHeight = 128;

        private WebBrowser browser;

        internal MessagingView()
        {
            InitializeComponent();
            FlyoutContent = browser;
        }

        public void Init()
        {
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            browser = new WebBrowser
                          {
                              ScrollBarsEnabled = false,
                              Size = new Size(DefaultViewWidth, DefaultViewHeight)
                          };

            Text = Strings.Messages;
            BackColor = Color.FromArgb(0, 100, 198);
            Controls.Add(browser);

            ResumeLayout(false);
            PerformLayout();
        }

        public UserControl UserControl
        {
            get { return this; }
        }

        public void DisplayMessaging(IMessagingObject messagingObject)
        {
            // A message counts as empty only when it has no content and is not a URI; either flag
            // alone is enough to show it.
            if (   (messagingObject == null)
                || (! messagingObject.HasContent && ! messagingObject.IsUri))
            {
                IsFlyOutOpen = false;
                Visible = false;
                return;
            }

            // A browser that is being or has been disposed is left alone, and the view's
            // visibility is not changed either.
            if (    browser.Disposing
                 || browser.IsDisposed)
            {
                return;
            }

            Visible = true;
            // IsUri takes priority over Content when both are set.
            if (messagingObject.IsUri)
            {
                browser.Navigate(messagingObject.Uri);
            }
            else
            {
                browser.DocumentText = messagingObject.Content;
            }
        }

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);

            // Guards against a resize that arrives before the browser has been created.
            if (browser == null)
            {
                return;
            }

            browser.Size = new Size(Width, DefaultViewHeight);
        }

        bool IView.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }
    }
}
