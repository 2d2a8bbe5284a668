using System.Diagnostics;
using RalnoRen;
using RegistryAccess;
using Galrotro.Data;

namespace RalnoRen
{
    /// <summary>
    /// Common startup configuration
    /// </summary>
    public static class ApplicationStartup
    {
        /// <summary>
        /// Check to see if the application is already running
        /// </summary>
        /// <returns>true if application already exists</returns>
        public static bool OtherInstancesRunning()
        {
            // Matches by process name only, so any other process with the same name counts.
            string currentProcess = Process.GetCurrentProcess().ProcessName;
            Process[] processList = Process.GetProcessesByName(currentProcess);
            return (processList.Length > 1);
        }
      
        /// <summary>
        /// Increments the numeber of times MyLocation has been launched
        /// </summary>
        private static void IncrementUsageCount()
        {
            // A missing or empty value starts the count at 1; a non-numeric value makes int.Parse
            // throw.
            var countString = RegistryReader.ReadCurrentUserRegKey(RegistryKeys.MyLocationSubkey, RegistryKeys.MyLocationLaunchCounter);

            if (string.IsNullOrEmpty(countString))
            {
                RegistryWriter.WriteCurrentUserRegKey(RegistryKeys.MyLocationSubkey, 
                    RegistryKeys.MyLocationLaunchCounter, 1);
                return;
            }

            var count = int.Parse(countString);
            count++;

            RegistryWriter.WriteCurrentUserRegKey(RegistryKeys.MyLocationSubkey,
                RegistryKeys.MyLocationLaunchCounter, count);
        }

        /// <summary>
        /// Checks OPCO support status and displays the Consent Page if supported
        /// </summary>
        public static bool OkToLaunch()
        {
            // Unsupported operators get a localised alert and launch is refused.
            if (Capabilities.IsAppsupported(new OpCoPreferencesFilePath(QualaliaSettings.Instance)))
            {
                var retVal = PrivacyWarning.DisplayPrivacyWarning();
                // A null result, meaning no dialog answer, still allows launch; only a non-OK
                // answer refuses it.
                if (retVal.HasValue && (retVal.Value != System.Windows.Forms.DialogResult.OK))
                {
                    return false;
                }
                // Counted only when launch proceeds.
                IncrementUsageCount();
                return true;
            }
            var alert = new LocalisedMessageBox(LanguageMapProxy.GetInstance.GetPhrase("ALERT"),
                                               LanguageMapProxy.GetInstance.GetPhrase("OPCO_NOT_SUPPORTED"),
                                               LanguageMapProxy.GetInstance.GetPhrase("BUTTON_OK"));
            alert.ShowDialog();
            return false;
        }
    }
}
