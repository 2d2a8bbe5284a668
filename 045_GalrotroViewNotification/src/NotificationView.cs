using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.LogEngine;
using Galrotro.Resources;
using SharedAppearance = Galrotro.View.Shared.Appearance;

namespace Galrotro.View.Notification
{
    /// <summary>
    /// View showing the notification prompt to the user
    /// </summary>
    sealed class NotificationView : GalrotroPrompt, INotificationView
    {
        private static Logger log = LoggerProvider.GetKnownLogger(KnownLoggerType.NabAbc);

        /// <summary>
        /// This field shows label containing text, which is not editable
        /// </summary>
        private RichTextBox label;

        private IMainConnection connection;

        /// <summary>
        /// Raised with true when the Connect button is clicked and with false when the prompt closes.
        /// </summary>
        public event Action<bool> NotificationAction;

        /// <summary>
        /// Get or sets value indicationg if notification view is active
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Constructor NotificationView class
        /// </summary>
        public NotificationView()
        {
            IsActive = false;
            ShowModal = false;
            AutoFadeOut = true;
            InitializeComponent();
        }

        /// <summary>
        /// Method sets the value which represents mobile connect.
        /// </summary>
        /// <param name="mainConnection">represents the value of mobile connect.</param>
        public void MainConnection(IMainConnection mainConnection)
        {
            //refresh connection
            connection = mainConnection;
            // The prompt is shown only for a fully disconnected connection; any other state hides
            // it.
            if ((connection.IsConnected == true) || (connection.State != State.Disconnected))
            {
                Hide();
                return;
            }
            PositionText(mainConnection.ConnectionName);
        }

        /// <summary>
        /// Method replaces text or other placeholder with the given text.
        /// </summary>
        /// <param name="text">Represent the text which user want to add in notification text.</param>
        public void Show(string text)
        {
            //call it first, then set ShowModal
            Visible = false;
            ShowModal = true;
            PositionText(text);
            ShowPrompt();
        }

        private void InitializeComponent()
        {
            RichTextBox richTextBox = new RichTextBox();
            richTextBox.AutoSize = true;
            richTextBox.Font = SharedAppearance.Fonts.Normal;
            richTextBox.Visible = true;
            richTextBox.Multiline = true;
            richTextBox.WordWrap = true;
            richTextBox.BorderStyle = BorderStyle.None;
            richTextBox.ReadOnly = true;
            richTextBox.TabStop = false;
            richTextBox.Dock = DockStyle.Fill;
            richTextBox.BackColor = BackColor;
            label = richTextBox;

            PromptButton b1 = new CommonDialogs.PromptButton(Strings.ConnectButton);
            b1.ClickHandler = OnConnectClicked;
            b1.IsFocusedButton = true;
            b1.IsAcceptButton = true;
            AddButton(b1);
            SetContent(label);

            ClosingHandler = delegate
            {
                Action<bool> action = NotificationAction;
                if (action != null) action(false); 
            };

            SuspendLayout();
            ResumeLayout(false);
        }

        /// <summary>
        /// Makes part of a text in richtextBox bold
        /// </summary>
        /// <param name="from">start character in the text</param>
        /// <param name="to">number of characters to select</param>
        private void MakeBold(int from, int to)
        {
            if (from < 0)
            {
                return;
            }

            if (to < from)
            {
                return;
            }

            try
            {
                label.Font = SharedAppearance.Fonts.Normal;

                // The second argument is a length, not an end index; callers pass text.Length.
                label.Select(from, to);
                // Toggles bold, so a span that is already bold goes back to regular.
                FontStyle fontstyle = label.SelectionFont.Bold ? FontStyle.Regular : FontStyle.Bold;
                var font = new Font(label.SelectionFont, fontstyle);
                label.SelectionFont = font;
            }
            catch (ArgumentOutOfRangeException e)
            {
                log.Log(TraceLevel.Warning, e, "Failed to make font bold");
            }
        }

        /// <summary>
        /// Set the text of the notification view. 
        /// </summary>
        /// <param name="text">Text which should be shown in notification view.</param>
        private void PositionText(string text)
        {
            // Skips reformatting when the text already appears, so repeated calls with the same
            // name keep the bold span.
            if (label.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return;
            }

            var notificationMesssage = String.Format(Strings.NotificationMessage, text);
            label.Font = null;
            label.Text = notificationMesssage;
            // This search is case-sensitive, unlike the check above; a miss yields -1 and MakeBold
            // returns without changing anything.
            MakeBold(label.Text.IndexOf(text), text.Length);
            // Height is recomputed for the current width so the wrapped text fits in the prompt.
            label.Size = label.GetPreferredSize(new Size(label.Width, 0));
        }

        private void OnConnectClicked()
        {
            log.Log(TraceLevel.Verbose,"*UIA* Connect button on notification view clicked!");
            Action<bool> action = NotificationAction;
            if (action != null)
            {
                action(true);
            }
        }

        #region INotificationView Members

        void INotificationView.HidePrompt()
        {
            HidePrompt();
        }

        #endregion
    }

}
