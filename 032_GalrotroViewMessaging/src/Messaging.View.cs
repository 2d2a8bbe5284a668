/*
 * Shows a messaging object inside a flyout that hosts a WebBrowser. DisplayMessaging closes and
 * hides the flyout when there is nothing to show. Otherwise it loads either a web address or raw
 * HTML. Resizing keeps the browser at the flyout's width.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Resources;
using Galrotro.View.Shared;
using Galrotro.Contracts.View;
using Galrotro.Contracts.Model;

namespace Galrotro.View.Messaging
{
    internal sealed class View : Flyout, IView
    {
        private WebBrowser browser;

        public View()
        {
            InitializeComponent();
            // InitializeComponent must run first because it creates the browser that becomes the
            // flyout content.
            FlyoutContent = browser;
        }
          
        public void Init()
        {
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            browser = new WebBrowser { ScrollBarsEnabled = false, Size = new Size(DefaultWidth, DefaultHeight) };
            Text = Strings.Messages;
            BackColor = Color.FromArgb(0, 0x64, 0xc6);

            Controls.Add(browser);
            ResumeLayout(false);
            PerformLayout();
        }

        #region IView implementation
        public UserControl UserControl => this;

        public void DisplayMessaging(IMessagingObject messagingObject)
        {
            if (messagingObject == null)
            {
                IsFlyOutOpen = false;
                Visible = false;
                return;
            }
            // A non-null object that has neither content nor a Uri is handled the same as null.
            if (!messagingObject.HasContent && !messagingObject.IsUri)
            {
                IsFlyOutOpen = false;
                Visible = false;
                return;
            }

            Visible = true;
            // IsUri takes precedence, so an object with both a Uri and content navigates to the
            // Uri.
            if (messagingObject.IsUri)
            {
                // Uri is the web address here; Content is raw HTML below.
                browser.Navigate(messagingObject.Uri);
            }
            else
            {
                browser.DocumentText = messagingObject.Content;
            }
        }
        #endregion IView implementation

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (browser == null)
                return; // still initializing
            // Width follows the flyout, while height stays fixed at DefaultHeight.
            browser.Size = new Size(Width, DefaultHeight);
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
