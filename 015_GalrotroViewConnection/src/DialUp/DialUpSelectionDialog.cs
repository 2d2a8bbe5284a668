/*
 * Lets the user pick a dial-up profile from a grid, flip its auto VPN flag, and connect or
 * disconnect it, while creating, editing and deleting profiles are only raised as events. Outside
 * code then reports changes back through AddNewProfile, RemoveProfile and UpdateEditedProfile.
 * Profiles live in three places that these methods keep in step: a dictionary keyed by name, a
 * list of names, and a DataTable bound to the grid, whose columns 0, 1 and 2 are name, device and
 * auto VPN. A connect click saves and disables the buttons, then starts a background thread that
 * raises ConnectProfile or DisconnectProfile. InitButtons then restores the buttons on the UI
 * thread, and OnConnectionFinished records the result and clears the thread fields.
 */
namespace Galrotro.View.Connection.DialUp
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using System.Data;

    using Galrotro.CommonDialogs;
    using Galrotro.Core.Contracts;
    using Galrotro.DeviceAccess.Contracts;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Resources;

    /// <summary>
    /// Selection dialog
    /// </summary>
    public partial class DialUpSelectionDialog : DialogFormBase
    {
        #region  Fields

        /// <summary>
        /// Dial up handler
        /// </summary>
        private readonly IL1DialUpHandler rasApiObj;

        /// <summary>
        /// VPN handler
        /// </summary>
        private readonly IVpnHandler vpnHandler;

        /// <summary>
        /// Thread for waiting of a connection to set up
        /// </summary>
        private Thread waitForDialUpConnectionThread;

        /// <summary>
        /// Synchronization event while waiting
        /// </summary>
        private AutoResetEvent threadStartSynchronization;

        /// <summary>
        /// Snapshot of each button's Enabled state, taken in OnConnectClick before all buttons are
        /// disabled and written back by InitButtons once the operation ends.
        /// </summary>
        private bool bEdit;
        private bool bDelete;
        private bool bNew;
        private bool bConnect;
        private bool bOk;
        private bool bCancel;

        /// <summary>
        /// Profile names in the order they were added; OnConnectClick walks this list to find the
        /// selected profile.
        /// </summary>
        private readonly List<string> profileNames = new List<string>();

        /// <summary>
        /// Names removed through RemoveProfile; AddNewProfile takes a name off this list again when
        /// that profile is replaced.
        /// </summary>
        private readonly List<string> toDeleteList = new List<string>();

        /// <summary>
        /// Profiles keyed by name; the grid's name cell is used as the key for lookups, so every
        /// grid row's name must be a key here.
        /// </summary>
        private readonly Dictionary<string, IDialUpProfile> profilList =
            new Dictionary<string, IDialUpProfile>();

        /// <summary>
        /// Backing table for the grid; its columns are created in SetUpColumns, and its row indexes
        /// are used as grid row indexes elsewhere.
        /// </summary>
        private readonly DataTable dataContainer = new DataTable();

        /// <summary>
        /// Serializes creation of the worker thread so the thread and its start event are always
        /// assigned as a pair.
        /// </summary>
        private readonly object threadCreationLock = new object();

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DialUpSelectionDialog"/> class.
        /// </summary>
        /// <param name="profiles">List of profiles</param>
        /// <param name="rasApi">Dial up handler</param>
        /// <param name="coreInstanceProvider">Provider of the VPN handler</param>
        public DialUpSelectionDialog(IEnumerable<IDialUpProfile> profiles, IL1DialUpHandler rasApi, ICoreInstanceProvider coreInstanceProvider)
        {
            // Any exception in setup is logged and swallowed, so the dialog can end up only partly
            // initialized rather than failing to construct.
            try
            {
                this.InitializeComponent();
                this.rasApiObj = rasApi;
                this.DialogResult = DialogResult.None;
                // Runs after InitializeComponent, so the localized texts replace the designer's
                // placeholder texts.
                LocalizeThis();
               
                // Puts Cancel 20 pixels to the right of the OK button's right edge on the same
                // row; for example, OK at X 415 with width 75 puts Cancel at X 510.
                int x = this.btnOK.Location.X + this.btnOK.Size.Width + 20;
                int y = this.btnOK.Location.Y;
                this.btnCancel.Location = new Point(x, y);
                this.IsConnected = false;
                this.dataGridView1.DataSource = dataContainer;

                // Columns must exist on the DataTable before SetData adds rows to it.
                this.SetUpColumns();

                foreach (IDialUpProfile profile in profiles)
                {
                    this.profileNames.Add(profile.Name);
                    // Dictionary.Add throws on a duplicate name, which jumps to the catch and
                    // skips the rest of the setup, including SetData and the VPN handler lookup.
                    this.profilList.Add(profile.Name, profile);
                }

                // With no profiles there is nothing to act on, so every button that needs a
                // selected row is disabled; only New stays usable.
                if (this.profileNames.Count == 0)
                {
                    this.btnDelete.Enabled = false;
                    this.btnEdit.Enabled = false;
                    this.btnOK.Enabled = false;
                    this.btnConnect.Enabled = false;
                }
                else
                {
                    this.SetData();
                    
                    this.btnDelete.Enabled = true;
                    this.btnEdit.Enabled = true;
                    this.btnOK.Enabled = true;
                    this.btnConnect.Enabled = true;
                }

                // ResumeResult is assigned only here in this class, so it stays Cancel.
                this.ResumeResult = DialogResult.Cancel;
                if (coreInstanceProvider != null)
                {
                    // Without a provider, vpnHandler stays null, and OnConnectClick then skips
                    // every VPN disconnect.
                    vpnHandler = coreInstanceProvider.GetInstanceOf<IVpnHandler>();
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Event while connecting
        /// </summary>
        public event EventHandler OnConnect;

        /// <summary>
        /// Event while disconnecting
        /// </summary>
        public event EventHandler OnDisconnect;

        /// <summary>
        /// Event on finished
        /// </summary>
        public event EventHandler OnFinished;

        /// <summary>
        /// Create new profile event
        /// </summary>
        public event EventHandler CreateNewProfile;

        /// <summary>
        /// Edit profile event
        /// </summary>
        public event Action<string> EditProfile;

        /// <summary>
        /// Delete profile event
        /// </summary>
        public event Action<string> DeleteProfile;

        /// <summary>
        /// Connect profile event
        /// </summary>
        public event Action<string> ConnectProfile;

        /// <summary>
        /// Disconnect profile event
        /// </summary>
        public event Action<string> DisconnectProfile;

        /// <summary>
        /// Set auto VPN event
        /// </summary>
        public event Action<SetAutoVpnParameter> SetAutoVpn;

        #endregion

        #region Properties

        /// <summary>
        /// Gets DialUpEntry
        /// </summary>
        public string DialUpEntry { get; private set; }

        /// <summary>
        /// Gets the result of the dialog
        /// </summary>
        public DialogResult ResumeResult { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsConnected.
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// Gets a value indicating whether IsConnectInProgress
        /// </summary>
        public bool IsConnectInProgress
        {
            // True from the start of a connect or disconnect thread until OnConnectionFinished
            // clears the field; the worker's own exit does not reset it.
            get { return this.waitForDialUpConnectionThread != null; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Adds a profile or replaces one with the same name. For a known name, the existing grid
        /// row's device and auto VPN cells are updated in place; otherwise a new row is appended.
        /// The name is appended to profileNames in both cases.
        /// </summary>
        public void AddNewProfile(IDialUpProfile profile)
        {
            try
            {
                this.profileNames.Add(profile.Name);
                bool replaced = false;
                // Removing first lets the later Add succeed for a replaced profile, since
                // Dictionary.Add throws on an existing key.
                if (this.profilList.Remove(profile.Name))
                {
                    foreach (string name in this.toDeleteList)
                    {
                        if (name == profile.Name)
                        {
                            // Safe to change the list inside foreach only because the loop breaks
                            // right after.
                            this.toDeleteList.Remove(name);
                            break;
                        }
                    }

                    foreach (DataRow row in this.dataContainer.Rows)
                    {
                        if (profile.Name == row[0].ToString())
                        {
                            row[1] = profile.Device;
                            row[2] = profile.IsAutoVpn;
                            replaced = true;
                            break;
                        }
                    }
                }

                this.profilList.Add(profile.Name, profile);
                if (!replaced)
                {
                    // Rows.Count before the add is the index the new row will get, which
                    // AddDialUpProfile needs to reach its checkbox cell.
                    this.AddDialUpProfile(profile, dataContainer.Rows.Count);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Removes a profile by name from the dictionary, the name list and the grid, and records
        /// it in toDeleteList. An unknown name changes no data but still refreshes the buttons.
        /// </summary>
        public void RemoveProfile(string name)
        {
            try
            {
                if (this.profilList.Remove(name))
                {
                    this.profileNames.Remove(name);
                    this.toDeleteList.Add(name);
                    foreach (DataRow row in this.dataContainer.Rows)
                    {
                        if (name == row[0].ToString())
                        {
                            // Removing during foreach is only safe because of the break that
                            // follows.
                            this.dataContainer.Rows.Remove(row);
                            break;
                        }
                    }
                    
                }

                // The row-dependent buttons are on only while at least one profile remains.
                this.btnDelete.Enabled = (this.profilList.Count > 0);
                this.btnConnect.Enabled = (this.profilList.Count > 0);
                this.btnOK.Enabled = (this.profilList.Count > 0);
                this.btnEdit.Enabled = (this.profilList.Count > 0);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Sets the device of the profile found by name, but writes the new value into the
        /// currently selected grid row rather than a row matched by name. Nothing changes when the
        /// name is unknown or no row is selected.
        /// </summary>
        public void UpdateEditedProfile(string name, string device)
        {
            try
            {
                IDialUpProfile profile;
                if (this.profilList.TryGetValue(name, out profile))
                {
                    if (this.dataGridView1.SelectedRows.Count > 0)
                    {
                        int index = this.dataGridView1.SelectedRows[0].Index;
                        profile.Device = device;
                        // CellContentClick makes a device cell read-only when it is clicked, so
                        // the flag is cleared here before the value is written.
                        this.dataGridView1.Rows[index].Cells[1].ReadOnly = false;
                        // Writing the cell value also updates the bound DataRow.
                        this.dataGridView1.Rows[index].Cells[1].Value = profile.Device;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Starts the worker that raises ConnectProfile for DialUpEntry, and waits up to 100 ms for
        /// it to signal that it is running.
        /// </summary>
        private void StartConnectThread()
        {
            try
            {
                lock (this.threadCreationLock)
                {
                    this.threadStartSynchronization = new AutoResetEvent(false);

                    // The worker copies the UI thread's cultures, so strings resolved by event
                    // handlers on that thread use the same language as the dialog.
                    this.waitForDialUpConnectionThread = new Thread(this.WaitForDialUpConnection)
                    {
                        Name = "DialUpSelectConnect",
                        IsBackground = true,
                        Priority = ThreadPriority.AboveNormal,
                        CurrentCulture = Thread.CurrentThread.CurrentCulture,
                        CurrentUICulture = Thread.CurrentThread.CurrentUICulture
                    };

                    this.waitForDialUpConnectionThread.Start();

                    // wait until the thread has been started to ensure new entry does not change thread's behavior
                    this.threadStartSynchronization.WaitOne(100);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "Unexpected error while starting connect thread");
            }
        }

        /// <summary>
        /// Same as StartConnectThread, except that the worker raises DisconnectProfile and does not
        /// raise OnFinished.
        /// </summary>
        private void StartDisconnectThread()
        {
            try
            {
                lock (this.threadCreationLock)
                {
                    this.threadStartSynchronization = new AutoResetEvent(false);

                    this.waitForDialUpConnectionThread = new Thread(this.WaitForDialUpDisconnection)
                    {
                        Name = "DialUpSelectDisconnect",
                        IsBackground = true,
                        Priority = ThreadPriority.AboveNormal,
                        CurrentCulture = Thread.CurrentThread.CurrentCulture,
                        CurrentUICulture = Thread.CurrentThread.CurrentUICulture
                    };

                    this.waitForDialUpConnectionThread.Start();

                    // wait until the thread has been started to ensure new entry does not change thread's behavior
                    this.threadStartSynchronization.WaitOne(100);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "Unexpected error while starting disconnect thread");
            }
        }

        private void LocalizeThis()
        {
            // The title is resolved through StringsResolverProxy, while the button texts are read
            // straight from Strings.
            this.Text = StringsResolverProxy.GetString(Strings.DialUpSettingsTitle);
            btnCancel.Text = Strings.ButtonCancel;
            btnDelete.Text = Strings.ButtonDelete;
            btnEdit.Text = Strings.ButtonEdit;
            btnConnect.Text = Strings.ButtonConnect;
            btnNew.Text = Strings.ButtonNew;
        }

        /// <summary>
        /// Appends a row for the profile. The counter must equal the index the new row gets in the
        /// grid, because the checkbox cell is set directly through that index after the row is
        /// bound.
        /// </summary>
        private void AddDialUpProfile(IDialUpProfile profile, int counter)
        {
            DataRow row = dataContainer.NewRow();
            row[0] = profile.Name;
            row[1] = profile.Device;
            row[2] = profile.IsAutoVpn;
            dataContainer.Rows.Add(row);
            this.dataGridView1.Rows[counter].Cells[2].Value = profile.IsAutoVpn;
            // Repaints so the new row shows at once.
            this.Refresh();
        }

        private void SetData()
        {
            try
            {
                int counter = 0;
                // The counter follows dictionary enumeration, so grid row n holds the n-th
                // dictionary entry.
                foreach (var keyValuePair in this.profilList)
                {
                    this.AddDialUpProfile(keyValuePair.Value, counter);
                    counter++;
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Pairs the n-th dictionary entry with the n-th grid row: locked profiles are shown dark
        /// gray and made read-only, and the others get the grid's default back color and become
        /// editable again.
        /// </summary>
        private void SetAppearance()
        {
            int counter = 0;
            foreach (var keyValuePair in this.profilList)
            {
                if (keyValuePair.Value.IsLockedEntry)
                {
                    this.dataGridView1.Rows[counter].DefaultCellStyle.BackColor = Color.DarkGray;
                    this.dataGridView1.Rows[counter].ReadOnly = true;
                }
                else
                {
                    this.dataGridView1.Rows[counter].DefaultCellStyle.BackColor = this.dataGridView1.DefaultCellStyle.BackColor;
                    this.dataGridView1.Rows[counter].ReadOnly = false;
                }

                counter++;
            }

            this.Refresh();
        }

        /// <summary>
        /// Sets the connection status
        /// </summary>
        /// <param name="isConnected">Set if the connection is was set up successfully</param>
        public void OnConnectionFinished(bool isConnected)
        {
            try
            {
                // Stored before InitButtons, which hides the dialog when IsConnected is true and
                // clears DialUpEntry when it is false.
                this.IsConnected = isConnected;
                this.InitButtons();

                if (!this.IsConnected)
                {
                    this.DialUpEntry = string.Empty;
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "Unexpected error");
            }
            finally
            {
                // Cleared in finally so IsConnectInProgress goes false even if restoring the
                // buttons throws.
                this.waitForDialUpConnectionThread = null;
                this.threadStartSynchronization = null;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Finishes disconnecting profile.
        /// </summary>
        private void WaitForDialUpDisconnection()
        {
            try
            {
                // Signalled first, so StartDisconnectThread's wait returns before the possibly
                // long DisconnectProfile handlers run.
                this.threadStartSynchronization.Set();

                // Handlers of DisconnectProfile run on this worker thread, not on the UI thread.
                this.InvokeDisconnectProfile(this.DialUpEntry);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "Unexpected error while disconnecting");
            }
            finally
            {
                // Restores the buttons even when a handler throws; InitButtons marshals itself to
                // the UI thread.
                this.InitButtons();
            }
        }

        /// <summary>
        /// Finishes connecting profile.
        /// </summary>
        private void WaitForDialUpConnection()
        {
            try
            {
                // Signalled first, so StartConnectThread's wait returns before the possibly long
                // ConnectProfile handlers run.
                this.threadStartSynchronization.Set();

                this.InvokeConnectProfile(this.DialUpEntry);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "Unexpected error while connecting");
            }
            finally
            {
                this.InitButtons();
                // OnFinished is raised on the worker thread after the buttons are restored, and
                // only for connecting.
                this.InvokeOnFinished();
            }
        }

        /// <summary>
        /// Restores the buttons and applies the connection status
        /// </summary>
        private void InitButtons()
        {
            // if the thread didn't finish through a UI event, reset the buttons
            // (Mono's InvokeRequired is true also once the hidden dialog's handle is gone: invoked only with a handle, as .NET does)
            if (this.InvokeRequired && this.IsHandleCreated)
            {
                // Invoke blocks the worker until the UI thread has run this method again, this
                // time taking the else branch.
                MethodInvoker method = this.InitButtons;
                this.Invoke(method);
            }
            else
            {
                this.btnEdit.Enabled = this.bEdit;
                this.btnDelete.Enabled = this.bDelete;
                this.btnNew.Enabled = this.bNew;
                this.btnConnect.Enabled = this.bConnect;
                this.btnOK.Enabled = this.bOk;
                this.btnCancel.Enabled = this.bCancel;
                // Runs after the snapshot is restored, so the selected row's state overrides the
                // saved Enabled values of Connect, OK, Edit and Delete and sets the
                // Connect/Disconnect labels.
                this.OnSelectionChanged();

                if (this.IsConnected)
                {
                    // Hides instead of closing, so the dialog and its profile data stay usable
                    // afterward.
                    this.Hide();
                }
                else
                {
                    // A failed or not yet reported connection leaves no entry name behind.
                    this.DialUpEntry = string.Empty;
                }
            }
        }

        #endregion

        #region Events that has to be overwriten

        /// <summary>
        /// Row styling and button state are applied here, once the form is shown, because
        /// SetAppearance and OnSelectionChanged work on the grid's rows.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            this.btnOK.Focus();
            base.OnShown(e);
            this.SetAppearance();
            this.OnSelectionChanged();
        }

        #endregion

        #region Overridden methods

        /// <summary>
        /// Paints the dialog
        /// </summary>
        /// <param name="e">Arguments from WinForms</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Draws a gray separator halfway between the bottom of the Edit button row and the top
            // of Cancel. With Edit at Y 250, height 23 and Cancel at Y 294, posY = (250 + 23 +
            // 294) / 2 = 283 by integer division.
            int posY = (this.btnEdit.Location.Y + this.btnEdit.Height + this.btnCancel.Location.Y) / 2;

            Point start = new Point(this.btnEdit.Location.X, posY);
            // The line ends as far from the right edge as Edit is from the left, less 2 pixels.
            Point end = new Point(this.Width - this.btnEdit.Location.X - 2, posY);
            using (var pen = new Pen(Color.DarkGray))
            {
                e.Graphics.DrawLine(pen, start, end);
            }
        }

        /// <summary>
        /// Builds three DataTable columns and three grid columns bound to them by the same
        /// localized name. Because AutoGenerateColumns is off, only these columns appear, in the
        /// order name, device, auto VPN, which is the order every cell index in this class relies
        /// on.
        /// </summary>
        private void SetUpColumns()
        {
            try
            {
                this.dataGridView1.AutoGenerateColumns = false;
                this.dataGridView1.Dock = DockStyle.Fill;
                this.dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
                this.dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                this.dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;

                // The name column is read-only both in the table and in the grid, so names cannot
                // be edited inline.
                DataColumn column1 = new DataColumn(Strings.SetConPrefNameString);
                column1.ReadOnly = true;
                column1.DataType = typeof(string);
                this.dataContainer.Columns.Add(column1);

                DataGridViewTextBoxColumn c2 = new DataGridViewTextBoxColumn();
                c2.DataPropertyName = Strings.SetConPrefNameString;
                c2.Name = Strings.SetConPrefNameString;
                c2.ReadOnly = true;
                dataGridView1.Columns.Add(c2);

                DataColumn column2 = new DataColumn(Strings.HelpDiagDevice);
                column2.ReadOnly = false;
                column2.DataType = typeof(string);
                this.dataContainer.Columns.Add(column2);

                DataGridViewTextBoxColumn c = new DataGridViewTextBoxColumn();
                c.DataPropertyName = Strings.HelpDiagDevice;
                c.ReadOnly = false;
                c.Name = Strings.HelpDiagDevice;
                dataGridView1.Columns.Add(c);

                // Typed as bool so the checkbox column can bind to it and CellContentClick can
                // cast the value.
                DataColumn column3 = new DataColumn(Strings.SetConPrefAutoVPNString);
                column3.ReadOnly = false;
                column3.DataType = typeof (bool);
                this.dataContainer.Columns.Add(column3);

                DataGridViewCheckBoxColumn c3 = new DataGridViewCheckBoxColumn();
                c3.DataPropertyName = Strings.SetConPrefAutoVPNString;
                c3.Name = Strings.SetConPrefAutoVPNString;
                c3.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                c3.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                dataGridView1.Columns.Add(c3);

                panel1.Controls.Add(this.dataGridView1);

            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        #endregion

        /// <summary>
        /// A click on a device cell makes that cell read-only, and a click on an auto VPN checkbox
        /// flips the flag. A header click gives RowIndex -1, which throws and is only logged.
        /// </summary>
        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.ColumnIndex == 1)
                {
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly = true;
                }
                else if (e.ColumnIndex == 2)
                {
                    string profileName = dataGridView1.Rows[e.RowIndex].Cells[0].Value.ToString();
                    IDialUpProfile profile = this.profilList[profileName];
                    // The grid row index is used directly as the DataTable row index, so the two
                    // orders must match.
                    DataRow row = this.dataContainer.Rows[e.RowIndex];
                    bool value = (bool) row[e.ColumnIndex];
                    // The flag is toggled by hand in both the table and the profile. For example,
                    // a stored true becomes false, and SetAutoVpn is raised with false.
                    row[e.ColumnIndex] = !value;
                    profile.IsAutoVpn = !profile.IsAutoVpn;
                    this.InvokeSetAutoVpn(profileName, !value);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "Unexpected error while clicking grid");
            }
        }

        /// <summary>
        /// Renders the name column in bold; every other column keeps its default style.
        /// </summary>
        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            try
            {
                if (this.dataGridView1 != null &&
                    this.dataGridView1.Columns != null &&
                    this.dataGridView1.Columns[Strings.SetConPrefNameString] != null &&
                    this.dataGridView1.Columns.Contains(Strings.SetConPrefNameString) &&
                    e.ColumnIndex == this.dataGridView1.Columns[Strings.SetConPrefNameString].Index)
                {
                    e.CellStyle.Font = new Font(this.dataGridView1.Font, FontStyle.Bold);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            this.OnSelectionChanged();
        }

        /// <summary>
        /// Sets the buttons for one row: Delete follows the profile's lock, Connect, OK and Edit
        /// are enabled, and the OK and Connect labels read Disconnect when the dial-up API reports
        /// that entry as connected.
        /// </summary>
        private void RowState(DataGridViewRow row)
        {
            string profileName = row.Cells[0].Value.ToString();

            bool isConnected = this.rasApiObj.IsConnectedEntry(profileName);
            // The dictionary indexer throws when the row's name is not a key.
            IDialUpProfile profile = this.profilList[profileName];

            bool locked = profile.IsLockedEntry;
            this.btnDelete.Enabled = !locked;

            this.btnConnect.Enabled = true;
            this.btnOK.Enabled = true;
            this.btnEdit.Enabled = true;
            
            this.btnOK.Text = isConnected ? Strings.DisconnectButton : Strings.ButtonConnect;
            this.btnConnect.Text = isConnected ? Strings.DisconnectButton : Strings.ButtonConnect;
        }

        /// <summary>
        /// Updates the buttons for the selected row
        /// </summary>
        private void OnSelectionChanged()
        {
            // With single full-row selection, CurrentRow is the selected row. With nothing
            // selected only Connect is disabled, and the other buttons keep their state.
            if (dataGridView1 != null && dataGridView1.SelectedRows.Count > 0)
            {
                var r = dataGridView1.CurrentRow;
                this.RowState(r);
            }
            else
            {
                this.btnConnect.Enabled = false;
            }
        }

        /// <summary>
        /// Only raises CreateNewProfile; the grid changes when the handler calls AddNewProfile.
        /// </summary>
        private void btnNew_Click(object sender, EventArgs e)
        {
            this.InvokeCreateneProfile();
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            try
            {
                // Throws when no row is selected; the catch only logs it.
                string profileName = this.dataGridView1.SelectedRows[0].Cells[0].Value.ToString();
                this.InvokeEditProfile(profileName);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Handles both OK and Connect. It takes the selected profile and either disconnects it
        /// when it is connected or connects it otherwise, running the long part on a worker thread.
        /// All buttons stay disabled until InitButtons restores them.
        /// </summary>
        private void OnConnectClick(object sender, EventArgs e)
        {
            // The OK handler is detached for the whole method and attached again in finally, so
            // after the method OK has the handler exactly as many times as before.
            btnOK.Click -= OnConnectClick;
            bool started = false;

            try
            {
                // Reset first, so InitButtons clears DialUpEntry unless OnConnectionFinished later
                // reports success.
                this.IsConnected = false;
                this.bEdit = this.btnEdit.Enabled;
                this.bDelete = this.btnDelete.Enabled;
                this.bNew = this.btnNew.Enabled;
                this.bConnect = this.btnConnect.Enabled;
                this.bOk = this.btnOK.Enabled;
                this.bCancel = this.btnCancel.Enabled;
                this.btnEdit.Enabled = false;
                this.btnDelete.Enabled = false;
                this.btnNew.Enabled = false;
                this.btnConnect.Enabled = false;
                this.btnOK.Enabled = false;
                this.btnCancel.Enabled = false;
                // This throws when no row is selected; the catch logs it and the buttons are
                // restored.
                string selectedProfName = this.dataGridView1.SelectedRows[0].Cells[0].Value.ToString();
                // DialUpEntry is overwritten for every name checked, so when the loop breaks it
                // holds the selected profile name. If the selected name is not in profileNames, no
                // thread is started and the buttons are restored.
                foreach (string name in this.profileNames)
                {
                    this.DialUpEntry = name;

                    bool isConnected = this.rasApiObj.IsConnectedEntry(this.DialUpEntry);
                    if (name == selectedProfName)
                    {
                        if (isConnected)
                        {
                            // On disconnect, the VPN is only dropped when the entry is marked as
                            // auto VPN.
                            if (this.vpnHandler != null && this.rasApiObj.IsAutoVpnEntry(this.DialUpEntry))
                            {
                                this.vpnHandler.DisconnectVpn();
                            }
                            if (this.OnDisconnect != null)
                            {
                                // The entry name is passed as the sender of OnDisconnect and
                                // OnConnect, not the dialog.
                                this.OnDisconnect(this.DialUpEntry, null);
                            }
                            this.StartDisconnectThread();
                            started = true;
                        }
                        else
                        {
                            if (this.vpnHandler != null)
                            {
                                // Before connecting, any VPN is disconnected whatever the entry's
                                // auto VPN flag.
                                this.vpnHandler.DisconnectVpn();
                            }
                            if (this.OnConnect != null)
                            {
                                this.OnConnect(this.DialUpEntry, null);
                            }
                            this.StartConnectThread();
                            started = true;
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
            finally
            {
                btnOK.Click += OnConnectClick;
                // When no worker was started, for example on an exception or an unmatched name,
                // the buttons are restored here, because no worker's finally will do it.
                if (!started)
                {
                    this.InitButtons();
                }
            }
        }

        /// <summary>
        /// Only raises DeleteProfile for the selected name; the grid is changed only when
        /// RemoveProfile is called. Without a selected row the exception is logged.
        /// </summary>
        private void OnDeleteClick(object sender, EventArgs e)
        {
            try
            {
                string profileName = this.dataGridView1.SelectedRows[0].Cells[0].Value.ToString();
                this.InvokeDeleteProfile(profileName);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void OnCancelClick(object sender, EventArgs e)
        {
            // Hides rather than closes, so the dialog keeps its profiles and can be shown again.
            this.Hide();
        }

        #region Events Invocation

        /// <summary>
        /// Each Invoke method copies the event to a local first, so an unsubscribe between the null
        /// check and the call cannot leave it null.
        /// </summary>
        private void InvokeEditProfile(string name)
        {
            var e = this.EditProfile;
            if (e != null)
            {
                e(name);
            }
        }

        private void InvokeCreateneProfile()
        {
            var e = this.CreateNewProfile;
            if (e != null)
            {
                e(this, EventArgs.Empty);
            }
        }

        private void InvokeDeleteProfile(string name)
        {
            var e = this.DeleteProfile;
            if (e != null)
            {
                e(name);
            }
        }

        private void InvokeOnFinished()
        {
            var e = this.OnFinished;
            if (e != null)
            {
                // Raised with a null EventArgs, so handlers must not rely on e.
                e(this, null);
            }
        }

        private void InvokeConnectProfile(string name)
        {
            var e = this.ConnectProfile;
            if (e != null)
            {
                e(name);
            }
        }

        private void InvokeDisconnectProfile(string name)
        {
            var e = this.DisconnectProfile;
            if (e != null)
            {
                e(name);
            }
        }

        /// <summary>
        /// Wraps the name and the new flag value in a SetAutoVpnParameter, which is created only
        /// when there is a subscriber.
        /// </summary>
        private void InvokeSetAutoVpn(string name, bool autoVpn)
        {
            Action<SetAutoVpnParameter> e = SetAutoVpn;
            if (e != null)
            {
                var setAutoVpnParameter = new SetAutoVpnParameter(name, autoVpn);
                e(setAutoVpnParameter);
            }
        }

        #endregion
    }
}
