/*
 * Builds the shared modal dialog for editing a shortcut's location, label, tooltip and parameters,
 * which the program and VPN dialogs extend. The constructor lays out the form, then creates the
 * four input fields and wires the OK, Cancel and browse buttons. The fields are not placed on the
 * form here: subclasses call RebuildRows and the flow-panel helpers to put them and their own
 * controls into FlowIntegrationPanel. The OK and Cancel handlers set Result, and ShowView reads
 * Result after the modal loop ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Core.Contracts;
using Galrotro.Resources;
using Galrotro.View.Shared;
using DialogResult = System.Windows.Forms.DialogResult;
using HelpEventArgs = System.Windows.Forms.HelpEventArgs;
using HelpNavigator = System.Windows.Forms.HelpNavigator;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace Galrotro.Gui.View.Shortcut
{
    internal class ShortcutSettingsBase : DialogFormBase
    {
        /// <summary>
        /// Stays at default(DialogResult), which is None, unless OK or Cancel is clicked, so
        /// closing the window another way makes ShowView return false.
        /// </summary>
        internal DialogResult Result { get; set; }

        internal string ProgramLocation
        {
            get { return ShortcutLocation.Content; }
            set { ShortcutLocation.Content = value; }
        }

        internal string ProgramLabel
        {
            get { return ShortcutLabel.Content; }
            set { ShortcutLabel.Content = value; }
        }

        internal string ProgramTooltip
        {
            get { return ShortcutTooltip.Content; }
            set { ShortcutTooltip.Content = value; }
        }

        internal string ProgramParameters
        {
            get { return ShortcutParameters.Content; }
            set { ShortcutParameters.Content = value; }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this value is already 35 when
        /// InitializeResources applies it as the label field's MaxLength.
        /// </summary>
        internal int maxShortcutLength = 35;

        protected readonly IL2CoreGuiSeparation coreGuiSeparation;
        protected SelectionField ShortcutLocation;
        protected SelectionField ShortcutLabel;
        protected SelectionField ShortcutTooltip;
        protected SelectionField ShortcutParameters;
        private IContainer components;
        private GroupBox GroupSettings;
        protected FlowLayoutPanel FlowIntegrationPanel;

        protected ShortcutSettingsBase(IL2CoreGuiSeparation coreGuiSeparation)
        {
            this.coreGuiSeparation = coreGuiSeparation;

            // Required designer stuff
            InitializeComponent();
            // Must follow InitializeComponent, because the field widths come from GroupSettings
            // and the buttons must already exist.
            InitializeResources();
            // Needs ShortcutLocation, which InitializeResources creates.
            RegisterEvents();
        }

        internal ShortcutSettingsBase(IL2CoreGuiSeparation coreGuiSeparation, string location, string label,
            string tooltip, string parameters)
            : this(coreGuiSeparation)
        {
            // Runs after the chained constructor, so the fields exist and their event handlers are
            // already attached when these values are written.
            ProgramLocation = location;
            ProgramLabel = label;
            ProgramTooltip = tooltip;
            ProgramParameters = parameters;
        }

        #region public interface

        public bool ShowView()
        {
            // Blocks until the form closes, so Result holds whatever the last OK or Cancel handler
            // set.
            ShowDialog();
            return Result == DialogResult.OK;
        }
        #endregion
        #region Initialize resources

        private void InitializeResources()
        {
            // Internationalization

            Text = Strings.ShortcutSettingsHeader;

            // init Cancel/Ok buttons
            var buttons = new List<Button>() {btnCancel, btnOK};
            btnOK.Text = Strings.ButtonOK;
            btnCancel.Text = Strings.ButtonCancel;
            ConfigureButtons(buttons);
            ShowIcon = false;

            // init standard fields
            ShortcutLocation = new SelectionField(Strings.ShortcutSettingsLocation)
            {
                Dock = DockStyle.Top,
                ContentSize = new System.Drawing.Size(GroupSettings.Size.Width - 10, 25),
            };

            // The label field alone is capped at maxShortcutLength characters.
            ShortcutLabel = new SelectionField(Strings.ShortcutSettingsLabel)
            {
                Dock = DockStyle.Top,
                ContentSize = new System.Drawing.Size(GroupSettings.Size.Width - 10, 25),
                MaxLength = maxShortcutLength
            };

            ShortcutTooltip = new SelectionField(Strings.ShortcutSettingsTooltip)
            {
                Dock = DockStyle.Top,
                ContentSize = new System.Drawing.Size(GroupSettings.Size.Width - 10, 25),
            };

            // Each field's width is GroupSettings' width minus 10: 509 - 10 = 499 with the
            // designer size.
            ShortcutParameters = new SelectionField(Strings.StringParameter)
            {
                Dock = DockStyle.Top,
                ContentSize = new System.Drawing.Size(GroupSettings.Size.Width - 10, 25),
            };

            // customization
            ShortcutLocation.Browse.Text = Strings.ButtonBrowse;
            ShortcutLocation.Browse.Visible = true;
        }
       
        protected void RegisterEvents()
        {
            // handle button click
            btnCancel.Click += OnCancelClick;
            btnOK.Click += OnOkClick;
            ShortcutLocation.Browse.Click += OnBrowseClick;
        }
        #endregion

        protected void DeregisterEvents()
        {
            btnCancel.Click -= OnCancelClick;
            btnOK.Click -= OnOkClick;
            ShortcutLocation.Browse.Click -= OnBrowseClick;
        }

        /// <summary>
        /// True only when every bit of testValue is set in options. For example, with options
        /// NotifyIcon|AutoStart and testValue AutoStart, the mask gives AutoStart, so the result is
        /// true.
        /// </summary>
        protected static bool SetChecked(IntegrationOptions options, IntegrationOptions testValue)
        {
            return ((options & testValue) == testValue);
        }

        /// <summary>
        /// Subclasses OR the results of these calls together to build an IntegrationOptions value
        /// from their checkboxes.
        /// </summary>
        protected static IntegrationOptions GetChecked(bool isChecked, IntegrationOptions optionValue)
        {
            return isChecked ? optionValue : IntegrationOptions.NoIntegration;
        }

        /// <summary>
        /// The first control is added without a flow break and the second with one, so both share a
        /// row that ends after addControl.
        /// </summary>
        protected void IntegrateObject(Control control, Control addControl)
        {
            SetFlowControl(control, false);
            SetFlowControl(addControl, true);
        }

        protected void IntegrateObject(Control control)
        {
            SetFlowControl(control, true);
        }

        protected void AddObject(Control control)
        {
            SetFlowControl(control, true);
        }

        /// <summary>
        /// A control already in the panel is left alone, including its existing flow-break setting,
        /// so repeated calls cannot duplicate it or move it.
        /// </summary>
        protected void SetFlowControl(Control control, bool setBreak)
        {
            if (!FlowIntegrationPanel.Controls.Contains(control))
            {
                FlowIntegrationPanel.Controls.Add(control);
                if (setBreak)
                {
                    FlowIntegrationPanel.SetFlowBreak(control, true);
                }
            }
        }

        protected void RemoveControl(Control control)
        {
            if (FlowIntegrationPanel.Controls.Contains(control))
            {
                FlowIntegrationPanel.Controls.Remove(control);
            }
        }

        /// <summary>
        /// Each field gets its own row. Controls that subclasses add before this call stay above
        /// these rows, and controls added later go below them.
        /// </summary>
        protected void RebuildRows()
        {
            SetFlowControl(ShortcutLocation, true);
            SetFlowControl(ShortcutLabel, true);
            SetFlowControl(ShortcutTooltip, true);
            SetFlowControl(ShortcutTooltip, true);
            SetFlowControl(ShortcutParameters, true);
        }

        #region event handlers

        protected virtual void OnHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            try
            {
                // Any exception from showing help is caught and discarded, so the dialog stays
                // usable.
                DisplayMessages.ShowHelp(this, coreGuiSeparation.EnvironmentLanguagesHelpfileMobileConnect, HelpNavigator.Topic, QualaliaHelpTopics.SettingsAddSettings);
            }
            catch (Exception)
            {
            }
        }

        protected virtual void OnBrowseClick(object sender, EventArgs e)
        {
            var openFile = new OpenFileDialog();

            // Nothing changes unless the user confirms the file dialog.
            if ((openFile.ShowDialog() == DialogResult.OK) && openFile.CheckFileExists)
            {
                // shortcuts is empty by default, no need to check as the new field is empty
                if (ProgramLocation == openFile.FileName)
                {
                    // ignore
                    return;
                }
                // Re-picking the current path returns before this point, which leaves any label or
                // tooltip the user already edited untouched.
                ProgramLocation = openFile.FileName;
                //determine only name
                string data = openFile.FileName;
                // Keeps the text after the last backslash, then the text before the first dot. For
                // example, C:\Tools\my.app.exe gives my.app.exe and then my. Split always returns
                // at least one element, so both guards pass.
                var split = openFile.FileName.Split('\\');
                if (split.Length > 0)
                    data = split[split.Length - 1];
                split = data.Split('.');
                if (split.Length > 0)
                    data = split[0];

                ProgramLabel = data;
                // The tooltip starts as a copy of the derived label.
                ProgramTooltip = ProgramLabel;
            }
        }

        protected virtual void OnCancelClick(object sender, EventArgs e)
        {
            // Clearing the location lets callers that read ProgramLocation see that nothing was
            // chosen.
            ProgramLocation = null;
            Result = DialogResult.Cancel;
        }

        protected virtual void OnOkClick(object sender, EventArgs e)
        {
            Result = DialogResult.OK;
            Close();
        }
        #endregion

        #region Dispose & Designer stuff
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the settings group is 509x355 and docked at the top, and the buttons
        /// sit below it at y=363 in a 515x410 client area.
        /// </summary>
        private void InitializeComponent()
        {
            this.GroupSettings = new System.Windows.Forms.GroupBox();
            this.FlowIntegrationPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.GroupSettings.SuspendLayout();
            this.FlowIntegrationPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.AutoSize = true;
            this.btnOK.Location = new System.Drawing.Point(324, 363);
            this.btnOK.Margin = new System.Windows.Forms.Padding(2);
            this.btnOK.Size = new System.Drawing.Size(72, 23);
            // 
            // btnCancel
            // 
            this.btnCancel.AutoSize = true;
            this.btnCancel.Location = new System.Drawing.Point(402, 363);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(2);
            this.btnCancel.Size = new System.Drawing.Size(72, 23);
            // 
            // GroupSettings
            // 
            this.GroupSettings.BackColor = System.Drawing.Color.Transparent;
            this.GroupSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
            this.GroupSettings.AutoSizeMode = ((System.Windows.Forms.AutoSizeMode)(System.Windows.Forms.AutoSizeMode.GrowOnly));
            this.GroupSettings.Controls.Add(this.FlowIntegrationPanel);
            this.GroupSettings.Dock = System.Windows.Forms.DockStyle.Top;
            this.GroupSettings.Location = new System.Drawing.Point(0, 0);
            this.GroupSettings.Margin = new System.Windows.Forms.Padding(2);
            this.GroupSettings.Name = "GroupSettings";
            this.GroupSettings.Padding = new System.Windows.Forms.Padding(2);
            this.GroupSettings.Size = new System.Drawing.Size(509, 355);
            this.GroupSettings.TabIndex = 2;
            this.GroupSettings.TabStop = false;
            // 
            // FlowIntegrationPanel
            // 
            this.FlowIntegrationPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.FlowIntegrationPanel.AutoSize = true;
            this.FlowIntegrationPanel.AutoSizeMode = ((System.Windows.Forms.AutoSizeMode)(System.Windows.Forms.AutoSizeMode.GrowAndShrink));
            this.FlowIntegrationPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
            this.FlowIntegrationPanel.Location = new System.Drawing.Point(16, 16);
            this.FlowIntegrationPanel.Margin = new System.Windows.Forms.Padding(2);
            this.FlowIntegrationPanel.Name = "FlowIntegrationPanel";
            this.FlowIntegrationPanel.Size = new System.Drawing.Size(505, 285);
            this.FlowIntegrationPanel.TabIndex = 4;
            // 
            // ShortcutSettingsBase
            // 
            this.AutoSize = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(515, 410);
            this.Controls.Add(this.GroupSettings);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShortcutSettingsBase";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Shortcut Settings";
            this.Controls.SetChildIndex(this.GroupSettings, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.GroupSettings.ResumeLayout(false);
            this.FlowIntegrationPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
