using Galrotro.Platform;

namespace RalnoRen
{
    /// <summary>
    /// The main program's installation settings, as its platform layer reads them (setup folder, home operator,
    /// current language).
    /// </summary>
    public sealed class QualaliaSettings : AppSettings
    {
        private static QualaliaSettings _instance;

        private QualaliaSettings()
        {
            EnvironmentData environment = EnvironmentData.GetInstance();
            InstallPath = environment.FileSystem.SetupDirectory;
            HomeOpCo = environment.Opco.VF_PLMN;
            Country = environment.Opco.VF_COUNTRY;
            Language = environment.Languages.LocalizedCulture.LCID;
        }

        public static QualaliaSettings Instance
        {
            get { return _instance ?? (_instance = new QualaliaSettings()); }
        }
    }
}
