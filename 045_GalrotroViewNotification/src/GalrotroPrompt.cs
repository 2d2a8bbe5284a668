/*
 * Shows a borderless, auto-sized pop-up prompt with a caption bar, an optional heading, a content
 * row, a row of check boxes and a row of buttons, placed at the bottom-right of the screen's
 * working area. Callers fill it through the Add and Set methods before showing it. Once shown, one
 * timer raises opacity from zero to full, and a second timer then waits 7 seconds of mouse
 * inactivity before the first timer lowers opacity back to zero. At zero, the default button's
 * handler runs and the prompt hides. Any mouse entry or hover over the form or its child controls
 * cancels the fade and restores full opacity.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Galrotro.Common;
using Galrotro.View.Shared;
using Action = Galrotro.Common.Action;

namespace Galrotro.View.Notification
{
    public class GalrotroPrompt : Form
    {
        /// <summary>
        /// Opacity change per fading tick, 1/300, so a full fade takes 300 ticks of the 10 ms
        /// fading timer.
        /// </summary>
        private const double TransitionStep = 0.0033333333333333333333333333333333d;
        private const double OpacityCapacity = 1d;

        private IContainer components;
        private CaptionBarControl captionBarControl1;
        private TableLayoutPanel tableLayoutPanel;
        private Label labelHeading;
        private FlowLayoutPanel flowLayoutPanelButtons;
        private TableLayoutPanel tableLayoutPanelCheckBoxes;
        private Timer timerFading;
        private Timer timerInactivity;

        /// <summary>
        /// When true, each fading tick lowers opacity toward zero; when false, each tick raises it
        /// toward full.
        /// </summary>
        private bool fadeIn;

        public event EventHandler CloseBoxClicked
        {
            add { captionBarControl1.OnCloseBoxClicked += value; }
            remove { captionBarControl1.OnCloseBoxClicked -= value; }
        }

        public Action DefaultHandler { get; set; }

        public GalrotroPrompt()
        {
            InitializeComponent();
            // Full opacity here is overridden in OnShown, which starts the visible prompt at zero.
            Opacity = OpacityCapacity;
            if (DesignMode) return;
            BackColor = Appearance.BackColor;
            RightToLeft = CultureInfo.CurrentCulture.TextInfo.IsRightToLeft ? RightToLeft.Yes : RightToLeft.No;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            tableLayoutPanel = new TableLayoutPanel();
            captionBarControl1 = new CaptionBarControl();
            labelHeading = new Label();
            flowLayoutPanelButtons = new FlowLayoutPanel();
            tableLayoutPanelCheckBoxes = new TableLayoutPanel();
            timerFading = new Timer(components);
            timerInactivity = new Timer(components);
            tableLayoutPanel.SuspendLayout();
            SuspendLayout();
            //
            // tableLayoutPanel
            //
            tableLayoutPanel.AutoSize = true;
            tableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel.BackColor = Color.White;
            tableLayoutPanel.ColumnCount = 1;
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel.Controls.Add(captionBarControl1, 0, 0);
            tableLayoutPanel.Controls.Add(labelHeading, 0, 1);
            tableLayoutPanel.Controls.Add(flowLayoutPanelButtons, 0, 4);
            tableLayoutPanel.Controls.Add(tableLayoutPanelCheckBoxes, 0, 3);
            tableLayoutPanel.Dock = DockStyle.Fill;
            tableLayoutPanel.Location = new Point(0, 0);
            tableLayoutPanel.MaximumSize = new Size(229, 0);
            tableLayoutPanel.Name = "tableLayoutPanel";
            tableLayoutPanel.RowCount = 5;
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.Size = new Size(229, 100);
            tableLayoutPanel.TabIndex = 1;
            //
            // captionBarControl1
            //
            captionBarControl1.BackColor = Color.FromArgb(233, 0, 0);
            captionBarControl1.Dock = DockStyle.Fill;
            captionBarControl1.Location = new Point(0, 0);
            captionBarControl1.Margin = new Padding(0);
            captionBarControl1.Name = "captionBarControl1";
            captionBarControl1.Size = new Size(229, 25);
            captionBarControl1.TabIndex = 0;
            //
            // labelHeading
            //
            labelHeading.AutoSize = true;
            labelHeading.Font = new Font("Galrotro Rg", 10F, FontStyle.Bold);
            labelHeading.Location = new Point(3, 35);
            labelHeading.Margin = new Padding(3, 10, 3, 10);
            labelHeading.Name = "labelHeading";
            labelHeading.Size = new Size(0, 15);
            labelHeading.TabIndex = 1;
            //
            // flowLayoutPanelButtons
            //
            flowLayoutPanelButtons.AutoSize = true;
            flowLayoutPanelButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            flowLayoutPanelButtons.Dock = DockStyle.Fill;
            flowLayoutPanelButtons.FlowDirection = FlowDirection.RightToLeft;
            flowLayoutPanelButtons.Location = new Point(0, 66);
            flowLayoutPanelButtons.Margin = new Padding(0);
            flowLayoutPanelButtons.Name = "flowLayoutPanelButtons";
            flowLayoutPanelButtons.Size = new Size(229, 34);
            flowLayoutPanelButtons.TabIndex = 2;
            //
            // tableLayoutPanelCheckBoxes
            //
            tableLayoutPanelCheckBoxes.AutoSize = true;
            tableLayoutPanelCheckBoxes.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanelCheckBoxes.ColumnCount = 2;
            tableLayoutPanelCheckBoxes.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelCheckBoxes.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelCheckBoxes.Dock = DockStyle.Fill;
            tableLayoutPanelCheckBoxes.Location = new Point(3, 63);
            tableLayoutPanelCheckBoxes.MaximumSize = new Size(229, 0);
            tableLayoutPanelCheckBoxes.Name = "tableLayoutPanelCheckBoxes";
            tableLayoutPanelCheckBoxes.RowCount = 1;
            tableLayoutPanelCheckBoxes.RowStyles.Add(new RowStyle());
            tableLayoutPanelCheckBoxes.Size = new Size(223, 1);
            tableLayoutPanelCheckBoxes.TabIndex = 3;
            //
            // timerFading
            //
            timerFading.Interval = 10;
            timerFading.Tick += timerFading_Tick;
            //
            // timerInactivity
            //
            timerInactivity.Interval = 7000;
            timerInactivity.Tick += timerInactivity_Tick;
            //
            // GalrotroPrompt
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            BackColor = Color.DarkKhaki;
            ClientSize = new Size(229, 100);
            Controls.Add(tableLayoutPanel);
            FormBorderStyle = FormBorderStyle.None;
            Name = "GalrotroPrompt";
            ShowInTaskbar = false;
            Text = "GalrotroPrompt";
            tableLayoutPanel.ResumeLayout(false);
            tableLayoutPanel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Reverses the caller's array in place, because the button panel flows right to left;
        /// buttons then appear left to right in the order given.
        /// </summary>
        public void AddButtons(PromptButton[] button)
        {
            Array.Reverse(button);
            foreach (PromptButton btn in button)
                AddButton(btn);
        }

        public void AddButton(PromptButton template)
        {
            var btn = new GalrotroPromptButton();
            btn.Font = Appearance.Fonts.Small;
            btn.Size = new Size(91, 20);
            // Strips every ampersand, so mnemonic markers in the template text are not shown.
            btn.Text = template.Text.Replace("&", string.Empty);
            btn.Click += (sender, e) => template.ClickHandler();
            flowLayoutPanelButtons.Controls.Add(btn);
            if (template.IsFocusedButton)
                btn.Focus();
            // If several templates are marked default, the last one added sets the handler that
            // the fade-out runs.
            if (template.IsDefaultButton)
                DefaultHandler = template.ClickHandler;
        }

        public void AddCheckBox(PromptCheckBox template)
        {
            //+ New row in CheckBoxes tab_layout

            var checkBox = new CheckBox();
            checkBox.Anchor = AnchorStyles.Left;
            checkBox.AutoSize = true;
            checkBox.Checked = template.Checked;
            checkBox.Margin = new Padding(3);
            checkBox.Text = string.Empty;
            checkBox.CheckedChanged += (sender, e) => template.CheckedChangedHandler(checkBox.Checked);

            var label = new Label();
            label.Anchor = AnchorStyles.Left;
            label.AutoSize = true;
            label.Font = Appearance.Fonts.Small;
            label.Margin = new Padding(3);
            label.Text = template.Text;
            // Clicking the text toggles the box, which also fires the template's CheckedChanged
            // handler.
            label.Click += (sender, e) => checkBox.Checked = !checkBox.Checked;

            //Add checkBox and label in the new row

            tableLayoutPanelCheckBoxes.RowCount += 1;
            var heightPercents = new RowStyle(SizeType.AutoSize);
            tableLayoutPanelCheckBoxes.RowStyles.Add(heightPercents);
            // The panel starts with RowCount 1, so the first call raises it to 2 and fills row 1.
            // Each later call appends one row below.
            tableLayoutPanelCheckBoxes.Controls.Add(checkBox, 0, tableLayoutPanelCheckBoxes.RowCount - 1);
            tableLayoutPanelCheckBoxes.Controls.Add(label, 1, tableLayoutPanelCheckBoxes.RowCount - 1);
        }

        public void SetHeading(string heading)
        {
            labelHeading.Text = heading;
        }

        public void SetMessage(string message)
        {
            var label = new Label();
            label.Anchor = AnchorStyles.Left;
            label.AutoSize = true;
            label.Font = Appearance.Fonts.Small;
            label.Margin = new Padding(3);
            label.Text = message;

            SetContent(label);
        }

        public void SetContent(Control control)
        {
            // Row 2 of the main layout lies between the heading and the check boxes.
            tableLayoutPanel.Controls.Add(control, 0, 2);
        }

        public void HidePrompt()
        {
            // Stopping both timers keeps a hidden prompt from resuming a fade or later running
            // DefaultHandler.
            timerFading.Enabled = timerInactivity.Enabled = false;
            Hide();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Opacity = OpacityCapacity - OpacityCapacity;
            fadeIn = false;
            timerFading.Interval = 10;
            timerFading.Enabled = true;
            // Hooks every child control recursively, so moving the mouse onto a label or button
            // counts as over the prompt. Only controls present at this moment are hooked.
            AttachToMouseEvents(this);
            labelHeading.Visible = !string.IsNullOrEmpty(labelHeading.Text);
            // Runs last, after the heading's visibility is set, so the position uses the final
            // size.
            PositionPrompt();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            MouseCaptured();
        }

        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
            MouseCaptured();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            MouseLost();
        }

        protected virtual void MouseLost()
        {
            timerInactivity.Enabled = true;
        }

        protected virtual void MouseCaptured()
        {
            // Toggling TopMost on and then off raises the prompt above other windows without
            // leaving it permanently topmost.
            TopMost = true;
            // Cancels both a pending inactivity countdown and a fade in progress, in either
            // direction.
            timerFading.Enabled = timerInactivity.Enabled = false;
            Opacity = OpacityCapacity;
            TopMost = false;
        }

        /// <summary>
        /// A height of 0 in MaximumSize leaves height unlimited, so only the width is capped on
        /// both layout panels.
        /// </summary>
        protected virtual void SetMaximalWidth(int maxWidth)
        {
            tableLayoutPanel.MaximumSize = tableLayoutPanelCheckBoxes.MaximumSize = new Size(maxWidth, 0);
            Width = maxWidth;
        }

        private void timerFading_Tick(object sender, EventArgs e)
        {
            if (fadeIn)
            {
                if (Opacity > OpacityCapacity - OpacityCapacity)
                {
                    double opacity = Opacity - TransitionStep;
                    if (opacity < OpacityCapacity - OpacityCapacity)
                        opacity = OpacityCapacity - OpacityCapacity;
                    Opacity = opacity;
                }
                else
                {
                    // Stopping the timer first ensures DefaultHandler runs only once per fade-out.
                    timerFading.Enabled = false;
                    if (DefaultHandler != null)
                        DefaultHandler();
                    HidePrompt();
                }
            }
            else
            {
                if (Opacity < OpacityCapacity)
                {
                    double opacity = Opacity + TransitionStep;
                    if (opacity > OpacityCapacity)
                        opacity = OpacityCapacity;
                    Opacity = opacity;
                }
                else
                {
                    // Full opacity has been reached, so the 7-second inactivity countdown begins.
                    timerInactivity.Enabled = true;
                    timerFading.Enabled = false;
                }
            }
        }

        /// <summary>
        /// After 7 seconds with no mouse activity, the fading timer restarts in the
        /// opacity-lowering direction.
        /// </summary>
        private void timerInactivity_Tick(object sender, EventArgs e)
        {
            timerInactivity.Enabled = false;
            timerFading.Enabled = true;
            fadeIn = true;
        }

        private void AttachToMouseEvents(Control control)
        {
            control.MouseEnter += (sender, e) => MouseCaptured();
            control.MouseHover += (sender, e) => MouseCaptured();
            control.MouseLeave += (sender, e) => MouseLost();
            foreach (object obj in control.Controls)
            {
                if (obj is Control)
                {
                    var child = obj as Control;
                    AttachToMouseEvents(child);
                }
            }
        }

        private void PositionPrompt()
        {
            Screen workScreen = Screen.FromControl(this);
            Rectangle workingArea = workScreen.WorkingArea;
            // Places the prompt 5 pixels in from the right and bottom edges. For example, a
            // working area ending at 1920 by 1040 with a 229 by 100 prompt gives x = 1686 and y =
            // 935.
            int x = workingArea.Right - Size.Width - 5;
            int y = workingArea.Bottom - Size.Height - 5;
            Location = new Point(x, y);
        }
    }
}
