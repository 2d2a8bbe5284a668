/*
 * Builds the full path of the per-locale messages XML under the install folder's Bin directory
 * from the culture name of the configured LCID. Unlike the resource path, it does not check the
 * culture against a supported list.
 */
namespace RalnoRen
{
    using System;
    using System.Globalization;

    public class LanguageFilePath : Path
    {
        #region Fields

        private const string Bin = @"Bin\";

        private const string MyLocationmessages = @"\LBS_POI_Messages.XML";

        /// <summary>
        /// Field initializers run before the base constructor calls ConstructFilePath, so this
        /// en-GB fallback is already set when the path is built.
        /// </summary>
        private string _localeName = "en-GB";

        #endregion

        #region Constructors

        public LanguageFilePath(AppSettings settings)
            : base(settings)
        {
        }

        #endregion

        #region Abstract Class Overrides

        public override void ConstructFilePath()
        {
            CultureInfo cultureInfo = GetCultureInfoFromLcid(Settings.Language);

            if (cultureInfo != null)
            {
                _localeName = cultureInfo.Name;
            }

            // No separator is added before Bin, so InstallPath must end with one; for example
            // "C:\App\" gives "C:\App\Bin\en-GB\LBS_POI_Messages.XML".
            PathString = Settings.InstallPath + Bin + _localeName + MyLocationmessages;
        }

        public static CultureInfo GetCultureInfoFromLcid(int lcid)
        {
            try
            {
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
