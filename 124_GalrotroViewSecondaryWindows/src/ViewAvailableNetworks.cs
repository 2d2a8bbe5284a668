/*
 * Shows a list of mobile networks and lets the user pick one. The constructor copies the networks
 * and configures the grid; on Load, UpdateData builds one row per network in list order, so each
 * row index equals its list index. Clicking the current row's Connect button cell, or pressing
 * Enter, stores the matching network in SelectedNetwork, sets DialogResult to OK and hides the
 * form. Rows whose button cell uses the Flat style cannot be chosen. Help requests raise
 * HelpShouldBeDisplayed with this form as the argument.
 */
using System.Collections.Generic;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Resources;

namespace Galrotro.View.SecondaryWindows
{
    using System;
    using System.Windows.Forms;
    using CommonDialogs;
    using LogEngine;

    public class ViewAvailableNetworks : DialogFormBase
    {
        /// <summary>
        /// The grid rows are indexed in step with this list, and the selection handlers read from
        /// it by row index.
        /// </summary>
        private readonly List<IGuiMobileNetwork> networks;

        private System.ComponentModel.IContainer components = null;
        private DataGridView dataGridView1;
        private DataGridViewButtonColumn dataGridViewButtonColumn1;
        private DataGridViewTextBoxColumn Oid;
        private DataGridViewTextBoxColumn Operator;
        private DataGridViewTextBoxColumn Type;
        private DataGridViewTextBoxColumn Status;
        private DataGridViewButtonColumn Connect;

        public event Action<Form> HelpShouldBeDisplayed;

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewAvailableNetworks"/> class.
        /// </summary>
        /// <param name="mobileNetworks">The mobile networks to display.</param>
        public ViewAvailableNetworks(IEnumerable<IGuiMobileNetwork> mobileNetworks)
        {
            InitializeComponent();
            // Copied once, so which networks are listed is fixed at construction.
            networks = new List<IGuiMobileNetwork>(mobileNetworks);

            Text = Strings.ViewAvailableConnTitle;
            btnCancel.Visible = false;
            KeyPreview = true;

            dataGridView1.RowHeadersVisible = false;
            dataGridView1.BorderStyle = BorderStyle.None;
            dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridView1.ShowEditingIcon = false;
            dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

            // Columns are addressed by position in their AddRange order: 0 is the hidden Oid, 1
            // Operator, 2 Type, 3 Status and 4 Connect. Reordering that list would mislabel these
            // columns.
            dataGridView1.Columns[1].HeaderText = Strings.StringOperator;
            dataGridView1.Columns[2].HeaderText = Strings.StringType;
            dataGridView1.Columns[3].HeaderText = Strings.StringStatus;
            dataGridView1.Columns[4].HeaderText = Strings.ButtonSelect;

            dataGridView1.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dataGridView1.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            // Status alone takes the leftover width; the other visible columns size to their
            // content.
            dataGridView1.Columns[3].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridView1.Columns[4].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            // Every batch of added rows triggers a form width recalculation.
            dataGridView1.RowsAdded += dataGridView1_RowsAdded;
            HelpRequested += OnHelpRequested;
        }

        /// <summary>
        /// Updates the data.
        /// </summary>
        public void UpdateData()
        {
            using (new Tracer())
            {
                try
                {
                    // Clearing first makes repeated calls replace the rows rather than append to
                    // them.
                    dataGridView1.Rows.Clear();
                    foreach (IGuiMobileNetwork network in networks)
                    {
                        // The value order matches the column order: OperatorId goes to the hidden
                        // Oid column and ButtonText becomes the Connect button's label.
                        this.dataGridView1.Rows.Add(
                        new object[]
                        {
                            network.OperatorId,
                            network.Name,
                            network.Bearer,
                            network.Status,
                            network.ButtonText
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Errors are reported rather than thrown, and a failure partway through leaves
                    // the rows already added.
                    DisplayMessages.ReportError(ex);
                }
            }
        }

        /// <summary>
        /// Handles the Load event of the form.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void frmViewAvailableConnections_Load(object sender, EventArgs e)
        {
            using (new Tracer())
            {
                try
                {
                    // UpdateData handles its own errors, so this catch only sees failures outside
                    // that method.
                    UpdateData();
                }
                catch (Exception ex)
                {
                    DisplayMessages.ReportError(ex);
                }
            }
        }

        /// <summary>
        /// Handles the CellContentClick event of the dataGridView1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.DataGridViewCellEventArgs"/> instance containing the event data.</param>
        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            using (Tracer t = new Tracer())
            {
                try
                {
                    t.WriteTraceLine("Row=" + e.RowIndex + "; Col=" + e.ColumnIndex);
                    // RowIndex is -1 for the header row, so header clicks are ignored.
                    if (e.RowIndex > -1)
                    {
                        // The Connect cell of the clicked row is fetched whatever column was
                        // clicked. The CurrentCell check then requires that cell to be current, so
                        // clicks on other cells do nothing.
                        DataGridViewButtonCell cell = (DataGridViewButtonCell)dataGridView1.Rows[e.RowIndex].Cells[Connect.Name];
                        if (cell.FlatStyle != FlatStyle.Flat && dataGridView1.CurrentCell == cell)
                        {
                            // This relies on the row-to-list index match that UpdateData sets up.
                            SelectedNetwork = networks[e.RowIndex];
                            t.WriteTraceLine("ConnectTo={0}; Name={1}; RAT={2}", SelectedNetwork.OperatorId, SelectedNetwork.Name, SelectedNetwork.Bearer);
                            DialogResult = DialogResult.OK;
                            Hide();
                        }
                    }
                }
                catch (Exception ee)
                {
                    // Failures such as a bad cast are only written to the trace; the form stays
                    // open with no selection.
                    t.WriteErrorLine(ee.ToString());
                }
            }
        }

        private void dataGridView1_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only Enter is handled, and nothing happens when no row is current.
            if (e.KeyChar != (char)(int)Keys.Enter) return;
            if (dataGridView1.CurrentRow == null) return;
            using (Tracer t = new Tracer())
            {
                int rowIndex = dataGridView1.CurrentRow.Index - 1;
                try
                {
                    DataGridViewButtonCell cell = (DataGridViewButtonCell)dataGridView1.Rows[rowIndex].Cells[Connect.Name];
                    // A Flat-style button cell cannot be selected; any other style proceeds to the
                    // selection.
                    if (cell.FlatStyle != FlatStyle.Flat)
                    {
                        t.WriteTraceLine("Row=" + rowIndex);
                        SelectedNetwork = networks[rowIndex];
                        t.WriteTraceLine("ConnectTo={0}; Name={1}; RAT={2}", SelectedNetwork.OperatorId, SelectedNetwork.Name, SelectedNetwork.Bearer);
                        DialogResult = DialogResult.OK;
                        Hide();
                    }
                }
                catch (Exception ee)
                {
                    t.WriteErrorLine(ee.ToString());
                }
            }
        }

        /// <summary>
        /// Stays null until a row is chosen, and is set in the same step as DialogResult OK.
        /// </summary>
        public IGuiMobileNetwork SelectedNetwork { get; private set; }

        private void dataGridView1_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // Sums each column's preferred all-cells width, then grows the form by the difference
            // from the grid's current width plus 25. For example, preferred 400 with a grid width
            // of 422 gives Width += 3, and preferred 350 shrinks the form by 47.
            int preferred = 0;
            foreach (DataGridViewColumn column in dataGridView1.Columns)
            {
                int width = column.GetPreferredWidth(DataGridViewAutoSizeColumnMode.AllCells, false);
                preferred += width;
            }
            Width += (preferred - (dataGridView1.Width) + 25);
        }

        private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Raised only when a handler is attached, passing this form.
            if (HelpShouldBeDisplayed != null)
                HelpShouldBeDisplayed(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the grid, columns and form layout. The constructor runs afterwards and overrides
        /// header texts, sizing modes, border and row header settings, so its values win wherever
        /// both set the same property.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle columnHeadersStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle operatorStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle typeStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle statusStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle connectStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle buttonColumnStyle = new DataGridViewCellStyle();
            this.dataGridView1 = new DataGridView();
            this.Oid = new DataGridViewTextBoxColumn();
            this.Operator = new DataGridViewTextBoxColumn();
            this.Type = new DataGridViewTextBoxColumn();
            this.Status = new DataGridViewTextBoxColumn();
            this.Connect = new DataGridViewButtonColumn();
            this.dataGridViewButtonColumn1 = new DataGridViewButtonColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.ImeMode = ImeMode.NoControl;
            this.btnOK.Location = new System.Drawing.Point(303, 63);
            this.btnOK.Size = new System.Drawing.Size(70, 23);
            // 
            // btnCancel
            // 
            this.btnCancel.FlatStyle = FlatStyle.System;
            this.btnCancel.ImeMode = ImeMode.NoControl;
            this.btnCancel.Location = new System.Drawing.Point(256, 63);
            this.btnCancel.Size = new System.Drawing.Size(70, 23);
            this.btnCancel.Text = "???";
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
            columnHeadersStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            columnHeadersStyle.BackColor = System.Drawing.SystemColors.Control;
            columnHeadersStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            columnHeadersStyle.ForeColor = System.Drawing.Color.FromArgb(102, 102, 102);
            columnHeadersStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            columnHeadersStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            columnHeadersStyle.WrapMode = DataGridViewTriState.True;
            this.dataGridView1.ColumnHeadersDefaultCellStyle = columnHeadersStyle;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
            this.Oid,
            this.Operator,
            this.Type,
            this.Status,
            this.Connect});
            this.dataGridView1.Dock = DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 0);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowTemplate.Height = 26;
            this.dataGridView1.Size = new System.Drawing.Size(422, 215);
            this.dataGridView1.TabIndex = 2;
            this.dataGridView1.KeyPress += new KeyPressEventHandler(this.dataGridView1_KeyPress);
            this.dataGridView1.CellContentClick += new DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            // 
            // Oid
            // 
            this.Oid.HeaderText = "???";
            this.Oid.Name = "Oid";
            this.Oid.ReadOnly = true;
            this.Oid.Visible = false;
            // 
            // Operator
            // 
            operatorStyle.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Operator.DefaultCellStyle = operatorStyle;
            this.Operator.HeaderText = "???";
            this.Operator.Name = "Operator";
            this.Operator.ReadOnly = true;
            // 
            // Type
            // 
            typeStyle.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Type.DefaultCellStyle = typeStyle;
            this.Type.FillWeight = 30F;
            this.Type.HeaderText = "???";
            this.Type.Name = "Type";
            this.Type.ReadOnly = true;
            this.Type.Width = 30;
            // 
            // Status
            // 
            statusStyle.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Status.DefaultCellStyle = statusStyle;
            this.Status.FillWeight = 55F;
            this.Status.HeaderText = "???";
            this.Status.Name = "Status";
            this.Status.ReadOnly = true;
            this.Status.Width = 55;
            // 
            // Connect
            // 
            connectStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            connectStyle.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Connect.DefaultCellStyle = connectStyle;
            this.Connect.FillWeight = 70F;
            this.Connect.HeaderText = "???";
            this.Connect.Name = "Connect";
            this.Connect.ReadOnly = true;
            this.Connect.Width = 70;
            // 
            // dataGridViewButtonColumn1
            // 
            buttonColumnStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            buttonColumnStyle.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dataGridViewButtonColumn1.DefaultCellStyle = buttonColumnStyle;
            this.dataGridViewButtonColumn1.FillWeight = 50F;
            this.dataGridViewButtonColumn1.HeaderText = "?";
            this.dataGridViewButtonColumn1.Name = "dataGridViewButtonColumn1";
            this.dataGridViewButtonColumn1.ReadOnly = true;
            this.dataGridViewButtonColumn1.Width = 50;
            // 
            // ViewAvailableNetworks
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Icon = null;
            this.ClientSize = new System.Drawing.Size(422, 215);
            this.Controls.Add(this.dataGridView1);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Name = "frmViewAvailableConnections";
            this.Load += new EventHandler(this.frmViewAvailableConnections_Load);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.dataGridView1, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
