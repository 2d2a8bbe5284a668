/*
 * Holds a registry subkey path and three value names as shared string constants.
 */
namespace RegistryAccess
{
    public class RegistryConstants
    {
        /// <summary>
        /// This path has no hive prefix, so it fits the subKeyName parameters of RegistryReader and
        /// RegistryWriter.
        /// </summary>
        public const string HKCU_REG_KEY = @"software\galrotro\MyLocation";
        public const string FIRST_TIME_USE_VALUE = "firstTimeRun";
        public const string TERMS_AND_CONDITIONS_ACCEPTED_VALUE = "termsAndConditionsAccepted";
        public const string USE_LOGGING = "useLogging";
    }
}
