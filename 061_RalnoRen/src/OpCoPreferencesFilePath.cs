/*
 * Builds the full path of the operator preferences XML from the install path, the home operator
 * and the country.
 */
namespace RalnoRen
{
    public class OpCoPreferencesFilePath : Path
    {
        #region Fields

        private const string OpCoPath = @"OpCo\";

        private const string Space = " ";

        private const string OpCoPrefXml = @"\Opco-LBS-Preference.xml";

        #endregion

        #region Constructors

        public OpCoPreferencesFilePath(AppSettings settings) : base (settings)
        {
        }

        #endregion

        #region Abstract Class Overrides

        public override void ConstructFilePath()
        {
            // For example, InstallPath "C:\App\", HomeOpCo "A" and Country "B" give "C:\App\OpCo\A
            // B\Opco-LBS-Preference.xml".
            PathString = Settings.InstallPath + OpCoPath + Settings.HomeOpCo + Space + Settings.Country + OpCoPrefXml;
        }

        #endregion
    }
}
