/*
 * Gives the application one shared language map and forwards phrase lookups to it. The map is
 * loaded once from the embedded resource that the current settings' language selects.
 */
namespace RalnoRen
{
    public sealed class LanguageMapProxy : ILanguageMapProxy
    {
        #region Fields

        private LanguageMap _applicationLanguageMap;

        /// <summary>
        /// The static initializer runs the private constructor once, so the language is fixed at
        /// first use; a later settings change needs a new map set through ApplicationLanguageMap.
        /// </summary>
        private static readonly LanguageMapProxy Instance = new LanguageMapProxy();

        #endregion

        #region Properties

        internal LanguageMap ApplicationLanguageMap
        {
            set { _applicationLanguageMap = value; }
        }

        #endregion

        #region Constructors

        private LanguageMapProxy()
        {
            _applicationLanguageMap = new LanguageMap();
            _applicationLanguageMap.LoadFromResource(new ApplicationLanguageResourcePath(QualaliaSettings.Instance).GetPath());
        }

        #endregion

        #region Static Properties

        public static LanguageMapProxy GetInstance
        {
            get { return Instance; }
        }

        #endregion

        #region Methods

        public string GetPhrase(string tag)
        {
            return _applicationLanguageMap.GetPhrase(tag);
        }
        #endregion
    }
}
