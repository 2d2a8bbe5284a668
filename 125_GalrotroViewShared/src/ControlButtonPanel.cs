/*
 * Hosts a right-to-left strip of Close, Cancel and OK buttons chosen by a ControlButtonType flag
 * set, and reports clicks through Clicked with the button's flag value. Setting ControlButtons
 * rebuilds both the strip and the dictionary mapping each flag to its Button. FocussedButton
 * records which button should get focus and is reapplied after every rebuild, so it can be set
 * before the matching button exists.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    public class ControlButtonPanel : UserControl
    {
        public event Action<ControlButtonType> Clicked;

        private readonly Dictionary<ControlButtonType, Button> controlButtonsDictionary;

        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel;

        private ControlButtonType focussedButton;
        private ControlButtonType controlButtons;

        public ControlButtonType ControlButtons
        {
            get
            {
                return this.controlButtons;
            }
            set
            {
                // Skips the rebuild when the flags are unchanged, so reassigning the same value
                // keeps the existing buttons.
                if (this.controlButtons == value)
                {
                    return;
                }

                this.controlButtons = value;

                this.CreateButtons();
            }
        }

        public ControlButtonType FocussedButton
        {
            get
            {
                return this.focussedButton;
            }
            set
            {
                // Stored before focusing so a later CreateButtons can apply it; if that button
                // does not exist yet, SetButtonFocus does nothing.
                this.focussedButton = value;
                this.SetButtonFocus();
            }
        }

        public ControlButtonPanel()
        {
            // Must exist before InitializeComponent, which sets FocussedButton and so looks this
            // dictionary up.
            this.controlButtonsDictionary = new Dictionary<ControlButtonType, Button>();

            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.flowLayoutPanel.SuspendLayout();

            this.flowLayoutPanel.AutoSize = true;
            this.flowLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.flowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flowLayoutPanel.Padding = new System.Windows.Forms.Padding(5);
            this.flowLayoutPanel.Name = "flowLayoutPanel";

            this.Controls.Add(this.flowLayoutPanel);

            this.flowLayoutPanel.ResumeLayout(false);
            this.flowLayoutPanel.PerformLayout();
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;

            this.FocussedButton = ControlButtonType.Ok;
        }

        private void CreateButtons()
        {
            // Both are cleared together so the dictionary never refers to buttons that are no
            // longer in the panel.
            this.flowLayoutPanel.Controls.Clear();
            this.controlButtonsDictionary.Clear();

            // Each flag is tested on its own, so any combination builds; with right-to-left flow
            // the first button added sits rightmost, e.g. Close|Ok shows OK to the left of Close.
            if ((this.controlButtons & ControlButtonType.Close) != ControlButtonType.None)
            {
                this.CreateButton(ControlButtonType.Close, Galrotro.Resources.Strings.ButtonClose);
            }

            if ((this.controlButtons & ControlButtonType.Cancel) != ControlButtonType.None)
            {
                this.CreateButton(ControlButtonType.Cancel, Galrotro.Resources.Strings.ButtonCancel);
            }

            if ((this.controlButtons & ControlButtonType.Ok) != ControlButtonType.None)
            {
                this.CreateButton(ControlButtonType.Ok, Galrotro.Resources.Strings.ButtonOK);
            } 

            this.SetButtonFocus();
        }

        private void CreateButton(ControlButtonType controlButtonType, string text)
        {
            var button = new System.Windows.Forms.Button();
            
            button.AutoSize = true;
            button.BackColor = System.Drawing.SystemColors.Control;
            button.Location = new System.Drawing.Point(181, 3);
            button.Margin = new System.Windows.Forms.Padding(5);
            button.TabIndex = 0;
            button.Text = text;
            button.UseVisualStyleBackColor = false;

            // The lambda captures this call's controlButtonType, so each button reports its own
            // flag.
            button.Click += (sender, e) => this.InvokeClicked(controlButtonType);

            this.flowLayoutPanel.Controls.Add(button);

            // Add throws on a duplicate key; CreateButtons avoids that by clearing first and
            // adding each type at most once.
            this.controlButtonsDictionary.Add(controlButtonType, button);
        }

        private void InvokeClicked(ControlButtonType controlButtonType)
        {
            // The delegate is copied first so a handler removed between the null check and the
            // call cannot cause a null invocation.
            var handler = this.Clicked;

            if (handler != null)
            {
                handler(controlButtonType);
            }
        }

        private void SetButtonFocus()
        {
            Button button;

            // Returns quietly when the focussed type has no button, e.g. FocussedButton Ok while
            // only Close is shown.
            if (!this.controlButtonsDictionary.TryGetValue(this.focussedButton, out button))
            {
                return;
            }

            button.Focus();
        }
    }
}
