/*
 * Builds an options page where the user picks how often updates are checked (monthly, weekly or
 * never) and can ask for an immediate check. The constructor first builds the layout through
 * InitializeComponent, then sets the header and every caption from localized strings, replacing
 * the design-time text. The Updates property maps between the three radio buttons and UpdateMode,
 * and the check button raises CheckUpdatesNow with this control as sender. The IView Visible and
 * Enabled members pass straight through to the control's own properties.
 */
namespace Galrotro.View.Options
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using Galrotro.Base.Contracts;
    using Galrotro.Contracts;
    using Galrotro.Gui.Interfaces.View;

    internal class UpdatesControl : UserControlBase, IUpdatesView
    {
        #region Ctor

        internal UpdatesControl(string image)
            : base(image)
        {
            InitializeComponent();
            // InitControls writes to controls that InitializeComponent creates, so this call must
            // come second or it throws a NullReferenceException.
            InitControls();
        }

        private void InitControls()
        {
            this.OptionsTitle = Resources.Strings.PageUpdatesTitle;
            this.OptionsFirstTitle = Resources.Strings.PageUpdatesSubTitles;

            // iconImage and headerLocation are inherited from UserControlBase, since this class is
            // not partial and does not declare them.
            this.optionsPageHeader.IconImage = this.iconImage;
            this.optionsPageHeader.Title = this.OptionsTitle;
            this.optionsPageHeader.FirstTitle = this.OptionsFirstTitle;
            this.optionsPageHeader.Location = this.headerLocation;

            this.label2.Text = Resources.Strings.PrefUpdateText;
            this.rdMonthly.Text = Resources.Strings.PrefUpdateMonthly;
            this.rdWeekly.Text = Resources.Strings.PrefUpdateWeekly;
            this.rdNever.Text = Resources.Strings.PrefUpdateNever;
            this.btnCheck.Text = Resources.Strings.PageUpdateNow;
        }

        #endregion

        #region Members

        #region IUpdatesView Members

        /// <summary>
        /// Starting with an empty delegate lets btnCheck_Click raise the event without a null
        /// check, even with no subscribers.
        /// </summary>
        public event EventHandler CheckUpdatesNow = delegate { };

        public UpdateMode Updates
        {
            get
            {
                // Monthly is tested first, then Weekly; any other state, including no button
                // checked yet, is reported as Never.
                if (this.rdMonthly.Checked)
                {
                    return UpdateMode.Monthly;
                }

                if (this.rdWeekly.Checked)
                {
                    return UpdateMode.Weekly;
                }

                return UpdateMode.Never;
            }

            set
            {
                UpdateMode updateMode = value;

                // All three buttons share tableLayoutPanel1, so checking one clears the others; a
                // value outside the three cases, such as (UpdateMode)99, throws instead.
                switch (updateMode)
                {
                    case UpdateMode.Monthly:
                        this.rdMonthly.Checked = true;
                        break;
                    case UpdateMode.Weekly:
                        this.rdWeekly.Checked = true;
                        break;
                    case UpdateMode.Never:
                        this.rdNever.Checked = true;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value");
                }
            }
        }

        #endregion

        public void Init()
        {
        }

        #region IView Members

        /// <summary>
        /// These are explicit interface members, so they are reached only through an IView
        /// reference.
        /// </summary>
        bool IView.Visible
        {
            get
            {
                return this.Visible;
            }

            set
            {
                this.Visible = value;
            }
        }

        bool IView.Enabled
        {
            get
            {
                return this.Enabled;
            }

            set
            {
                this.Enabled = value;
            }
        }

        #endregion

        #endregion

        #region Private Methods

        private void btnCheck_Click(object sender, EventArgs e)
        {
            this.CheckUpdatesNow(this, EventArgs.Empty);
        }

        #endregion

        #region Galrotro Auto code

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on a Dispose call, not during finalization, and only
            // if one was created.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Layout is suspended while child controls are added and resumed at the end, so it is
        /// computed once.
        /// </summary>
        private void InitializeComponent()
        {
            this.label2 = new System.Windows.Forms.Label();
            this.rdMonthly = new System.Windows.Forms.RadioButton();
            this.rdWeekly = new System.Windows.Forms.RadioButton();
            this.rdNever = new System.Windows.Forms.RadioButton();
            this.btnCheck = new System.Windows.Forms.Button();
            this.childPanel = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.optionsPageHeader = new Galrotro.View.Options.OptionsPageHeader();
            this.childPanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 100);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(32, 17);
            this.label2.TabIndex = 10;
            this.label2.Text = "???";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // rdMonthly
            // 
            this.rdMonthly.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.rdMonthly.AutoSize = true;
            this.rdMonthly.Location = new System.Drawing.Point(3, 3);
            this.rdMonthly.Name = "rdMonthly";
            this.rdMonthly.Size = new System.Drawing.Size(53, 21);
            this.rdMonthly.TabIndex = 11;
            this.rdMonthly.TabStop = true;
            this.rdMonthly.Text = "???";
            this.rdMonthly.UseVisualStyleBackColor = true;
            // 
            // rdWeekly
            // 
            this.rdWeekly.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.rdWeekly.AutoSize = true;
            this.rdWeekly.Location = new System.Drawing.Point(3, 30);
            this.rdWeekly.Name = "rdWeekly";
            this.rdWeekly.Size = new System.Drawing.Size(53, 21);
            this.rdWeekly.TabIndex = 12;
            this.rdWeekly.Text = "???";
            this.rdWeekly.UseVisualStyleBackColor = true;
            // 
            // rdNever
            // 
            this.rdNever.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.rdNever.AutoSize = true;
            this.rdNever.Location = new System.Drawing.Point(3, 60);
            this.rdNever.Name = "rdNever";
            this.rdNever.Size = new System.Drawing.Size(53, 21);
            this.rdNever.TabIndex = 13;
            this.rdNever.Text = "???";
            this.rdNever.UseVisualStyleBackColor = true;
            // 
            // btnCheck
            // 
            this.btnCheck.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnCheck.AutoSize = true;
            this.btnCheck.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnCheck.Location = new System.Drawing.Point(334, 57);
            this.btnCheck.Name = "btnCheck";
            this.btnCheck.Size = new System.Drawing.Size(42, 27);
            this.btnCheck.TabIndex = 14;
            this.btnCheck.Text = "???";
            this.btnCheck.UseVisualStyleBackColor = true;
            this.btnCheck.Click += new System.EventHandler(this.btnCheck_Click);
            // 
            // childPanel
            // 
            this.childPanel.AutoScroll = true;
            this.childPanel.Controls.Add(this.tableLayoutPanel1);
            this.childPanel.Controls.Add(this.optionsPageHeader);
            this.childPanel.Controls.Add(this.label2);
            this.childPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.childPanel.Location = new System.Drawing.Point(0, 0);
            this.childPanel.Name = "childPanel";
            this.childPanel.Size = new System.Drawing.Size(410, 373);
            this.childPanel.TabIndex = 16;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.rdMonthly, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.rdNever, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.btnCheck, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.rdWeekly, 0, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(16, 134);
            this.tableLayoutPanel1.MinimumSize = new System.Drawing.Size(379, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(379, 87);
            this.tableLayoutPanel1.TabIndex = 16;
            // 
            // optionsPageHeader
            // 
            this.optionsPageHeader.BackColor = System.Drawing.SystemColors.Window;
            this.optionsPageHeader.Location = new System.Drawing.Point(16, 3);
            this.optionsPageHeader.Margin = new System.Windows.Forms.Padding(4);
            this.optionsPageHeader.Name = "optionsPageHeader";
            this.optionsPageHeader.Size = new System.Drawing.Size(379, 80);
            this.optionsPageHeader.TabIndex = 15;
            this.optionsPageHeader.TabStop = false;
            // 
            // UpdatesControl
            // 
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.childPanel);
            this.Name = "UpdatesControl";
            this.Size = new System.Drawing.Size(410, 373);
            this.childPanel.ResumeLayout(false);
            this.childPanel.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton rdMonthly;
        private System.Windows.Forms.RadioButton rdWeekly;
        private System.Windows.Forms.RadioButton rdNever;
        private System.Windows.Forms.Button btnCheck;
        private OptionsPageHeader optionsPageHeader;
        private System.Windows.Forms.Panel childPanel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

        #endregion

        #endregion
    }
}
