/*
 * An options page that lets the user tick which named settings are locked, and puts each tick
 * change behind a code of four to eight digits. The owner fills the check list through Lockings
 * and sets LockingCode. Reading Lockings rebuilds the key/checked pairs from the current check
 * marks. When an item's check is about to change, the control either confirms the stored code or
 * asks for a new one, and it can veto the change by restoring the old state. The change-code
 * button opens a dialog and, on OK, raises SaveLockingCode with the new code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;

namespace Galrotro.View.Options
{
    internal class LockingControl : UserControlBase, ILockingView
    {
        private IEnumerable<KeyValuePair<string, bool>> lockings;
        private string lockingCode;
        /// <summary>
        /// Read by the ItemCheck handler; the Lockings setter sets it false only while it refills
        /// the list, so adding pre-checked items triggers no code prompts.
        /// </summary>
        private bool checkCode = true;

        private IContainer components;
        private OptionsPageHeader optionsPageHeader;
        private Panel childPanel;
        private Button btnChangeCode;
        private TextBox txtLockingCode;
        private Label lbLocking;
        private CheckedListBox chkListBoxLocked;
        private TableLayoutPanel tableLayoutPanel1;

        public LockingControl(string image)
            : base(image)
        {
            InitializeComponent();
            InitControls();
            // Starts with no stored code, which leaves the change button disabled as set in
            // InitializeComponent.
            LockingCode = string.Empty;
        }

        private void InitControls()
        {
            OptionsTitle = Strings.PageLockingTitle;
            OptionsFirstTitle = Strings.PageLockingSubTitle;

            optionsPageHeader.IconImage = iconImage;
            optionsPageHeader.Title = OptionsTitle;
            optionsPageHeader.FirstTitle = OptionsFirstTitle;
            optionsPageHeader.Location = headerLocation;

            lbLocking.Text = Strings.LockSettingsEnter;
            btnChangeCode.Text = Strings.LockSettingsChangeCode;

        }

        public event EventHandler<Galrotro.Data.GenericEventArgs<string>> SaveLockingCode;

        /// <summary>
        /// The getter adopts typed text as the code when none is stored and the box holds 4 to 8
        /// characters. For example, with an empty stored code and "1234" typed, it returns "1234"
        /// and marks the code changed. The setter clears the box and only ever enables the change
        /// button, never disables it.
        /// </summary>
        public string LockingCode
        {
            get
            {
                if (string.IsNullOrEmpty(lockingCode) && IsTextOK(txtLockingCode))
                {
                    lockingCode = txtLockingCode.Text;
                    LockingCodeChanged = true;
                }

                return lockingCode;
            }
            set
            {
                this.txtLockingCode.Clear();
                this.lockingCode = value;

                if (!string.IsNullOrEmpty(this.lockingCode))
                {
                    this.btnChangeCode.Enabled = true;
                }
            }
        }

        public bool LockingCodeChanged { get; private set; }

        public IEnumerable<KeyValuePair<string, bool>> Lockings
        {

            get
            {
                // Every read replaces the stored list with a fresh snapshot of the check marks.
                this.lockings = this.GetLockings();

                return this.lockings;
            }
            set
            {
                //no code prompts while the list is being filled
                this.checkCode = false;

                this.lockings = value;
                this.chkListBoxLocked.Items.Clear();

                if (this.lockings != null)
                {
                    foreach (var kv in this.lockings)
                    {
                        this.chkListBoxLocked.Items.Add(kv.Key, kv.Value);
                    }
                }

                // Restores prompting once the list is filled, including when value was null.
                this.checkCode = true;
            }
        }

        public void Init()
        {
        }

        private IEnumerable<KeyValuePair<string, bool>> GetLockings()
        {

            if (this.lockings == null)
            {
                return null;
            }

            // The capacity of 10 is only a starting size; the list grows as needed.
            List<KeyValuePair<string, bool>> kvList = new List<KeyValuePair<string, bool>>(10);

            foreach (var entry in this.lockings)
            {
                // Items were added by their key string, so checking membership by key reflects the
                // user's current ticks.
                kvList.Add(new KeyValuePair<string, bool>(entry.Key, this.chkListBoxLocked.CheckedItems.Contains(entry.Key)));
            }

            return kvList;
        }

        private void btnChangeCode_Click(object sender, EventArgs e)
        {
            // Uses the getter, which may first adopt the typed text; if the result is empty,
            // nothing happens.
            this.ChangeLockingCode(this.LockingCode);
        }

        private void ChangeLockingCode(string lockingCode)
        {
            if (!string.IsNullOrEmpty(lockingCode))
            {
                using (frmChangeLockingCode frm = new frmChangeLockingCode(lockingCode))
                {
                    DialogResult dlgRes = frm.ShowDialog();

                    if (dlgRes == DialogResult.OK)
                    {
                        this.LockingCodeChanged = true;

                        // The setter clears the text box, so the next line puts the code back and
                        // later confirmations match without a prompt.
                        this.LockingCode = frm.LockingCode;

                        this.txtLockingCode.Text = this.LockingCode;

                        if (SaveLockingCode != null)
                        {
                            //trigger save action
                            this.SaveLockingCode.Invoke(this, new Galrotro.Data.GenericEventArgs<string>(this.LockingCode));
                        }
                    }
                }
            }
        }

        private bool IsTextOK(Control textBox)
        {
            return (textBox.Text.Length >= 4 && textBox.Text.Length <= 8);
        }

        private void txtLockingCode_TextChanged(object sender, EventArgs e)
        {
            // Removes surrounding whitespace, for example from pasted text, so the length check in
            // IsTextOK sees only the digits.
            this.txtLockingCode.Text = (this.txtLockingCode.Text.Trim());
        }

        private void txtLockingCode_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Control characters such as backspace pass through; any other non-digit is rejected
            // with a beep.
            if (!Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar))
            {
                System.Media.SystemSounds.Beep.Play();
                e.Handled = true;
            }
        }

        private bool IsLockingCodeSet
        {
            get
            {
                return !string.IsNullOrEmpty(this.lockingCode);
            }
        }

        /// <summary>
        /// ItemCheck fires before the check state changes, so setting e.NewValue back to
        /// e.CurrentValue in the helpers cancels the tick.
        /// </summary>
        private void chkListBoxLocked_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (this.checkCode)
            {
                if (this.IsLockingCodeSet)
                {
                    this.ConfirmLockingCode(e);
                }
                else
                {
                    this.RequestNewLockingCode(e);
                }
            }
        }

        /// <summary>
        /// An empty box prompts for the stored code, and cancelling reverts the tick. Text that
        /// matches the code allows it, and any other text reverts it and shows an error.
        /// </summary>
        private void ConfirmLockingCode(ItemCheckEventArgs e)
        {
            string enteredLockingCode = this.txtLockingCode.Text;

            //no locking code entered => ask
            if (string.IsNullOrEmpty(enteredLockingCode))
            {
                EnterLockingCode dlg = new EnterLockingCode(this.lockingCode);

                DialogResult res = dlg.ShowDialog(this);

                if (res != DialogResult.OK)
                {
                    e.NewValue = e.CurrentValue;
                }

                // Copies the dialog's code into the box even after a cancel, so a later tick can
                // compare against it without prompting.
                this.txtLockingCode.Text = dlg.LockingCode;

                return;
            }
            else if (this.lockingCode.Equals(enteredLockingCode))
            {
                return;
            }

            e.NewValue = e.CurrentValue;

            DisplayMessages.DisplayErrorMessage(Strings.LockingCodeInvalid);

            this.txtLockingCode.Focus();
        }

        /// <summary>
        /// If the box does not hold 4 to 8 characters, asks for a new code. Cancelling or getting
        /// an empty code reverts the tick. Otherwise it stores the code and writes it back into the
        /// box, because the setter cleared it.
        /// </summary>
        private void RequestNewLockingCode(ItemCheckEventArgs e)
        {
            string enteredLockingCode = this.txtLockingCode.Text;

            //no valid locking code entered => ask
            if (!this.IsTextOK(this.txtLockingCode))
            {
                SetLockingCode dlg = new SetLockingCode();

                DialogResult res = dlg.ShowDialog(this);

                if (res != DialogResult.OK)
                {
                    e.NewValue = e.CurrentValue;

                    return;
                }

                enteredLockingCode = dlg.LockingCode;
            }

            //still no locking code entered; ABORT
            if (string.IsNullOrEmpty(enteredLockingCode))
            {
                e.NewValue = e.CurrentValue;

                DisplayMessages.DisplayErrorMessage(Strings.LockingCodeMissing);

                this.txtLockingCode.Focus();
                
                return;
            }

            this.LockingCodeChanged = true;

            this.LockingCode = enteredLockingCode;

            this.txtLockingCode.Text = enteredLockingCode;
        }

        /// <summary>
        /// Disposes the designer's component container before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the header, the check list, the label and a two-column row holding the code box
        /// and the button. The "???" texts are overwritten by InitControls with resource strings.
        /// </summary>
        private void InitializeComponent()
        {
            this.optionsPageHeader = new OptionsPageHeader();
            this.childPanel = new Panel();
            this.chkListBoxLocked = new CheckedListBox();
            this.btnChangeCode = new Button();
            this.txtLockingCode = new TextBox();
            this.lbLocking = new Label();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.childPanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // optionsPageHeader
            // 
            this.optionsPageHeader.BackColor = SystemColors.Window;
            this.optionsPageHeader.Location = new Point(3, 3);
            this.optionsPageHeader.Margin = new Padding(4, 4, 4, 4);
            this.optionsPageHeader.Name = "optionsPageHeader";
            this.optionsPageHeader.Size = new Size(378, 80);
            this.optionsPageHeader.TabIndex = 0;
            this.optionsPageHeader.TabStop = false;
            // 
            // childPanel
            // 
            this.childPanel.AutoScroll = true;
            this.childPanel.Controls.Add(this.tableLayoutPanel1);
            this.childPanel.Controls.Add(this.chkListBoxLocked);
            this.childPanel.Controls.Add(this.lbLocking);
            this.childPanel.Controls.Add(this.optionsPageHeader);
            this.childPanel.Dock = DockStyle.Fill;
            this.childPanel.Location = new Point(0, 0);
            this.childPanel.Name = "childPanel";
            this.childPanel.Size = new Size(410, 539);
            this.childPanel.TabIndex = 1;
            // 
            // chkListBoxLocked
            // 
            this.chkListBoxLocked.CheckOnClick = true;
            this.chkListBoxLocked.FormattingEnabled = true;
            this.chkListBoxLocked.Location = new Point(16, 108);
            this.chkListBoxLocked.Name = "chkListBoxLocked";
            this.chkListBoxLocked.Size = new Size(365, 208);
            this.chkListBoxLocked.TabIndex = 1;
            this.chkListBoxLocked.ItemCheck += new ItemCheckEventHandler(this.chkListBoxLocked_ItemCheck);
            // 
            // btnChangeCode
            // 
            this.btnChangeCode.Anchor = AnchorStyles.Right;
            this.btnChangeCode.AutoSize = true;
            this.btnChangeCode.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnChangeCode.Enabled = false;
            this.btnChangeCode.Location = new Point(322, 3);
            this.btnChangeCode.Name = "btnChangeCode";
            this.btnChangeCode.Size = new Size(42, 27);
            this.btnChangeCode.TabIndex = 3;
            this.btnChangeCode.Text = "???";
            this.btnChangeCode.UseVisualStyleBackColor = true;
            this.btnChangeCode.Click += new EventHandler(this.btnChangeCode_Click);
            // 
            // txtLockingCode
            // 
            this.txtLockingCode.Anchor = AnchorStyles.Left;
            this.txtLockingCode.Location = new Point(3, 5);
            this.txtLockingCode.MaxLength = 8;
            this.txtLockingCode.Name = "txtLockingCode";
            this.txtLockingCode.Size = new Size(141, 22);
            this.txtLockingCode.TabIndex = 2;
            this.txtLockingCode.UseSystemPasswordChar = true;
            this.txtLockingCode.TextChanged += new EventHandler(this.txtLockingCode_TextChanged);
            this.txtLockingCode.KeyPress += new KeyPressEventHandler(this.txtLockingCode_KeyPress);
            // 
            // lbLocking
            // 
            this.lbLocking.BackColor = SystemColors.Control;
            this.lbLocking.BorderStyle = BorderStyle.FixedSingle;
            this.lbLocking.Location = new Point(14, 340);
            this.lbLocking.Name = "lbLocking";
            this.lbLocking.Size = new Size(367, 18);
            this.lbLocking.TabIndex = 6;
            this.lbLocking.Text = "???";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.txtLockingCode, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnChangeCode, 1, 0);
            this.tableLayoutPanel1.Location = new Point(14, 374);
            this.tableLayoutPanel1.MinimumSize = new Size(367, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new Size(367, 33);
            this.tableLayoutPanel1.TabIndex = 7;
            // 
            // LockingControl
            // 
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.childPanel);
            this.Name = "LockingControl";
            this.Size = new Size(410, 539);
            this.childPanel.ResumeLayout(false);
            this.childPanel.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
