namespace RalnoRen
{
    /// <summary>
    /// The installation settings the program's paths are built from: the setup folder (ending with a separator),
    /// the home operator's PLMN and country (the operator folder "PLMN Country") and the language's LCID.
    /// </summary>
    public abstract class AppSettings
    {
        public string InstallPath { get; protected set; }

        public string HomeOpCo { get; protected set; }

        public string Country { get; protected set; }

        public int Language { get; protected set; }
    }
}
