using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.LogEngine;

namespace Galrotro.CommonDialogs
{
    /// <summary>
    /// Base of the application's dialogs: the row of dialog buttons along the right edge,
    /// keeping the dialog on the screen, and making all open dialogs invisible while a message
    /// box or error report must not be covered by them.
    /// </summary>
    public class DialogFormBase : Form
    {
        protected static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.CommonDialogs);

        private const int MinimumButtonWidth = 75;
        private const int ButtonSpacing = 6;
        private const int ButtonTextPadding = 16;

        /// <summary>
        /// Guarded by itself: the dialogs created and not yet disposed, and the ones SetInvisible
        /// made invisible with the opacity each had.
        /// </summary>
        private static readonly List<DialogFormBase> openDialogs = new List<DialogFormBase>();
        private static readonly Dictionary<DialogFormBase, double> invisibleDialogs = new Dictionary<DialogFormBase, double>();

        private List<Button> dialogButtons = new List<Button>();

        /// <summary>
        /// The OK and Cancel buttons every dialog has; the dialogs place them, caption them and
        /// handle their clicks. Cancel closes a modal dialog with DialogResult.Cancel, unless the
        /// dialog's own click handler sets another result.
        /// </summary>
        protected Button btnOK;
        protected Button btnCancel;

        public DialogFormBase()
        {
            btnOK = new Button { Name = "btnOK", Size = new Size(75, 23), Text = Galrotro.Resources.Strings.ButtonOK, UseVisualStyleBackColor = true };
            btnCancel = new Button { Name = "btnCancel", Size = new Size(75, 23), Text = Galrotro.Resources.Strings.ButtonCancel, UseVisualStyleBackColor = true, DialogResult = DialogResult.Cancel };
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            lock (openDialogs)
            {
                openDialogs.Add(this);
            }
            Disposed += (sender, e) =>
            {
                lock (openDialogs)
                {
                    openDialogs.Remove(this);
                    invisibleDialogs.Remove(this);
                }
            };
        }

        /// <summary>
        /// The margin between the dialog's edge and its content and buttons.
        /// </summary>
        protected int ButtonDistance
        {
            get { return 24; }
        }

        /// <summary>
        /// Makes every shown dialog invisible (a modal one stays open) until SetVisible.
        /// </summary>
        public static void SetInvisible()
        {
            foreach (DialogFormBase dialog in Snapshot())
            {
                dialog.RunOnOwnThread(() =>
                {
                    if (!dialog.Visible || dialog.Opacity == 0)
                    {
                        return;
                    }
                    lock (openDialogs)
                    {
                        invisibleDialogs[dialog] = dialog.Opacity;
                    }
                    dialog.Opacity = 0;
                });
            }
        }

        /// <summary>
        /// Makes the dialogs that SetInvisible hid visible again.
        /// </summary>
        public static void SetVisible()
        {
            Dictionary<DialogFormBase, double> hidden;
            lock (openDialogs)
            {
                hidden = new Dictionary<DialogFormBase, double>(invisibleDialogs);
                invisibleDialogs.Clear();
            }
            foreach (KeyValuePair<DialogFormBase, double> entry in hidden)
            {
                DialogFormBase dialog = entry.Key;
                double opacity = entry.Value;
                dialog.RunOnOwnThread(() => dialog.Opacity = opacity);
            }
        }

        /// <summary>
        /// Shows the dialog's buttons and lays them out along its right edge, at the height the dialog
        /// gives them, the first one rightmost, all as wide as the widest text needs; a later text or
        /// size change lays them out again.
        /// </summary>
        protected void ConfigureButtons(List<Button> buttons)
        {
            dialogButtons = buttons;
            foreach (Button button in buttons)
            {
                button.Visible = true;
                button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                button.TextChanged += (sender, e) => PositionDialogButtons();
            }
            Resize += (sender, e) => PositionDialogButtons();
            PositionDialogButtons();
        }

        /// <summary>
        /// Moves the dialog into the working area of its screen where it reaches past it.
        /// </summary>
        protected void EnsureFormInDesktopBounds()
        {
            Rectangle area = Screen.FromControl(this).WorkingArea;
            int left = Math.Max(area.Left, Math.Min(Left, area.Right - Width));
            int top = Math.Max(area.Top, Math.Min(Top, area.Bottom - Height));
            Location = new Point(left, top);
        }

        private void PositionDialogButtons()
        {
            int width = MinimumButtonWidth;
            foreach (Button button in dialogButtons)
            {
                width = Math.Max(width, TextRenderer.MeasureText(button.Text, button.Font).Width + ButtonTextPadding);
            }

            int right = ClientSize.Width - ButtonDistance;
            foreach (Button button in dialogButtons)
            {
                button.Width = width;
                button.Left = right - width;
                right = button.Left - ButtonSpacing;
            }
        }

        private static List<DialogFormBase> Snapshot()
        {
            lock (openDialogs)
            {
                return new List<DialogFormBase>(openDialogs);
            }
        }

        /// <summary>
        /// Runs the action on the thread that owns the dialog's window; a dialog without a window
        /// is not shown, so nothing runs.
        /// </summary>
        private void RunOnOwnThread(MethodInvoker action)
        {
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }
            if (InvokeRequired)
            {
                Invoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
