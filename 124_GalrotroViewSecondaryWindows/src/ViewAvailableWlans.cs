/*
 * Shows a dialog that lists WLAN networks in a read-only grid, with OK and Cancel buttons that
 * close it with a DialogResult. The constructor scales a base width by screen DPI, builds six
 * columns and fills rows through the same path as later refreshes. Each refresh clears the grid,
 * adds a row per named network with icons, tooltips and the network object in the row's Tag,
 * resizes the window to the longest name, pads with blank rows to eight and re-evaluates the
 * selection. Header clicks sort with a custom comparer, after which the grid is rebuilt so blank
 * rows go back to the end. The selected row's network sets the OK button's text and enabled state,
 * and callers read it through SelectedNetwork.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.View.SecondaryWindows
{
    internal class ViewAvailableWlans : Galrotro.CommonDialogs.DialogFormBase
    {
        /// <summary>
        /// Raised with this form as argument when the form's HelpRequested fires.
        /// </summary>
        internal event System.Action<System.Windows.Forms.Form> HelpShouldBeDisplayed;
        #region Constants

        /// <summary>
        /// Row count the grid is padded to, both after a refresh and after a sort.
        /// </summary>
        private const int MaxNumberRows = 8;
        /// <summary>
        /// Base width in pixels at 96 DPI; it is added to the measured longest network name to size
        /// the client area.
        /// </summary>
        private const int StandardWidth = 450;

        #endregion

        #region Private vars
        /// <summary>
        /// Scaled Prefered Width based on DPI
        /// </summary>
        private int standardWidthScaled = StandardWidth;
        /// <summary>
        /// -1 until the first sort; afterwards it lets the next sort on a different column clear
        /// the old column's glyph.
        /// </summary>
        private int lastSortedColumnIndex = -1;
        /// <summary>
        /// Created lazily by TransparentBitmap and shared by all padding rows added during
        /// refreshes.
        /// </summary>
        private Bitmap transparentBitmap;
        /// <summary>
        /// Held by UpdateWlanNetworks while it clears and refills the rows, so callers that go
        /// through that method run one after another.
        /// </summary>
        private readonly object currentNetworksLock;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.DataGridView dataGridViewConnections;

        internal Galrotro.Gui.Interfaces.Common.IGuiWlanNetwork SelectedNetwork
        {
            get
            {
                // Yields null unless exactly one row is selected; padding rows have no Tag, so
                // selecting one also yields null.
                if (this.dataGridViewConnections.SelectedRows.Count != 1)
                {
                    return null;
                }

                var row = this.dataGridViewConnections.SelectedRows[0];

                return row.Tag as Galrotro.Gui.Interfaces.Common.IGuiWlanNetwork;
            }
        }

        private Bitmap TransparentBitmap
        {
            get
            {
                // Built on first use; Tag 0 ranks it like a bitmap with no Tag when the comparer
                // sorts image columns.
                if (this.transparentBitmap == null)
                {
                    this.transparentBitmap = Galrotro.Resources.Images.NoImage;
                    this.transparentBitmap.MakeTransparent();
                    this.transparentBitmap.Tag = 0;
                }

                return this.transparentBitmap;
            }
        }

        #endregion

        #region Constructor

        internal ViewAvailableWlans(IEnumerable<Galrotro.Gui.Interfaces.Common.IGuiWlanNetwork> wlanNetworks)
        {
            logger.Log(TraceLevel.Verbose, "frmViewAvailableWlans.cs: constructor-call");
            const float logpixels = 96f;

            //Set Dispaly Scale
            float dpiScale = 1f;
            // The form's own Graphics supplies the DPI; at 144 DPI the scale is 1.5, so the 450
            // base becomes 675.
            using (Graphics gfx = this.CreateGraphics())
            {
                dpiScale = gfx.DpiX / logpixels;
            }

            this.standardWidthScaled = (int)(StandardWidth * dpiScale);
            this.DialogResult = DialogResult.None;
            this.currentNetworksLock = new object();

            // The grid exists only after InitializeComponent, so column and row setup must follow
            // it.
            this.InitializeComponent();
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            // In the designer, stop before resource lookups and data filling.
            if (this.DesignMode) return;

            this.AutoSize = true;

            // only translate the title of the window, before the DialogFormBase creates an Accessible name
            this.Text = Galrotro.Resources.StringsResolverProxy.GetString(Galrotro.Resources.Strings.AvailableWlansTitle);
            this.AddColumns();
            // Runs the same lock, clear, fill, pad and selection steps as later refreshes,
            // including setting ClientSize from the longest name, so the button positions below
            // must be computed after it.
            this.UpdateWlanNetworks(wlanNetworks, true);

            // Cancel sits 23 px from the right edge and 5 px above the bottom, OK 150 px left of
            // Cancel; with a 600x265 client and 75x23 buttons Cancel lands at (502, 237) and OK at
            // (352, 237).
            this.btnCancel.Location = new System.Drawing.Point(base.ClientSize.Width - 23 - this.btnCancel.Width, (base.ClientSize.Height - this.btnOK.Height) - 5);
            this.btnOK.Location = new System.Drawing.Point(this.btnCancel.Left - 150, (base.ClientSize.Height - this.btnOK.Height) - 5);

            this.PositionButtons();

            // Help requests are passed on as HelpShouldBeDisplayed.
            this.HelpRequested += OnHelpRequested;
        }

        void PositionButtons()
        {
            // OK is widened before both buttons go to the base class's ConfigureButtons, so that
            // call sees the final width.
            this.SetButtonPreferredWidth();

            var buttons = new List<Button> { this.btnCancel, this.btnOK};

            this.ConfigureButtons(buttons);
        }

        /// <summary>
        /// Measures the OK button with the translated "Connect" and
        /// "Disconnect" strings and uses the larger of the two sizes,
        /// so the button keeps the same width whichever text it shows.
        /// </summary>
        private void SetButtonPreferredWidth()
        {
            var originalButtonText = this.btnOK.Text;

            this.btnOK.Text = Galrotro.Resources.Strings.Connect;
            var connectButtonPreferredSize = this.btnOK.GetPreferredSize(Size.Empty);

            this.btnOK.Text = Galrotro.Resources.Strings.Disconnect;
            var disconnectButtonPreferredSize = this.btnOK.GetPreferredSize(Size.Empty);

            // The original text is restored so only the width changes here; HandleCurrentSelection
            // sets the real label later.
            this.btnOK.Text = originalButtonText;

            var width = Math.Max(connectButtonPreferredSize.Width, disconnectButtonPreferredSize.Width);
            // The button never shrinks: with Connect 70 px, Disconnect 88 px and a current width
            // of 75 px, the result is 88.
            width = Math.Max(this.btnOK.Width, width);

            this.btnOK.Width = width;
        }

        #endregion

        #region Design-generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// btnOK and btnCancel are not declared in this class, so they come from the base dialog
        /// form; here they only get positions, tab order and click handlers.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle rowsCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            rowsCellStyle.SelectionBackColor = System.Drawing.Color.LightCyan;
            rowsCellStyle.SelectionForeColor = System.Drawing.Color.Black;
            this.dataGridViewConnections = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewConnections)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(344, 236);
            this.btnOK.TabIndex = 1;
            this.btnOK.Click += new System.EventHandler(this.BtnOkClick);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(456, 236);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Click += new System.EventHandler(this.BtnCancelClick);
            // 
            // dataGridViewConnections
            // 
            this.dataGridViewConnections.AllowUserToAddRows = false;
            this.dataGridViewConnections.AllowUserToDeleteRows = false;
            this.dataGridViewConnections.BackgroundColor = this.BackColor;
            this.dataGridViewConnections.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewConnections.Dock = System.Windows.Forms.DockStyle.Top;
            this.dataGridViewConnections.Location = new System.Drawing.Point(0, 0);
            this.dataGridViewConnections.MultiSelect = false;
            this.dataGridViewConnections.Name = "dataGridViewConnections";
            this.dataGridViewConnections.ReadOnly = true;
            this.dataGridViewConnections.RowHeadersVisible = false;
            rowsCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewConnections.RowsDefaultCellStyle = rowsCellStyle;
            this.dataGridViewConnections.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewConnections.Size = new System.Drawing.Size(550, 230);
            this.dataGridViewConnections.StandardTab = true;
            this.dataGridViewConnections.TabIndex = 0;
            this.dataGridViewConnections.Sorted += new System.EventHandler(this.DataGridViewConnectionsSortCompleted);
            this.dataGridViewConnections.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridViewConnectionsColumnHeaderMouseClick);
            this.dataGridViewConnections.SelectionChanged += new System.EventHandler(this.DataBindingsSelectionChanged);
            // 
            // ViewAvailableWlans
            // 
            this.AutoSize = true;
            this.Controls.Add(this.dataGridViewConnections);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "frmViewAvailableWlans";
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.dataGridViewConnections, 0);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewConnections)).EndInit();
            this.ResumeLayout(false);
        }

        protected override void OnLoad(System.EventArgs e)
        {
            // Fill mode is switched on at load, after the rows exist; AutoResizeColumns then sizes
            // once to all cells before base OnLoad raises Load.
            this.dataGridViewConnections.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;

            this.dataGridViewConnections.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGridViewConnections.AutoResizeColumns(System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells);

            base.OnLoad(e);
        }

        private void DataBindingsSelectionChanged(object sender, System.EventArgs e)
        {
            HandleCurrentSelection();
        }

        private void HandleCurrentSelection()
        {
            // OK is disabled first, so every state without a single network row leaves it
            // disabled; a selected network's ButtonText then becomes the label that
            // SetButtonPreferredWidth sized the button for.
            this.btnOK.Enabled = false;

            if (SelectedNetwork == null)
            {
                return;
            }

            this.btnOK.Enabled = true;
            this.btnOK.Text = SelectedNetwork.ButtonText;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Updates the networks on the form.
        /// </summary>
        /// <param name="wlanNetworks">A list of networks</param>
        internal void UpdateWlanNetworks(IEnumerable<Galrotro.Gui.Interfaces.Common.IGuiWlanNetwork> wlanNetworks)
        {
            // Refresh entry point for callers; it differs from the constructor's call only in the
            // flag.
            this.UpdateWlanNetworks(wlanNetworks, false);
        }

        /// <summary>
        /// Sorts the data grid view on the given column, switching the sort order on each call
        /// </summary>
        /// <param name="columnIndex">The index of the column on which the sort will be based</param>
        private void PerformColumnSort(int columnIndex)
        {
            try
            {
                // The column index comes from the header click, so it is always a valid index into
                // the grid's columns.
                var column = this.dataGridViewConnections.Columns[columnIndex];

                // Not sure why datagridview will auto sort when Mode is Automatic.
                // This has been happening since DESKTOP-450.
                // Having to return before actually sorting and when it is set to Automatic
                // to stop the double sort.
                if (column.SortMode == DataGridViewColumnSortMode.Automatic)
                {
                    return;
                }

                // Reset previous sort
                if ((this.lastSortedColumnIndex != -1) && (this.lastSortedColumnIndex != columnIndex))
                {
                    this.dataGridViewConnections.Columns[this.lastSortedColumnIndex].HeaderCell.SortGlyphDirection = SortOrder.None;
                }

                this.lastSortedColumnIndex = columnIndex;
                var glyphDirection = column.HeaderCell.SortGlyphDirection;

                // A column never sorted counts as Descending, so its first sort is Ascending and
                // each further click flips the order.
                if (glyphDirection == SortOrder.None)
                {
                    glyphDirection = SortOrder.Descending;
                }

                // switch to the opposite sort order
                var nextGlyphDirection = glyphDirection == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;

                // Sort the grid based on the Index of the column we want to sort by and sort order (ascending/descending)
                this.dataGridViewConnections.Sort(new RowComparer(nextGlyphDirection, columnIndex, this.dataGridViewConnections.Columns[columnIndex].Name));

                // The glyph is set after sorting so the next click reads the order just applied.
                column.HeaderCell.SortGlyphDirection = nextGlyphDirection;
            }
            catch (Exception ex)
            {
                // Any exception is logged and not rethrown.
                logger.Log(TraceLevel.Error, ex, "Unable to setup grid.");
            }
        }

        private void DataGridViewConnectionsColumnHeaderMouseClick(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
        {
            PerformColumnSort(e.ColumnIndex);
        }

        private void DataGridViewConnectionsSortCompleted(object sender, EventArgs e)
        {
            // Rebuilds the grid after each sort: rows with a non-empty name keep their sorted
            // order, blank padding rows are dropped and re-added at the end up to eight rows, and
            // names are left-aligned again.
            var filledData = new List<DataGridViewRow>();

            foreach (DataGridViewRow row in this.dataGridViewConnections.Rows)
            {
                // Every row must have a non-null name cell; padding rows hold the empty string,
                // not null.
                if (row.Cells[1].Value.ToString().Length != 0) filledData.Add(row);
            }

            // The same row objects are added back, so their Tag networks stay attached.
            this.dataGridViewConnections.Rows.Clear();

            foreach (var filledRow in filledData)
            {
                this.dataGridViewConnections.Rows.Add(filledRow);
            }
            // This padding gets its own bitmap with Tag 0, so in later sorts it ranks like the
            // TransparentBitmap blanks.
            var blankBitmap = Galrotro.Resources.Images.NoImage;
            blankBitmap.MakeTransparent();
            blankBitmap.Tag = 0;
            while (this.dataGridViewConnections.Rows.Count < MaxNumberRows)
            {
                var row = this.dataGridViewConnections.Rows.Add(blankBitmap, string.Empty,
                    blankBitmap, blankBitmap, blankBitmap, string.Empty);
            }

            for (int i = 0; i < this.dataGridViewConnections.Rows.Count; i++)
            {
                this.dataGridViewConnections.Rows[i].Cells[1].Style.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            }
        }

        /// <summary>
        /// Handles the OK button next to the current network connection.
        /// </summary>
        /// <param name="sender">Object calling this method</param>
        /// <param name="e">A list of event arguments.</param>
        private void BtnOkClick(object sender, EventArgs e)
        {
            // DialogResult is set before Close so the caller can tell OK from Cancel.
            DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Cancels the connection.
        /// </summary>
        /// <param name="sender">Object calling this method</param>
        /// <param name="e">A list of event arguments.</param>
        private void BtnCancelClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Adds the column headers for the lists of networks.
        /// </summary>
        private void AddColumns()
        {
            // Returns early once columns exist, so repeated refreshes never add duplicate columns.
            if (this.dataGridViewConnections.Columns.Count > 0) return;

            // This order fixes the cell indices used elsewhere: 0 type, 1 name, 2 security, 3
            // preferred, 4 signal, 5 mode.
            AddImageColumn(Galrotro.Resources.Strings.ViewAvailableWlansConnectionType);
            AddTextColumn(Galrotro.Resources.Strings.WlanNamesHeader);
            AddImageColumn(Galrotro.Resources.Strings.ViewAvailableWlansNetworkSecurity);
            AddImageColumn(Galrotro.Resources.Strings.ViewAvailableWlansPreferredNetwork);
            AddImageColumn(Galrotro.Resources.Strings.ViewAvailableWlansSignalStrength);
            AddTextColumn(Galrotro.Resources.Strings.ViewAvailableWlansConnectionMode);
        }

        /// <summary>
        /// Adds or updates the column headers for the lists of networks.
        /// </summary>
        /// <param name="colName"> requested column name</param>
        private void AddTextColumn(string colName)
        {
            DataGridViewColumn column = new DataGridViewTextBoxColumn();

            column.Name = colName;
            column.ReadOnly = true;
            column.MinimumWidth = 100;
            // FillWeight applies once OnLoad switches the grid to Fill mode; both text columns use
            // 40, so they share spare width equally.
            column.FillWeight = 40;
            column.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            column.HeaderCell.Style.WrapMode = DataGridViewTriState.False;
            // Programmatic mode keeps the grid from sorting on a header click by itself;
            // PerformColumnSort returns early for Automatic columns.
            column.SortMode = DataGridViewColumnSortMode.Programmatic;
            column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            this.dataGridViewConnections.Columns.Add(column);
        }

        /// <summary>
        /// Adds or updates the column headers for the lists of networks.
        /// </summary>
        /// <param name="colName"> requested column name</param>
        private void AddImageColumn(string colName)
        {
            // Image columns size to their content with a 40 px minimum and also use programmatic
            // sorting.
            DataGridViewColumn column = new DataGridViewImageColumn();

            column.Name = colName;
            column.ReadOnly = true;
            column.MinimumWidth = 40;
            column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            column.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            column.SortMode = DataGridViewColumnSortMode.Programmatic;
            this.dataGridViewConnections.Columns.Add(column);
        }

        private void UpdateWlanNetworks(IEnumerable<Galrotro.Gui.Interfaces.Common.IGuiWlanNetwork> wlanNetworks, bool initialUpdate)
        {
            lock (this.currentNetworksLock)
            {
                AddColumns();
                this.dataGridViewConnections.Rows.Clear();
                CreateGridRows(wlanNetworks);
                FillGridWithBlankLines();
                // Selection is re-evaluated because clearing and refilling change which row, if
                // any, is selected.
                HandleCurrentSelection();
            }
        }

        private void CreateGridRows(IEnumerable<Galrotro.Gui.Interfaces.Common.IGuiWlanNetwork> wlanNetworks)
        {
            try
            {
                // Stays empty if no network has a name, so the width then comes from the scaled
                // base alone.
                var longestName = string.Empty;

                // Null input adds no rows and skips SetWidth, so the window keeps its current
                // size.
                if (wlanNetworks == null)
                {
                    return;
                }

                foreach (var wlanNetwork in wlanNetworks)
                {
                    // Null or nameless networks get no row.
                    if ((wlanNetwork == null) || true == string.IsNullOrEmpty(wlanNetwork.Name))
                    {
                        continue;
                    }

                    if (wlanNetwork.Name.Length > longestName.Length)
                    {
                        longestName = wlanNetwork.Name;
                    }

                    // Icons start null and are set below by column index: 0 type, 2 security, 3
                    // preferred, 4 signal.
                    var dataGridViewRow = AddRow(null, wlanNetwork.Name, null, null, null, wlanNetwork.Mode);

                    dataGridViewRow.Cells[0].Value = wlanNetwork.NetworkTypeIcon;
                    dataGridViewRow.Cells[0].ToolTipText = wlanNetwork.NetworkTypeToolTip;
                    dataGridViewRow.Cells[1].Style.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
                    dataGridViewRow.Cells[2].Value = wlanNetwork.NetworkSecurityIcon;
                    dataGridViewRow.Cells[2].ToolTipText = wlanNetwork.NetworkSecurityToolTip;
                    dataGridViewRow.Cells[3].Value = wlanNetwork.NetworkPreferredIcon;
                    dataGridViewRow.Cells[3].ToolTipText = wlanNetwork.NetworkPreferredToolTip;
                    dataGridViewRow.Cells[4].Value = wlanNetwork.NetworkSignalStrengthIcon;
                    dataGridViewRow.Cells[4].ToolTipText = wlanNetwork.NetworkSignalStrengthToolTip;
                    // The Tag is what SelectedNetwork returns and what marks a network row apart
                    // from padding.
                    dataGridViewRow.Tag = wlanNetwork;
                }

                SetWidth(longestName);
            }
            catch (Exception ex)
            {
                // Failures are logged; rows added before the failure stay in the grid.
                logger.Log(TraceLevel.Error, ex, "Unable to setup grid.");
            }
        }

        private void SetWidth(string longestName)
        {
            using (Graphics gfx = this.dataGridViewConnections.CreateGraphics())
            {
                // Client width is the longest name's text width plus the scaled base, and height
                // is fixed at 265; a 120 px name at 96 DPI gives 570x265.
                var measured = TextRenderer.MeasureText(gfx, longestName, this.dataGridViewConnections.Font);
                int width = measured.Width + this.standardWidthScaled;
                base.ClientSize = new Size(width, 265);
            }
        }

        /// <summary>
        /// Fill grid with Blank Line since winForms dataGridView does not
        /// Create empty Blank column with field boarders that span any requested number of rows
        /// </summary>
        private void FillGridWithBlankLines()
        {
            while (this.dataGridViewConnections.Rows.Count < MaxNumberRows)
            {
                // Padding rows use the shared transparent bitmap in every image cell and get no
                // Tag.
                AddRow(TransparentBitmap, string.Empty, TransparentBitmap, TransparentBitmap, TransparentBitmap, string.Empty);
            }
        }

        /// <summary>
        /// Add a row to the datagrid.
        /// </summary>
        /// <param name="networkType">Network type icon</param>
        /// <param name="name">Network name</param>
        /// <param name="iconNetworkSignalStrength">Network signal strength icon</param>
        /// <param name="iconNetworkSecurity">Network security icon</param>
        /// <param name="iconNetworkPreferred">Preferred network icon</param>
        /// <param name="buttonString">the connection mode text</param>
        /// <returns>The added row</returns>
        private DataGridViewRow AddRow(Bitmap networkType, string name, Bitmap iconNetworkSignalStrength, Bitmap iconNetworkSecurity, Bitmap iconNetworkPreferred, string buttonString)
        {
            // Parameters are mapped into column order, security then preferred then signal, which
            // differs from the parameter order.
            var index = this.dataGridViewConnections.Rows.Add(networkType, name, iconNetworkSecurity, iconNetworkPreferred, iconNetworkSignalStrength, buttonString);
            return this.dataGridViewConnections.Rows[index];
        }

        private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // The delegate is copied to a local so an unsubscribe between the null check and the
            // call cannot cause a null invocation.
            var hsbd = HelpShouldBeDisplayed;
            if (hsbd != null)
            {
                hsbd(this);
            }
        }

        #endregion

        #region Private classes

        /// <summary>
        /// Compares whole rows by one column for DataGridView.Sort; text or image comparison is
        /// chosen by the column name, which must equal the resource strings used in AddColumns.
        /// </summary>
        private class RowComparer : System.Collections.IComparer
        {
            /// <summary>
            /// Descending sets -1 and flips every result; any other order keeps 1.
            /// </summary>
            private readonly int sortOrderModifier = 1;
            private readonly int column = -1;
            private string columnName = string.Empty;

            internal RowComparer(SortOrder sortOrder, int index, string strColName)
            {
                this.column = index;
                this.columnName = strColName;

                if (sortOrder == SortOrder.Descending)
                {
                    this.sortOrderModifier = -1;
                }
                else if (sortOrder == SortOrder.Ascending)
                {
                    this.sortOrderModifier = 1;
                }
            }

            /// <summary>
            /// Compare networks for sorting.
            /// </summary>
            /// <param name="cell1">Data grid view row</param>
            /// <param name="cell2">Data grid view row</param>
            /// <returns> -ve if network1 is heigher priority than network2  0 if equal +ve if network2 is higher priority </returns>
            public int Compare(object cell1, object cell2)
            {
                var row1 = (DataGridViewRow)cell1;
                var row2 = (DataGridViewRow)cell2;

                int retVal = 0;

                if ((this.columnName == Galrotro.Resources.Strings.WlanNamesHeader) || (this.columnName == Galrotro.Resources.Strings.ViewAvailableWlansConnectionMode))
                {
                    // Name and mode cells compare as case-insensitive ordinal text.
                    retVal = string.Compare(row1.Cells[column].Value.ToString(), row2.Cells[column].Value.ToString(), StringComparison.OrdinalIgnoreCase);
                }
                else if ((this.columnName == Galrotro.Resources.Strings.ViewAvailableWlansConnectionType) || (this.columnName == Galrotro.Resources.Strings.ViewAvailableWlansSignalStrength) ||
                         (this.columnName == Galrotro.Resources.Strings.ViewAvailableWlansNetworkSecurity) || (this.columnName == Galrotro.Resources.Strings.ViewAvailableWlansPreferredNetwork))
                {
                    // Image cells compare by the int in Bitmap.Tag, with a null bitmap or Tag
                    // counting as 0; Tags 3 and 1 give 1 in ascending order and -1 in descending
                    // order.
                    var cell1Bitmap = (Bitmap)row1.Cells[column].Value;
                    var cell2Bitmap = (Bitmap)row2.Cells[column].Value;

                    var img1Value = 0;

                    if ((cell1Bitmap != null) && (cell1Bitmap.Tag != null))
                    {
                        // The cast requires any non-null Tag to be a boxed int.
                        img1Value = (int)cell1Bitmap.Tag;
                    }
                    else
                    {
                        img1Value = 0;
                    }

                    var img2Value = 0;

                    if ((cell2Bitmap != null) && (cell2Bitmap.Tag != null))
                    {
                        img2Value = (int)cell2Bitmap.Tag;
                    }
                    else
                    {
                        img2Value = 0;
                    }

                    if (img1Value == img2Value)
                    {
                        retVal = 0;
                    }
                    else if (img1Value > img2Value)
                    {
                        retVal = 1;
                    }
                    else if (img1Value < img2Value)
                    {
                        retVal = -1;
                    }
                }

                // A column matching neither group returns 0, leaving all rows equal.
                return retVal * this.sortOrderModifier;
            }
        }

        #endregion
    }
}
