/*
 * Builds the path of the home operator's own XML inside its operator-and-country folder.
 */
namespace RalnoRen
{
    public class OpcoFilePath : Path
    {
        #region Fields

        private const string OpCoPath = @"OpCo\";

        private const string Space = " ";

        private const string XmlSlash = @"\";

        private const string Xml = ".xml";

        #endregion

        #region Constructors

        public OpcoFilePath(AppSettings settings) : base (settings)
        {
        }

        #endregion

        #region Abstract Class Overrides

        public override void ConstructFilePath()
        {
            // The home operator name appears twice; for example, InstallPath "C:\App\", HomeOpCo
            // "A" and Country "B" give "C:\App\OpCo\A B\A.xml".
            PathString = Settings.InstallPath + OpCoPath + Settings.HomeOpCo + Space + Settings.Country + XmlSlash + Settings.HomeOpCo + Xml;
        }

        #endregion
    }
}
