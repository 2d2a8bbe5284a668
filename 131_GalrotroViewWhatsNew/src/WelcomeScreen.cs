/*
 * A fixed-size, non-resizable window that hosts user controls docked to fill it and can be shown
 * owned by a parent form or on its own. When first shown, it looks up a stored desktop position
 * for the form's Name, passing the current position along, and moves there. CloseView saves the
 * current position and hides the form instead of disposing it. Key presses go to any assigned key
 * preview handlers before normal handling.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.View;
using Galrotro.DataAccessor;

namespace Galrotro.View.WhatsNew
{
    public class WelcomeScreen : Form, IWelcomeScreenView
    {
        private IEnumerable<IKeyPreviewHandler> keyPreviewHandlers;

        private IContainer components;

        public Point WindowsLocation
        {
            get
            {
                Point currentLocation = DesktopLocation;
                return new Point(currentLocation.X, DesktopLocation.Y);
            }
            set { SetDesktopLocation(value.X, value.Y); }
        }

        public WelcomeScreen()
        {
            InitializeComponent();

            // In design mode the settings lookup for the title is skipped.
            if (DesignMode) return;
            SetStringResources();
        }

        public void AddUserControl(IUserControl userControl)
        {
            Controls.Add(userControl.UserControl);
            userControl.UserControl.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// method to Show form.
        /// </summary>
        public void ShowView()
        {
            ShowView(null);
        }

        /// <summary>
        /// method to Show form.
        /// </summary>
        /// <param name="parent"></param>
        public void ShowView(Form parent)
        {
            if (parent == null)
            {
                Show();
                return;
            }

            Show(parent);
        }

        public void CloseView()
        {
            SavePreferredLocation();
            // The position is saved before hiding. Hiding keeps the form alive so ShowView can
            // show it again.
            Hide();
        }

        private void SetStringResources()
        {
            Text = OpcoSettings.Profile.DisplayNames.ApplicationName;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Runs after the CenterScreen start position has placed the form, so the stored
            // position overrides the centering.
            LoadPreferredLocation();
        }

        private void SavePreferredLocation()
        {
            Base.Contracts.Location preferredLocation = new Base.Contracts.Location(Name, DesktopLocation.X, DesktopLocation.Y);
            MisaliaSettings.SaveLocation(preferredLocation);
        }

        private void LoadPreferredLocation()
        {
            Base.Contracts.Location preferredLocation = new Base.Contracts.Location(Name, DesktopLocation.X, DesktopLocation.Y);
            preferredLocation = MisaliaSettings.ReadLocation(preferredLocation);
            SetDesktopLocation(preferredLocation.X, preferredLocation.Y);
        }

        public IEnumerable<IKeyPreviewHandler> KeyPreviewHandlers
        {
            get { return keyPreviewHandlers; }
            set
            {
                keyPreviewHandlers = value;
                // KeyPreview is enabled only while handlers are assigned, so the form gets key
                // events before the focused child control. Setting null turns it off.
                KeyPreview = (keyPreviewHandlers != null);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (KeyPreviewHandlers != null)
            {
                foreach (IKeyPreviewHandler keyPreviewHandler in KeyPreviewHandlers)
                {
                    // Every handler gets the same event args in sequence, and base handling still
                    // runs afterwards.
                    keyPreviewHandler.HandleKeyEvent(e);
                }
            }

            base.OnKeyDown(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(620, 470);
            FormBorderStyle = FormBorderStyle.Fixed3D;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "WelcomeScreen";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "View";
            ResumeLayout(false);
        }

        /// <summary>
        /// Returns "WelcomeScreen", the value set in InitializeComponent, which is also the key for
        /// the saved location.
        /// </summary>
        string IWelcomeScreenView.Name
        {
            get { return Name; }
        }
    }
}
