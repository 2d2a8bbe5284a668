/*
 * Builds the embedded resource name of the application's language XML from the LCID in the
 * settings. It maps the LCID to a culture name and falls back to en-GB when the runtime rejects
 * the LCID or the culture is not in the fixed supported list. The name is built once, when the
 * base Path constructor calls ConstructFilePath, and GetPath returns it.
 */
namespace RalnoRen
{
    using System;
    using System.Globalization;

    public class ApplicationLanguageResourcePath : Path
    {
        #region Fields

        private const string Rootfolder = @"RalnoRen.app_languages.";
        private const string Extension = ".xml";

        /// <summary>
        /// Exact culture names only: a neutral name such as "de" or an unlisted region such as
        /// "de-AT" has no match and falls back to the default.
        /// </summary>
        private static readonly string[] SupportedCultures = new string[]
            {
                "ar-EG",
                "az-Latn-AZ",
                "bg-BG",
                "cs-CZ",
                "da-DK",
                "de-DE",
                "el-GR",
                "en-GB",
                "es-ES",
                "et-EE",
                "fi-FI",
                "fr-BE",
                "fr-FR",
                "hr-HR",
                "hu-HU",
                "it-IT",
                "ja-JP",
                "lt-LT",
                "lv-LV",
                "nb-NO",
                "nl-BE",
                "nl-NL",
                "pt-PT",
                "ro-RO",
                "ru-RU",
                "sl-SI",
                "sv-SE",
                "tr-TR",
                "zh-HK",
                "zh-TW"
            };

        #endregion

        public ApplicationLanguageResourcePath(AppSettings settings)
            : base(settings)
        {
        }

        #region Abstract Class Overrides

        public override void ConstructFilePath()
        {
            // This default stays whenever the LCID lookup fails or the culture is not listed.
            string culture = "en-GB";

            CultureInfo cultureInfo = GetCultureInfoFromLcid(Settings.Language);

            if (cultureInfo != null && CultureIsSupported(cultureInfo.Name))
            {
                culture = cultureInfo.Name;
            }

            // Example: Language for de-DE gives "RalnoRen.app_languages.de-DE.xml".
            PathString = Rootfolder + culture + Extension;
        }

        private static bool CultureIsSupported(string cultureName)
        {
            // The comparison is ordinal and case-sensitive, which works because CultureInfo.Name
            // returns the same casing used in the list.
            foreach (string culture in SupportedCultures)
            {
                if (culture.Equals(cultureName))
                {
                    return true;
                }
            }

            return false;
        }

        public static CultureInfo GetCultureInfoFromLcid(int lcid)
        {
            try
            {
                // The constructor throws for identifiers the runtime does not recognise, and the
                // catch turns that into null so callers keep their default.
                var cultureInfo = new CultureInfo(lcid);
                return cultureInfo;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion
    }
}
