/*
 * Provides the dialog for a Wi-Fi shortcut. The constructor passes the program's path, name,
 * tooltip and arguments to the shared shortcut settings base, then adds a selection box filled
 * from the supplied choices. Changes to the location, the label or the selection all go to one
 * handler, which recomputes whether OK is enabled, so OK turns on only when all three hold
 * non-empty text. Pressing F1 opens a fixed topic in the help file supplied by the core separation
 * object.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Core.Contracts;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.Shortcut
{
    internal class ShortcutSettingsWiFi : ShortcutSettingsBase
    {
        #region Fields

        private SelectionBox wifiClientBox;

        #endregion

        #region Construction

        internal ShortcutSettingsWiFi(IL2CoreGuiSeparation coreGuiSeparation, IProgram program, IEnumerable<string> selections)
            : base(coreGuiSeparation, program.Path, program.Name, program.Tooltip, program.Arguments)
        {
            InitializeResources(selections);
            // The check runs once after setup so the OK button matches the starting contents
            // before any change event arrives.
            OnContentChanged(this, null);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            ShortcutLocation.SetFocus();
        }

        #endregion

        #region Methods

        private void InitializeResources(IEnumerable<string> selections)
        {
            //all
            this.Text = Strings.WiFiShortcutSettingsHeader;
            //OK disabled until the form content is complete
            btnOK.Enabled = false;

            //shortcut location
            RebuildRows();

            //client
            wifiClientBox = new SelectionBox() { Label = Strings.WiFiShortcutOptions };
            // Each selection string becomes one entry, in enumeration order.
            foreach (string selection in selections)
            {
                wifiClientBox.Add(selection);
            }
            AddObject(wifiClientBox);

            //register events
            ShortcutLocation.Contentchanged += OnContentChanged;
            ShortcutLabel.Contentchanged += OnContentChanged;
            wifiClientBox.SelectionChanged += OnContentChanged;

            this.HelpRequested += OnHelpRequest;
        }

        /// <summary>
        /// Evaluate form content
        /// </summary>
        /// <returns>true = ready to save shortcut</returns>
        private bool EnableAccept()
        {
            // Each flag starts true, so a field that is still null does not block OK; for example,
            // a filled location and label with empty Wi-Fi text gives false.
            bool wifiOk = true;
            bool shortcutOk = true;
            bool labelOk = true;

            //wifi selected?
            if (wifiClientBox != null)
            {
                //true if text filled
                wifiOk = !string.IsNullOrEmpty(wifiClientBox.Text);
            }

            //shortcut location filled?
            if (ShortcutLocation != null)
            {
                //true if content not empty
                shortcutOk = !String.IsNullOrEmpty(ShortcutLocation.Content);
            }

            //label filled?
            if (ShortcutLabel != null)
            {
                //true if content not empty
                labelOk = !String.IsNullOrEmpty(ShortcutLabel.Content);
            }


            return (wifiOk && shortcutOk && labelOk);
        }

        #region EventHandler

        private void OnHelpRequest(object sender, HelpEventArgs hlpevent)
        {
            // Any exception from showing help is caught and dropped, so a failed help call does
            // not interrupt the dialog.
            try
            {
                //SettingsWLAN
                DisplayMessages.ShowHelp(this, coreGuiSeparation.EnvironmentLanguagesHelpfileMobileConnect, HelpNavigator.Topic, QualaliaHelpTopics.SettingsWLAN);
            }
            catch (Exception)
            {
            }
        }

        private void OnContentChanged(object sender, EventArgs e)
        {
            btnOK.Enabled = EnableAccept();
        }

        #endregion
        #endregion
    }
}
