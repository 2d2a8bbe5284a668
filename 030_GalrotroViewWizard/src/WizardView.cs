/*
 * Runs a modeless wizard form that walks a chain of IWizardView pages linked by NextScreen and
 * PreviousScreen, starting from the page given to the constructor. All pages share one IMagicItem:
 * ShowWizard loads it, each page receives it on becoming current, leaving a page with saving takes
 * the page's Item back, and Finish saves it and hides the form. MoveToView is the path for every
 * page change and passes over pages whose ShouldShow is false. The form's Name keys the window
 * position stored on close and restored when shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Base.Contracts;
using Galrotro.DataAccessor;
using Galrotro.Resources;

namespace Galrotro.View.Wizard
{
    /// <summary>
    /// Wizard Dialog
    /// </summary>
    public class WizardView : Form, IWizard
    {
        /// <summary>
        /// The page docked in panelMain; null before the first ShowWizard and between leaving one
        /// page and setting the next.
        /// </summary>
        private IWizardView current;
        private IMagicItem magicItem;
        private readonly IWizardView first;
        private IEnumerable<IKeyPreviewHandler> keyPreviewHandlers;

        /// <summary>
        /// These three properties show or hide the buttons rather than disabling them.
        /// </summary>
        public bool EnableNext
        {
            get { return buttonNext.Visible; }
            set { buttonNext.Visible = value; }
        }

        public bool EnablePrevious
        {
            get { return buttonPrevious.Visible; }
            set { buttonPrevious.Visible = value; }
        }

        public bool EnableCancel
        {
            get { return buttonCancel.Visible; }
            set { buttonCancel.Visible = value; }
        }

	    public Point WindowsLocation
	    {
            get { return (new Point(DesktopLocation.X,DesktopLocation.Y)); }
			set { SetDesktopLocation(value.X, value.Y); }
	    }

        public WizardView(string name, IWizardView first, IMagicItem item)
        {
            if (first == null)
            {
                throw new ArgumentNullException("first");
            }

            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            InitializeComponent();

            // Assigned after InitializeComponent, which sets Name to "WizardView"; setting it
            // earlier would be overwritten, and this name keys the stored window position.
            Name = name;

            magicItem = item;
            this.first = first;

            // set button text
            buttonPrevious.Text = Strings.ButtonBack;
            // Next's text is left to UpdateButtons, which picks Next or Finish for each page.
            buttonCancel.Text = Strings.ButtonCancel;
        }
	    public void ShowWizard()
        {
            ShowWizard(null);
        }

	    /// <summary>
	    /// LeaveCurrentView(false) removes any page from an earlier showing without taking its
	    /// Item, so the wizard restarts at the first page with freshly loaded data.
	    /// </summary>
	    public void ShowWizard(Form parent)
        {
            // load the item from the data access layer
            LeaveCurrentView(false);
            magicItem.Load();

            // go to the first screen
            MoveToView(Direction.First);

            if (parent == null)
            {
                Show();
            }
            else
            {
                Show(parent);
            }
        }

        public void CloseWizard()
        {
            SavePreferredLocation();
            // Hides rather than closes, so ShowWizard can show the same form again.
            Hide();
        }

        private void GoToPrevious(object sender, EventArgs e)
        {
            MoveToView(Direction.Backward);
        }

        private void GoToNext(object sender, EventArgs e)
        {
            // we are done with the wizard. save the data and exit
            if (current.NextScreen == null)
            {
                // Reached when the button reads Finish: the last page's data is kept, the item
                // saved and the form hidden.
                LeaveCurrentView(true);
                magicItem.Save();
                CloseWizard();
            }
            else
            {
                MoveToView(Direction.Forward);
            }
        }

        private void CancelWizard(object sender, EventArgs e)
        {
            // Cancel skips LeaveCurrentView and Save, so the item is not saved.
            CloseWizard();
        }

        /// <summary>
        /// Move to a view
        /// Show it on the main panel
        /// </summary>
        /// <param name="direction">Direction to move</param>
        private void MoveToView(Direction direction)
        {
            // Kept before LeaveCurrentView clears current; Forward and Backward read their target
            // from it and so need a current page, while First ignores it.
            IWizardView old = current;
            LeaveCurrentView(true);

            IWizardView newView =
                direction == Direction.Forward ? old.NextScreen :
                direction == Direction.Backward ? old.PreviousScreen : first;

            SetCurrentView(newView);
            // A page whose ShouldShow is false is passed over by repeating the move from that
            // page, unless no page lies beyond it.
            IWizardView beyond = direction == Direction.Backward ? newView.PreviousScreen : newView.NextScreen;
            // Example: with A→B→C and B hidden, Forward from A sets B, finds C beyond, and
            // recurses Forward from B, which leaves B and makes C current. A hidden page at the
            // end of the chain is shown anyway; First continues as Forward.
            if (!newView.ShouldShow && beyond != null)
            {
                MoveToView(direction == Direction.First ? Direction.Forward : direction);
            }

            // Runs after any recursive move returns, acting on whatever page current then holds.
            ShowView();

            // enable / disable buttons
            UpdateButtons();
        }

        /// <summary>
        /// Update Wizard Button State
        /// </summary>
        private void UpdateButtons()
        {
            // Back is disabled on the chain's first page, and Next becomes Finish on its last.
            buttonPrevious.Enabled = !(current.PreviousScreen == null);
            buttonNext.Text = current.NextScreen == null ? Strings.ButtonFinish : Strings.ButtonNext;
        }

        /// <summary>
        /// Show current view
        /// </summary>
        private void ShowView()
        {
            current.UserControl.Dock = DockStyle.Fill;
            panelMain.Controls.Add(current.UserControl);

            Text = current.WizardTitle;
        }

        /// <summary>
        /// Set and prepare next view
        /// </summary>
        /// <param name="view">View</param>
        private void SetCurrentView(IWizardView view)
        {
            current = view;
            // Each page gets the shared item on becoming current, so it sees data taken from
            // earlier pages.
            current.Item = magicItem;
        }

        /// <summary>
        /// Free the current view
        /// </summary>
        /// <param name="save">Save data</param>
        private void LeaveCurrentView(bool save)
        {
            if (current == null) return;

            // SetItemData runs even when save is false; only with save does the page's Item
            // replace the shared item.
            current.SetItemData();
            if (save)
            {
                magicItem = current.Item;
            }

            panelMain.Controls.Remove(current.UserControl);

            current = null;
        }

        /// <summary>
        /// Form has been shown, set the location
        /// </summary>
        /// <param name="e">Event args</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The position is restored only after the form appears, replacing the CenterScreen
            // start; the current position goes with Name into ReadLocation, whose result is
            // applied.
            LoadPreferredLocation();
        }

        private void SavePreferredLocation()
        {
            var savePreferredLocation = new Location(Name, DesktopLocation.X, DesktopLocation.Y);

            MisaliaSettings.SaveLocation(savePreferredLocation);
        }

        private void LoadPreferredLocation()
        {
            var location = new Location(Name, DesktopLocation.X, DesktopLocation.Y);

            location = MisaliaSettings.ReadLocation(location);

            SetDesktopLocation(location.X, location.Y);
        }

        #region Key press handlers

        public IEnumerable<IKeyPreviewHandler> KeyPreviewHandlers
        {
            get { return keyPreviewHandlers; }
            set
            {
                keyPreviewHandlers = value;
                // KeyPreview is on only while handlers are set, so the form sees key presses
                // before the focused control.
                KeyPreview = keyPreviewHandlers != null;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Every handler gets the same event, in enumeration order, before the base handling.
            if (KeyPreviewHandlers != null)
                foreach (IKeyPreviewHandler keyPreviewHandler in KeyPreviewHandlers)
                    keyPreviewHandler.HandleKeyEvent(e);

            base.OnKeyDown(e);
        }

        #endregion

        #region IWizard impl

        string IWizard.Name
        {
            get { return Name; }
        }

        #endregion IWizard impl

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion Dispose

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private FlowLayoutPanel panelControls;
        private Panel panelMain;
        private Button buttonNext;
        private Button buttonCancel;
        private Button buttonPrevious;

        /// <summary>
        /// Buttons flow right to left, so Cancel, added first, sits rightmost, then Next, then
        /// Back; CancelButton makes Escape click Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            panelControls = new System.Windows.Forms.FlowLayoutPanel();
            buttonCancel = new System.Windows.Forms.Button();
            buttonNext = new System.Windows.Forms.Button();
            buttonPrevious = new System.Windows.Forms.Button();
            panelMain = new System.Windows.Forms.Panel();
            panelControls.SuspendLayout();
            SuspendLayout();
            // 
            // panelControls
            // 
            panelControls.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            panelControls.Controls.Add(buttonCancel);
            panelControls.Controls.Add(buttonNext);
            panelControls.Controls.Add(buttonPrevious);
            panelControls.Dock = System.Windows.Forms.DockStyle.Bottom;
            panelControls.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            panelControls.Location = new System.Drawing.Point(0, 406);
            panelControls.Name = "panelControls";
            panelControls.Padding = new System.Windows.Forms.Padding(0, 7, 0, 0);
            panelControls.Size = new System.Drawing.Size(620, 44);
            panelControls.TabIndex = 0;
            // 
            // buttonCancel
            // 
            buttonCancel.BackColor = System.Drawing.SystemColors.Control;
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            buttonCancel.Location = new System.Drawing.Point(542, 10);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 0;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = false;
            buttonCancel.Click += new System.EventHandler(CancelWizard);
            // 
            // buttonNext
            // 
            buttonNext.BackColor = System.Drawing.SystemColors.Control;
            buttonNext.Location = new System.Drawing.Point(461, 10);
            buttonNext.Name = "buttonNext";
            buttonNext.Size = new System.Drawing.Size(75, 23);
            buttonNext.TabIndex = 2;
            buttonNext.Text = "Next";
            buttonNext.UseVisualStyleBackColor = false;
            buttonNext.Click += new System.EventHandler(GoToNext);
            // 
            // buttonPrevious
            // 
            buttonPrevious.BackColor = System.Drawing.SystemColors.Control;
            buttonPrevious.Location = new System.Drawing.Point(380, 10);
            buttonPrevious.Name = "buttonPrevious";
            buttonPrevious.Size = new System.Drawing.Size(75, 23);
            buttonPrevious.TabIndex = 1;
            buttonPrevious.Text = "Back";
            buttonPrevious.UseVisualStyleBackColor = false;
            buttonPrevious.Click += new System.EventHandler(GoToPrevious);
            // 
            // panelMain
            // 
            panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            panelMain.Location = new System.Drawing.Point(0, 0);
            panelMain.Name = "panelMain";
            panelMain.Size = new System.Drawing.Size(620, 406);
            panelMain.TabIndex = 2;
            // 
            // WizardView
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = buttonCancel;
            ClientSize = new System.Drawing.Size(620, 450);
            Controls.Add(panelMain);
            Controls.Add(panelControls);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "WizardView";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "View";
            panelControls.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code

        /// <summary>
        /// First always starts from the constructor's first page; Forward and Backward follow the
        /// current page's links.
        /// </summary>
        private enum Direction
        {
            First = 0,
            Forward = 1,
            Backward = 2
        }
    }
}
