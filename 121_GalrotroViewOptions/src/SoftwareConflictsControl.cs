/*
 * An options page for handling conflicting applications. A checkbox turns conflict handling on,
 * and two radio buttons choose between resolving all applications automatically and choosing them
 * one by one in a checked list box. UpdateView keeps the radio buttons and the list consistent and
 * runs from Init and whenever the checkbox or the auto radio button changes. Applications writes
 * the list box from ConflictingApp items and reads back a fresh list whose Resolved flags are the
 * current check marks.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;

using Galrotro.Contracts.Common;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Options
{
    internal partial class SoftwareConflictsControl : UserControlBase, ISoftwareConflictsView
    {
        /// <summary>
        /// Holds the last assigned applications in list box order; the getter pairs each one with a
        /// check mark by index.
        /// </summary>
        private List<ConflictingApp> applications;

        internal SoftwareConflictsControl(string image) : base(image)
        {
            InitializeComponent();
            InitControls();
        }

        #region Private Functions

        private void InitControls()
        {
            OptionsTitle = Resources.Strings.PageConflictsTitle;
            OptionsFirstTitle = Resources.Strings.PageConflictsSubTitle;

            optionsPageHeader.IconImage = iconImage;
            optionsPageHeader.Title = OptionsTitle;
            optionsPageHeader.FirstTitle = OptionsFirstTitle;
            optionsPageHeader.Location = headerLocation;

            chkManage.Text = Resources.Strings.CBoxManageConflicts;

            rdAutoResolve.Text = Resources.Strings.ConflictOptionsRbAuto;
            rdIndividually.Text = Resources.Strings.ConflictOptionsRbMan;

            lbHeader.Text = Resources.Strings.lblDetectedProducts;
        }

        #endregion

        #region ISoftwareConflictsView Members

        /// <summary>
        /// Assigning a different value raises CheckedChanged and so runs UpdateView.
        /// </summary>
        public bool ManageConflicts
        {
            set
            {
                this.chkManage.Checked = value;
            }
            get
            {
                return chkManage.Checked;
            }
        }

        public bool AutoResolve
        {
            set
            {
                rdAutoResolve.Checked = value;
            }
            get
            {
                return rdAutoResolve.Checked;
            }
        }

        /// <summary>
        /// Checking this unchecks the auto button, whose handler then runs UpdateView.
        /// </summary>
        public bool IndividualResolve
        {
            set
            {
                rdIndividually.Checked = value;
            }
            get
            {
                return rdIndividually.Checked;
            }
        }

        public IEnumerable<ConflictingApp> Applications
        {
            // Null if nothing or null was assigned. Otherwise, for example, with three
            // applications and only index 1 checked, the result has Resolved false, true, false.
            get 
            {
                if (applications == null)
                {
                    return null;
                }

                List<ConflictingApp> apps = new List<ConflictingApp>(applications.Count);
                int i = 0;
                foreach (ConflictingApp app in applications)
                {
                    apps.Add(new ConflictingApp(app.Application, lbApplications.CheckedIndices.Contains(i)));
                    i++;
                }

                return apps;
            }
            set
            {
                lbApplications.Items.Clear();

                if (value == null)
                {
                    applications = null;
                    return;
                }

                foreach (ConflictingApp app in value)
                {
                    // Each item's initial check mark comes from Resolved; UpdateView may later
                    // overwrite it.
                    lbApplications.Items.Add(app.Application, app.Resolved);
                }

                // Stored after filling the list box, so the indices line up with the items just
                // added.
                applications = new List<ConflictingApp>(value);
            }
        }

        public void Init()
        {
            // Call after setting the properties, so the enable states and check marks match the
            // loaded values.
            UpdateView();
        }

        #endregion

        #region Private Event Functions

        private void CheckAllApplications(bool checkedState)
        {
            int count = lbApplications.Items.Count;
            for (int i = 0; i < count; i++)
            {
                lbApplications.SetItemChecked(i, checkedState);
            }
        }

        private void UpdateView()
        {
            if (chkManage.Checked)
            {
                rdAutoResolve.Enabled = true;
                rdIndividually.Enabled = true;

                // When neither button is checked, for example right after management is switched
                // on, auto resolve becomes the default. Setting it raises CheckedChanged, which
                // runs this method again. That nested run finds a consistent state and changes
                // nothing further.
                if (rdAutoResolve.Checked == rdIndividually.Checked)
                {
                    rdAutoResolve.Checked = true;
                    rdIndividually.Checked = false;
                }

                if (rdAutoResolve.Checked)
                {
                    // Auto mode marks every application as resolved and locks the list, so the
                    // getter then reports all Resolved as true.
                    CheckAllApplications(true);
                    lbApplications.Enabled = false;
                    lbApplications.ClearSelected();
                }
                else
                {
                    // Individual mode keeps the existing check marks and lets the user edit them.
                    lbApplications.Enabled = true;
                }
            }
            else
            {
                rdAutoResolve.Enabled = false;
                rdIndividually.Enabled = false;
                // Clearing the auto button can run this method again through its handler; the
                // nested run takes this same branch and changes nothing new.
                rdAutoResolve.Checked = false;
                rdIndividually.Checked = false;

                // With management off, every application is unchecked, so the getter reports all
                // Resolved as false.
                CheckAllApplications(false);
                lbApplications.Enabled = false;
                lbApplications.ClearSelected();
            }
        }

        #endregion

        #region View Interface Members
        bool Contracts.View.IView.Visible { get { return Visible; } set { Visible = value; } }
        bool Contracts.View.IView.Enabled { get { return Enabled; } set { Enabled = value; } }
        #endregion

        private void chkManage_CheckedChanged(object sender, EventArgs e)
        {
            UpdateView();
        }

        private void rdAutoResolve_CheckedChanged(object sender, EventArgs e)
        {
            UpdateView();
        }
    }
}
