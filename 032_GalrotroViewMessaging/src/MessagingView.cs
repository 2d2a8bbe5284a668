/*
 * A flyout panel hosts a WebBrowser that shows a messaging object, either by navigating to its Uri
 * or by rendering its Content as HTML. With no object, or one with neither content nor a Uri, it
 * closes the flyout and hides itself instead. Resizing widens the browser to the view's width at
 * the default height.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Messaging
{
    internal sealed partial class MessagingView : Flyout, IMessagingView
    {
        public MessagingView()
        {
            // The browser must be created here before it can be assigned as the flyout's content
            // on the next line.
            InitializeComponent();
            FlyoutContent = browser;
        }

        public void Init() { }

        void InitializeComponent()
        {
            SuspendLayout();
            browser = new WebBrowser
                          {
                              ScrollBarsEnabled = false,
                              Size = new Size(DefaultViewWidth, DefaultViewHeight)
                          };
            Text = Strings.Messages;
            BackColor = Color.FromArgb(0, 0x64, 0xC6);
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
            if (messagingObject == null)
            {
                IsFlyOutOpen = false;
                Visible = false;
                return;
            }

            if (!messagingObject.HasContent && !messagingObject.IsUri)
            {
                IsFlyOutOpen = false;
                Visible = false;
                return;
            }

            Visible = true;
            // When an object has both a Uri and content, the Uri wins and the content is ignored.
            if (messagingObject.IsUri)
                browser.Navigate(messagingObject.Uri);
            else
                browser.DocumentText = messagingObject.Content;
        }
        
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Resizes that arrive before InitializeComponent has created the browser are skipped.
            if (browser == null)
                return;
            browser.Size = new Size(Width, DefaultViewHeight);
        }
        
        #region Implementation of IView

        bool IView.Visible
        {
            get { return Visible; }
            set { Visible = value;}
        }

        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }
        
        #endregion
    }
}
