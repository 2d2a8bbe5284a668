/*
 * Builds the network page's list of radio buttons, one per supported preferred connection type,
 * and reports clicks as requests to change the preference. The constructor adds a heading and a
 * DPI-dependent spacer once. Each UpdateGuiElements call then disposes the previous buttons and
 * adds new ones after the heading in a fixed display order, checking the button whose value equals
 * the selected one. The page is enabled only when at least one button exists and changing is
 * allowed. The dialog uses that result to choose its opening tab. Clicks only raise
 * CurrentRatPreferenceShouldBeChanged; the page never changes the preference itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;

using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace Galrotro.View.SecondaryWindows
{
    internal partial class DeviceSettingsNetworkPage : UserControl
    {
        /// <summary>
        /// Sets which values can get a button and in what top-to-bottom order; a supported flag
        /// missing from this list never gets one.
        /// </summary>
        private static PreferredWanConnection[] RatPreferenceDisplayOrder = new PreferredWanConnection[]
        {
            PreferredWanConnection.Lte, 
            PreferredWanConnection.LteWith3G, 
            PreferredWanConnection.LteOnly,
            PreferredWanConnection.ThreeGPreferred,
            PreferredWanConnection.ThreeG, 
            PreferredWanConnection.GprsPreferred, 
            PreferredWanConnection.Gprs
        };
        private readonly Logger logger;
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        protected FlowLayoutPanel FlowIntegrationPanel;

        /// <summary>
        /// Maps each shown value to its button; it is null until the first update and is replaced
        /// on every update.
        /// </summary>
        private Dictionary<PreferredWanConnection, PrefConnButton> buttonList;

        internal event Action<PreferredWanConnection> CurrentRatPreferenceShouldBeChanged;

        internal DeviceSettingsNetworkPage(IL2CoreGuiSeparation coreGuiSeparation)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui);
            this.coreGuiSeparation = coreGuiSeparation;
            InitializeComponent();
            InitResources();
        }

        /// <summary>
        /// A radio button that carries the connection value it stands for; the value is fixed at
        /// construction.
        /// </summary>
        class PrefConnButton : RadioButton
        {
            private PrefConnButton(PreferredWanConnection preferredWanConnection)
            {
                PreferredWanConnection = preferredWanConnection;
            }

            internal PrefConnButton(PreferredWanConnection preferredWanConnection, string displayName) : this(preferredWanConnection)
            {
                Text = displayName;
            }

            internal PreferredWanConnection PreferredWanConnection
            {
                get;
                private set;
            }
        }

        private bool SetPrefConButtons(PreferredWanConnection supportedValues, PreferredWanConnection selectedValue)
        {
            // The old buttons are removed from the panel and disposed before rebuilding, so
            // repeated updates do not stack buttons; the heading and spacer stay in place.
            if (buttonList != null)
            {
                foreach (var oldButton in buttonList.Values)
                {
                    FlowIntegrationPanel.Controls.Remove(oldButton);
                    oldButton.Dispose();
                }
            }

            buttonList = new Dictionary<PreferredWanConnection, PrefConnButton>();

            // Becomes true once at least one button is made; it is the method's result.
            bool isImplemented = false;

            try
            {
                bool isSupported;
                bool isChecked;
                PrefConnButton prefConButton;

                foreach (var candidate in RatPreferenceDisplayOrder)
                {
                    isSupported = IsSupported(candidate, supportedValues);
                    if (isSupported == true)
                    { 
                        // Guards Add, which would throw if the display order listed a value twice.
                        if (buttonList.ContainsKey(candidate)==false)
                        { 
                            // Only an exact match is checked, so if the selected value is
                            // unsupported or a combination of flags, no button starts checked.
                            isChecked = selectedValue == candidate;
                            prefConButton = SupplyButton(candidate, isChecked);
                            buttonList.Add(candidate, prefConButton);
                            logger.Log(TraceLevel.Info, "{0}: {1} option is supported.", "DeviceSettingsNetworkPage.SetPrefConButtons", candidate.ToString());

                            isImplemented = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An error mid-loop is logged, and the buttons made before it are kept and still
                // count toward the result.
                logger.Log(TraceLevel.Error, ex);
            }
            return isImplemented;
        }

        private bool IsSupported(PreferredWanConnection currentValue, PreferredWanConnection supportedValues)
        {
            // Treats the enum as flags, so a candidate counts as supported when it shares any bit
            // with supportedValues; with supportedValues = Lte | ThreeG, candidate ThreeG gives a
            // nonzero AND and is supported.
            return (supportedValues & currentValue) != 0;
        }

        /// <summary>
        /// Runs once from the constructor, so the heading and spacer always sit above the buttons
        /// added later.
        /// </summary>
        private void InitResources()
        {
            FlowIntegrationPanel.AutoSize = true;
            SupplyLabel(Resources.Strings.MobileDeviceNetworkSelection);
            AddSpace();
        }

        private Font NewFontSize(Font font, float fsize)
        {
            // A null font is returned unchanged; otherwise a new font with only the size replaced
            // is returned.
            if (font != null)
            {
                font = new Font(font.Name, fsize, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
            }
            return font;
        }

        private DeviceSettingsNetworkPage.PrefConnButton SupplyButton(PreferredWanConnection connection, bool isChecked)
        {
            var text = string.Empty;
            // Captions fill the Only or Preferred template with the operator display name from
            // coreGuiSeparation; a value without a case keeps an empty caption.
            switch (connection)
            {
                case PreferredWanConnection.Gprs:
                    text = string.Format(Resources.Strings.OnlyString, coreGuiSeparation.OpcoProfileDisplayGprs);
                    break;
                case PreferredWanConnection.ThreeG:
                    text = string.Format(Resources.Strings.OnlyString, coreGuiSeparation.OpcoProfileDisplay3G);
                    break;
                case PreferredWanConnection.GprsPreferred:
                    text = string.Format(Resources.Strings.PreferredString, coreGuiSeparation.OpcoProfileDisplayGprs);
                    break;
                case PreferredWanConnection.ThreeGPreferred:
                    text = string.Format(Resources.Strings.PreferredString, coreGuiSeparation.OpcoProfileDisplay3G);
                    break;
                case PreferredWanConnection.Lte:
                    text = string.Format(Resources.Strings.PreferredString, coreGuiSeparation.OpcoProfileDisplayLte);
                    break;
                case PreferredWanConnection.LteOnly:
                    text = string.Format(Resources.Strings.OnlyString, coreGuiSeparation.OpcoProfileDisplayLte);
                    break;
                case PreferredWanConnection.LteWith3G:
                    text = string.Format(Resources.Strings.OnlyString, coreGuiSeparation.OpcoProfileDisplayLteOr3G);
                    break;
            }

            var btn = new PrefConnButton(connection, text)
            {
                Checked = isChecked
            };
            // Each button is wired to report clicks and then appended to the panel after any
            // existing controls.
            btn.Click += OnSelectionClicked;
            AddItem(btn, text);

            return btn;
        }

        private void SupplyLabel(string text)
        {
            // MinimumSize keeps the heading row at least 35 pixels high even though it auto-sizes.
            var label = new Label()
            {
                AutoSize = true,
                Location = new Point(0, 0),
                Anchor = AnchorStyles.Top | AnchorStyles.Left,
                Margin = new Padding(0),
                Padding = new Padding(0),
                Size = new Size(150, 35),
                MinimumSize = new Size(0, 35),
                Text = text
            };

            AddItem(label, text);
        }

        private void AddItem(Control control, string text, RowStyle style = null)
        {
            control.AutoSize = true;
            control.Text = text;

            FlowIntegrationPanel.Controls.Add(control);
            // The flow break ends the row after each control, so the left-to-right panel lays
            // items out as a vertical list.
            FlowIntegrationPanel.SetFlowBreak(control, true);
        }

        private void AddSpace()
        {
            var dotsPerInchWidth = coreGuiSeparation.EnvironmentOperatingDotsPerInch.Width;
            // Horizontal DPI outside 100 to 135 gives a 2-pixel gap, otherwise 5 pixels; for
            // example 96 gives 2, 120 gives 5 and 144 gives 2.
            var label = (dotsPerInchWidth < 100 || dotsPerInchWidth > 135) ?
                new Label() { MinimumSize = new Size(0, 2), MaximumSize = new Size(0, 2) }
                :
                new Label() { MinimumSize = new Size(0, 5), MaximumSize = new Size(0, 5) };

            FlowIntegrationPanel.Controls.Add(label);
            FlowIntegrationPanel.SetFlowBreak(label, true);
        }

        internal bool UpdateGuiElements(PreferredWanConnection supportedRatPreferences, PreferredWanConnection selectedRatPreference, bool settingCurrentRatPreferenceIsAllowed)
        {
            bool isEnabled = false;

            try
            {
                // Caps the panel at the page's current client size before the buttons are added.
                FlowIntegrationPanel.MaximumSize = new Size(ClientSize.Width, ClientSize.Height);
                var supportedOptionsHasBeenFound = SetPrefConButtons(supportedRatPreferences, selectedRatPreference);

                // Enabled only if a button exists and changing is allowed; if the rebuild throws,
                // the value stays false.
                isEnabled = supportedOptionsHasBeenFound ? settingCurrentRatPreferenceIsAllowed : false;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }

            // Disabling the page also disables every radio button on it, and the dialog reads the
            // same value as the result.
            Enabled = isEnabled;
            return isEnabled;
        }

        internal void UpdateRatPreferences(PreferredWanConnection supportedRatPreferences, PreferredWanConnection selectedRatPreference, bool settingCurrentRatPreferenceIsAllowed)
        {
            // Runs the same rebuild but drops its result.
            UpdateGuiElements(supportedRatPreferences, selectedRatPreference, settingCurrentRatPreferenceIsAllowed);
        }

        private void OnSelectionClicked(object sender, EventArgs e)
        {
            var select = sender as PrefConnButton;
            // Clicks from any control other than a PrefConnButton are ignored.
            if (select == null)
            {
                return;
            }

            var connection = select.PreferredWanConnection;
            // Standard radio-button behaviour already checks the clicked button; subscribers only
            // learn the requested value.
            CurrentRatPreferenceShouldBeChanged?.Invoke(connection);
        }

    }
}
