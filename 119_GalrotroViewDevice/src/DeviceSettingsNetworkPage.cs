/*
 * Builds the network page that shows one radio button for each preferred WAN connection mode the
 * device supports, with the device's current mode checked. SetInformation must supply the device
 * model and id before UpdateGuiElements, which asks the model for the supported and selected modes
 * and rebuilds the buttons. Clicking a button passes its mode to the model and then raises
 * OnPreferredWanConnectionChanged. OnRatPreferencesChanged may be called from any thread and
 * rebuilds the buttons on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Contracts.Model;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Resources;

namespace Galrotro.View.Device
{
    /// <summary>
    /// Device preferences page
    /// </summary>
    internal class DeviceSettingsNetworkPage : UserControl
    {
        #region delegates & events
        /// <summary>
        /// Delegate called on preferred WAN connection changed
        /// </summary> 
        internal event MisaliaAction OnPreferredWanConnectionChanged;
        #endregion

        #region fields
        /// <summary>
        /// Holds the heading label, the spacer and the radio buttons, one per line.
        /// </summary>
        protected FlowLayoutPanel FlowIntegrationPanel;
        private readonly Logger logger;
        /// <summary>
        /// Maps each shown mode to its button, so the next rebuild can find and dispose the old
        /// buttons; it stays null until the first rebuild.
        /// </summary>
        private Dictionary<PreferredWanConnection, PrefConnButton> buttonList;

        // Order of UI buttons
        private static PreferredWanConnection[] RatPreferenceDisplayOrder = new[] {
            PreferredWanConnection.Auto,
            PreferredWanConnection.LteOrG3,
            PreferredWanConnection.Lte,
            PreferredWanConnection.G3Preferred,
            PreferredWanConnection.G3Only,
            PreferredWanConnection.GprsPreferred,
            PreferredWanConnection.GprsOnly
        };

        /// <summary>
        /// Set by SetInformation; until then, UpdateGuiElements fails inside its try block and
        /// disables the page.
        /// </summary>
        private IDeviceModel deviceModel;
        private Guid deviceId;
        #endregion

        internal DeviceSettingsNetworkPage()
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.View);

            // InitResources adds controls to the panel, so InitializeComponent must run first to
            // create it.
            InitializeComponent();
            InitResources();
        }

        /// <summary>
        /// Returns true only if at least one button was created. The old buttons are unhooked and
        /// disposed, and new ones are added in display order below the heading and spacer.
        /// </summary>
        private bool SetPrefConButtons(PreferredWanConnection supportedValues, PreferredWanConnection selectedValue)
        {
            if (buttonList != null)
            {
                foreach (var oldButton in buttonList.Values)
                {
                    // Unhooking stops a removed button from still changing the model.
                    oldButton.Click -= OnSelectionClicked;
                    FlowIntegrationPanel.Controls.Remove(oldButton);
                    oldButton.Dispose();
                }
            }
            buttonList = new Dictionary<PreferredWanConnection, PrefConnButton>();
            var buttonSet = false;

            try
            {
                // Walking the fixed array, rather than the flags, sets the button order.
                foreach (var wanConnection in RatPreferenceDisplayOrder)
                {
                    // For example, if supportedValues holds only the Lte and G3Only flags, just
                    // those two buttons appear, Lte first.
                    var isSupported = IsSupported(wanConnection, supportedValues);
                    if (isSupported && !buttonList.ContainsKey(wanConnection))
                    {
                        // If selectedValue names a mode that is not supported, no button is
                        // checked.
                        var isChecked = selectedValue == wanConnection;
                        var button = SupplyButton(wanConnection, isChecked);
                        buttonList.Add(wanConnection, button);
                        logger.Log(TraceLevel.Info, "{0}: {1} option is supported.",
                                   "DeviceSettingsNetworkPage.SetPrefConButtons",
                                   wanConnection.ToString());
                        buttonSet = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // If creating a button fails, the buttons already added stay, and the return value
                // still reports whether any were made.
                logger.Log(TraceLevel.Error, ex);
            }

            return buttonSet;
        }

        private bool IsSupported(PreferredWanConnection currentValue, PreferredWanConnection supportedValues)
        {
            // This is a flag test: the result is true when the two values share any bit.
            return ((supportedValues & currentValue) != 0);
        }

        private void InitResources()
        {
            FlowIntegrationPanel.AutoSize = true;

            SupplyLabel(Strings.MobileDeviceNetworkSelection);
            AddSpace();
        }

        private Font NewFontSize(Font font, float fsize)
        {
            if (font != null)
            {
                font = new Font(font.Name, fsize, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
            }
            return font;
        }

        #region private methods
        /// <summary>
        /// Builds the caption from a resource format and the profile's display name for the network
        /// type. A value with no case gets an empty caption.
        /// </summary>
        private PrefConnButton SupplyButton(PreferredWanConnection connection, bool isChecked)
        {
            var text = string.Empty;
            switch (connection)
            {
                case PreferredWanConnection.GprsOnly:
                    text = string.Format(Strings.OnlyString, OpcoSettings.Profile.DisplayNames.GPRS);
                    break;
                case PreferredWanConnection.G3Only:
                    text = string.Format(Strings.OnlyString, OpcoSettings.Profile.DisplayNames.G3);
                    break;
                case PreferredWanConnection.GprsPreferred:
                    text = string.Format(Strings.PreferredString, OpcoSettings.Profile.DisplayNames.GPRS);
                    break;
                case PreferredWanConnection.G3Preferred:
                    text = string.Format(Strings.PreferredString, OpcoSettings.Profile.DisplayNames.G3);
                    break;
                case PreferredWanConnection.Auto:
                    // Auto is shown as LTE preferred, not as a separate "automatic" label.
                    text = string.Format(Strings.PreferredString, OpcoSettings.Profile.DisplayNames.LTE);
                    break;
                case PreferredWanConnection.Lte:
                    text = string.Format(Strings.OnlyString, OpcoSettings.Profile.DisplayNames.LTE);
                    break;
                case PreferredWanConnection.LteOrG3:
                    text = string.Format(Strings.OnlyString, OpcoSettings.Profile.DisplayNames.LTEOrG3);
                    break;
            }

            var ret = new PrefConnButton(connection, text)
                {
                    Checked = isChecked
                };
            // Radio buttons in the same panel check and uncheck one another, and Click then pushes
            // the new choice to the model.
            ret.Click += OnSelectionClicked;
            AddItem(ret, text);
            return ret;
        }

        /*
         * Aligns the text with the associated radio button
         */
        private void SupplyLabel(string text)
        {
            // Added anchor for alignment, margin for position
            var label = new Label
                {
                    AutoSize = true, 
                    Location = new Point(0, 0), 
                    Anchor = (AnchorStyles.Top | AnchorStyles.Left), 
                    Margin = new Padding(0),
                    Padding = new Padding(0),
                    Size = new Size(150, 35),
                    MinimumSize = new Size(0, 35),
                    Text = text
                };
            // Its 35-pixel minimum height lines the heading up with the radio buttons below it.
            AddItem(label, text);
        }

        private void AddItem(Control control, string text, RowStyle style = null)
        {
            control.AutoSize = true;
            // The text is set again even though callers have already given the control its text.
            control.Text = text;

            FlowIntegrationPanel.Controls.Add(control);
            // A flow break after each control makes the left-to-right panel stack its items
            // vertically.
            FlowIntegrationPanel.SetFlowBreak(control,true);
        }

		private void AddSpace()
        {
            // The spacer height depends on the horizontal DPI: below 100 or above 135 it is 2
            // pixels, otherwise 5. For example, 96 gives 2, 120 gives 5 and 144 gives 2.
            var dpiWidth = EnvironmentData.GetInstance().OperatingSystem.DotsPerInch.Width;
            var sp = (dpiWidth < 100 || dpiWidth > 135) ? new Label
                {
                    MinimumSize = new Size(0, 2), MaximumSize = new Size(0, 2)
                } : new Label
                    {
                        MinimumSize = new Size(0, 5), MaximumSize = new Size(0, 5)
                    };
            FlowIntegrationPanel.Controls.Add(sp);
            FlowIntegrationPanel.SetFlowBreak(sp, true);
        }

        #endregion

        /// <summary>
        /// Only stores the values; it does not refresh the page until UpdateGuiElements is called.
        /// </summary>
        internal void SetInformation(IDeviceModel deviceModel, Guid deviceId)
        {
            this.deviceModel = deviceModel;
            this.deviceId = deviceId;
        }

        /// <summary>
        /// Enable/disable the network selection control
        /// </summary>
        internal bool UpdateGuiElements()
        {
            // Stays false on any exception, so failures leave the page disabled.
            var showComponents = false;
            try
            {
                // Caps the auto-sizing panel at the page's client area, so a long list cannot grow
                // past the page.
                FlowIntegrationPanel.MaximumSize = new Size(ClientSize.Width, ClientSize.Height);

                PreferredWanConnection supported, selected;
                deviceModel.GetSelectedAndSupportedRatPreferences(deviceId, out supported, out selected);

                // The setting-allowed check only runs when at least one mode is shown.
                var showButtons = SetPrefConButtons(supported, selected);
                if (showButtons)
                {
                    showComponents = deviceModel.IsSettingCurrentRatPreferenceAllowed(deviceId);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }

            // The whole page is disabled, not hidden, when no mode is supported or changing it is
            // not allowed.
            Enabled = showComponents;

            return showComponents;
        }

        private void InitializeComponent()
        {
            this.FlowIntegrationPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.FlowIntegrationPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // FlowIntegrationPanel
            // 
            this.FlowIntegrationPanel.AutoSize = true;
            this.FlowIntegrationPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.FlowIntegrationPanel.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            this.FlowIntegrationPanel.Location = new System.Drawing.Point(25, 25);
            this.FlowIntegrationPanel.Name = "FlowIntegrationPanel";
            this.FlowIntegrationPanel.Margin = new System.Windows.Forms.Padding(25, 25, 5, 5);
            this.FlowIntegrationPanel.Name = "FlowIntegrationPanel";
            this.FlowIntegrationPanel.Size = new System.Drawing.Size(480, 16);
            this.FlowIntegrationPanel.TabIndex = 0;
            // 
            // DeviceSettingsNetworkPage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.FlowIntegrationPanel);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "DeviceSettingsNetworkPage";
            this.Size = new System.Drawing.Size(500, 301);
            this.FlowIntegrationPanel.ResumeLayout(false);
            this.FlowIntegrationPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// A radio button that remembers which connection mode it stands for, so the click handler
        /// can read the mode back from the sender.
        /// </summary>
        private class PrefConnButton : RadioButton
        {
            private PrefConnButton(PreferredWanConnection preferredWanConnection)
            {
                PreferredWanConnection = preferredWanConnection;
            }

            internal PrefConnButton(PreferredWanConnection preferredWanConnection, string displayName) 
                : this(preferredWanConnection)
            {
                Text = displayName;
            }

            internal PreferredWanConnection PreferredWanConnection { get; private set; }
        }

        /// <summary>
        /// action that is fired when RAT preferences change
        /// </summary>
        internal void OnRatPreferencesChanged()
        {
            // Invoke blocks until the re-entered call has rebuilt the buttons on the UI thread.
            if (InvokeRequired)
            {
                var deleg = new MethodInvoker(() => OnRatPreferencesChanged());
                Invoke(deleg);
                return;
            }

            UpdateGuiElements();
        }

        /// <summary>
        /// event invoked when network selection option is clicked
        /// </summary>
        private void OnSelectionClicked(object sender, EventArgs e)
        {
            var button = sender as PrefConnButton;
            // Only PrefConnButton clicks carry a mode, so any other sender is ignored.
            if (button == null) return;

            var connection = button.PreferredWanConnection;
            // The model is updated before subscribers are told, so handlers see the new
            // preference.
            deviceModel.SetCurrentRatPreference(connection);

            // The delegate is copied first, so a handler removed between the null check and the
            // call does not cause a null call.
            var action = OnPreferredWanConnectionChanged;
            if (action != null) action();
        }
    }
}
