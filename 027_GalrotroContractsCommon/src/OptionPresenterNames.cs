/*
 * Builds display names for option pages and ribbon tabs from resource strings in Strings. The
 * first ampersand is removed from each name, so a mnemonic marker does not show. Every name is a
 * static readonly field. It is computed once when the class is initialized and never refreshed
 * afterwards.
 */
using Galrotro.Resources;

namespace Galrotro.Contracts.Common
{
    public static class OptionPresenterNames
    {
        /// <summary>
        /// Removes only the first '&amp;'. For example, "&amp;Start" becomes "Start" and
        /// "A&amp;&amp;B" becomes "A&amp;B". A null source would throw NullReferenceException at
        /// IndexOf.
        /// </summary>
        private static string CleanAmpersand(string source)
        {
            int location = source.IndexOf('&');

            // IndexOf returns -1 when there is no ampersand, so the string comes back unchanged.
            if (location > -1)
            {
                source = source.Remove(location, 1);
            }

            return source;
        }

        /// <summary>
        /// The method is static, which lets these field initializers call it during type
        /// initialization.
        /// </summary>
        public static readonly string StartAndExit = CleanAmpersand(Strings.StringStartup);
        public static readonly string Updates = CleanAmpersand(Strings.StringUpdates);
        public static readonly string SoftwareConflicts = CleanAmpersand(Strings.StringConflicts);
        public static readonly string Language = CleanAmpersand(Strings.ChangeLanguageCaption);
        public static readonly string AccountType = CleanAmpersand(Strings.StringAccountType);
        public static readonly string Locking = CleanAmpersand(Strings.StringLocking);
        public static readonly string Diagnostics = CleanAmpersand(Strings.StringDiagnostics);
        public static readonly string ToolTipOptions = CleanAmpersand(Strings.StringToolTipOptions);
        public static readonly string StandBy = CleanAmpersand(Strings.PageStandbyTitle);

        /// <summary>
        /// Ribbon tab names are built the same way as the option page names above.
        /// </summary>
        public static readonly string UsageRibbon = CleanAmpersand(Strings.StrUsageTabName);
        public static readonly string MainRibbon = CleanAmpersand(Strings.ConnectionStatusTabName);
        public static readonly string ConnectionRibbon = CleanAmpersand(Strings.ConnectionPriorityTabName);
        public static readonly string DeviceRibbon = CleanAmpersand(Strings.StrDeviceTabName);
        public static readonly string ProgramRibbon = CleanAmpersand(Strings.StrProgramTabName);
    }
}
