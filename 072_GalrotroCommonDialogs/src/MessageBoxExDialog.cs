using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Galrotro.CommonDialogs
{
    /// <summary>
    /// The product's message box: a modal dialog with caption, icon, text, an optional "don't
    /// show again" check box and the added buttons in the order added. Show returns the Value of
    /// the pressed button; Escape or closing the window gives the Value of the (last) button
    /// flagged IsCancelButton, or an empty string when there is none.
    /// </summary>
    public class MessageBoxEx
    {
        private const int Pad = 12;
        private static readonly Regex UrlPattern = new Regex(@"(https?://|www\.)[^\s<>""]*[^\s<>"".,;:!?)]", RegexOptions.IgnoreCase);

        private readonly List<MessageBoxExButton> buttons = new List<MessageBoxExButton>();
        private readonly string caption;
        private readonly string text;
        private readonly Font font;
        private readonly MessageBoxIcon icon;
        private readonly Action<string> linkClicked;
        private bool topMost;
        private Form form;

        internal MessageBoxEx(string caption, string text, Font font, MessageBoxIcon icon, bool topMost, Action<string> linkClicked)
        {
            this.caption = caption;
            this.text = text ?? string.Empty;
            this.font = font;
            this.icon = icon;
            this.topMost = topMost;
            this.linkClicked = linkClicked;
        }

        /// <summary>
        /// Shown in place of the icon given at creation.
        /// </summary>
        public Icon CustomIcon { get; set; }

        public bool AllowSaveResponse { get; set; }

        public string SaveResponseText { get; set; }

        /// <summary>
        /// State of the "don't show again" box when the dialog closed.
        /// </summary>
        public bool IsChecked { get; private set; }

        /// <summary>
        /// Also applies to the dialog while it is open.
        /// </summary>
        public bool TopMost
        {
            get { return topMost; }
            set
            {
                topMost = value;
                if (form != null)
                {
                    form.TopMost = value;
                }
            }
        }

        public void AddButton(MessageBoxExButton button)
        {
            buttons.Add(button);
        }

        /// <summary>
        /// Adds the standard buttons of a MessageBoxButtons set, labelled with the texts given to
        /// DisplayMessages.SetCallerData, returning the MessageBoxExResult names.
        /// </summary>
        public void AddButtons(MessageBoxButtons set)
        {
            switch (set)
            {
                case MessageBoxButtons.OKCancel:
                    AddStandardButton(DisplayMessages.ButtonOK, MessageBoxExResult.Ok, false);
                    AddStandardButton(DisplayMessages.ButtonCancel, MessageBoxExResult.Cancel, true);
                    break;
                case MessageBoxButtons.AbortRetryIgnore:
                    AddStandardButton(null, MessageBoxExResult.Abort, true);
                    AddStandardButton(DisplayMessages.ButtonRetry, MessageBoxExResult.Retry, false);
                    AddStandardButton(DisplayMessages.ButtonIgnore, MessageBoxExResult.Ignore, false);
                    break;
                case MessageBoxButtons.YesNoCancel:
                    AddStandardButton(DisplayMessages.ButtonYes, MessageBoxExResult.Yes, false);
                    AddStandardButton(DisplayMessages.ButtonNo, MessageBoxExResult.No, false);
                    AddStandardButton(DisplayMessages.ButtonCancel, MessageBoxExResult.Cancel, true);
                    break;
                case MessageBoxButtons.YesNo:
                    AddStandardButton(DisplayMessages.ButtonYes, MessageBoxExResult.Yes, false);
                    AddStandardButton(DisplayMessages.ButtonNo, MessageBoxExResult.No, true);
                    break;
                case MessageBoxButtons.RetryCancel:
                    AddStandardButton(DisplayMessages.ButtonRetry, MessageBoxExResult.Retry, false);
                    AddStandardButton(DisplayMessages.ButtonCancel, MessageBoxExResult.Cancel, true);
                    break;
                default:
                    AddStandardButton(DisplayMessages.ButtonOK, MessageBoxExResult.Ok, true);
                    break;
            }
        }

        private void AddStandardButton(string label, string value, bool isCancelButton)
        {
            AddButton(new MessageBoxExButton(string.IsNullOrEmpty(label) ? value : label, isCancelButton, value));
        }

        public string Show()
        {
            return Show(null);
        }

        /// <summary>
        /// Modal; blocks until a button is pressed or the window is closed.
        /// </summary>
        public string Show(IWin32Window owner)
        {
            string result = string.Empty;
            // The form installs the window's synchronization context on this thread, which Mono keeps there once
            // the box is gone (the core shows its messages on pool threads): it is put back as it was.
            System.Threading.SynchronizationContext context = System.Threading.SynchronizationContext.Current;
            using (form = new Form())
            {
                // Diagnostic's form dump knows the box by these two names.
                form.Name = "MessageBoxExForm";
                form.Text = caption;
                if (font != null)
                {
                    form.Font = font;
                }
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.MaximizeBox = false;
                form.MinimizeBox = false;
                form.ShowInTaskbar = false;
                form.TopMost = topMost;
                form.StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;

                int left = Pad;
                int contentHeight = 0;
                Icon shownIcon = CustomIcon ?? GetSystemIcon(icon);
                if (shownIcon != null)
                {
                    form.Controls.Add(new PictureBox { Name = "pictureBoxIcon", Image = shownIcon.ToBitmap(), SizeMode = PictureBoxSizeMode.StretchImage, Bounds = new Rectangle(Pad, Pad, 32, 32) });
                    left += 32 + Pad;
                    contentHeight = 32;
                }

                LinkLabel label = CreateMessageLabel(form.Font);
                label.Location = new Point(left, Pad);
                form.Controls.Add(label);
                contentHeight = Math.Max(contentHeight, label.Height);
                int width = label.Right + Pad;
                int y = Pad + contentHeight + Pad;

                CheckBox checkBox = null;
                if (AllowSaveResponse)
                {
                    checkBox = new CheckBox { Name = "checkBoxSaveResponse", Text = SaveResponseText, AutoSize = true, Location = new Point(Pad, y), TabIndex = buttons.Count };
                    form.Controls.Add(checkBox);
                    width = Math.Max(width, checkBox.Right + Pad);
                    y += checkBox.PreferredSize.Height + Pad / 2;
                }

                int buttonHeight = Math.Max(23, form.Font.Height + 10);
                List<Button> shownButtons = new List<Button>();
                int buttonsWidth = 0;
                foreach (MessageBoxExButton exButton in buttons)
                {
                    MessageBoxExButton pressed = exButton;
                    Button button = new Button { Name = "button" + shownButtons.Count, Text = exButton.Text, Tag = exButton.Value, TabIndex = shownButtons.Count, UseVisualStyleBackColor = true };
                    button.Size = new Size(Math.Max(75, TextRenderer.MeasureText(exButton.Text ?? string.Empty, form.Font).Width + 24), buttonHeight);
                    button.Click += delegate
                    {
                        result = pressed.Value;
                        form.DialogResult = DialogResult.OK;
                    };
                    if (exButton.IsCancelButton)
                    {
                        form.CancelButton = button;
                    }
                    buttonsWidth += button.Width + (shownButtons.Count > 0 ? 6 : 0);
                    shownButtons.Add(button);
                }
                width = Math.Max(width, buttonsWidth + 2 * Pad);
                int x = width - Pad - buttonsWidth;
                foreach (Button button in shownButtons)
                {
                    button.Location = new Point(x, y);
                    x += button.Width + 6;
                    form.Controls.Add(button);
                }
                form.ClientSize = new Size(width, y + buttonHeight + Pad);
                if (shownButtons.Count > 0)
                {
                    form.ActiveControl = shownButtons[0];
                }

                foreach (MessageBoxExButton exButton in buttons)
                {
                    if (exButton.IsCancelButton)
                    {
                        result = exButton.Value;
                    }
                }
                form.ShowDialog(owner);
                IsChecked = checkBox != null && checkBox.Checked;
            }
            form = null;
            System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            return result;
        }

        /// <summary>
        /// The text wraps at half the screen width; web addresses become links when a link
        /// handler was given.
        /// </summary>
        private LinkLabel CreateMessageLabel(Font labelFont)
        {
            LinkLabel label = new LinkLabel { Name = "rtbMessage", AutoSize = false, TabStop = false, TabIndex = buttons.Count + 1 };
            StringBuilder shown = new StringBuilder();
            List<LinkLabel.Link> links = new List<LinkLabel.Link>();
            foreach (IMessageChunk chunk in SplitText(text))
            {
                if (chunk is UrlChunk && linkClicked != null)
                {
                    links.Add(new LinkLabel.Link(shown.Length, chunk.Content.Length, chunk.Content));
                }
                shown.Append(chunk.Content);
            }
            label.Text = shown.ToString();
            label.Links.Clear();
            foreach (LinkLabel.Link link in links)
            {
                label.Links.Add(link);
            }
            label.LinkClicked += (sender, e) => linkClicked((string)e.Link.LinkData);
            int maxWidth = Math.Max(300, Screen.PrimaryScreen.WorkingArea.Width / 2);
            Size size = TextRenderer.MeasureText(label.Text, labelFont, new Size(maxWidth, Screen.PrimaryScreen.WorkingArea.Height), TextFormatFlags.WordBreak);
            label.Size = new Size(size.Width + 4, size.Height + 4);
            return label;
        }

        private static List<IMessageChunk> SplitText(string message)
        {
            List<IMessageChunk> chunks = new List<IMessageChunk>();
            int last = 0;
            foreach (Match match in UrlPattern.Matches(message))
            {
                if (match.Index > last)
                {
                    chunks.Add(new TextChunk(message.Substring(last, match.Index - last)));
                }
                chunks.Add(new UrlChunk(match.Value));
                last = match.Index + match.Length;
            }
            if (last < message.Length)
            {
                chunks.Add(new TextChunk(message.Substring(last)));
            }
            return chunks;
        }

        private static Icon GetSystemIcon(MessageBoxIcon messageBoxIcon)
        {
            switch (messageBoxIcon)
            {
                case MessageBoxIcon.Error:
                    return SystemIcons.Error;
                case MessageBoxIcon.Question:
                    return SystemIcons.Question;
                case MessageBoxIcon.Warning:
                    return SystemIcons.Warning;
                case MessageBoxIcon.Information:
                    return SystemIcons.Information;
                default:
                    return null;
            }
        }
    }
}
