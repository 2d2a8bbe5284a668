/*
 * Shows the privacy warning dialog only when the current user's registry value is empty or
 * VersionNumber.isVersionDifferent reports a difference for it, and returns the dialog's result.
 */
namespace RalnoRen
{
    using System;
    using System.Windows.Forms;
    using RegistryAccess;

    public class PrivacyWarning
    {
        #region Fields

        private const string RegKeyName = @"software\galrotro\MyLocation";

        private const string FirstTimeRun = "firstTimeRun";

        #endregion

        #region Static Methods

        /// <summary>
        /// Returns null when no dialog was shown, so callers can tell "not shown" apart from any
        /// DialogResult.
        /// </summary>
        public static DialogResult? DisplayPrivacyWarning()
        {
            DialogResult? result = null;

            if (FirstTimeUse())
            {
                var privacyWarningDialog = new PrivacyWarningDialog();
                result = privacyWarningDialog.ShowDialog();
            }
            
            return result;
        }

        #endregion

        #region Class Methods

        internal static bool FirstTimeUse()
        {
            var iosRegValue = RegistryReader.ReadCurrentUserRegKey(RegKeyName, FirstTimeRun);
            // An empty value counts as first use; otherwise the stored value is passed to
            // VersionNumber.isVersionDifferent.
            if (iosRegValue == String.Empty) return true;
            return VersionNumber.isVersionDifferent(iosRegValue);
        }

        #endregion
    }
}
