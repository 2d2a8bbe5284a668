namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Defines the interface for all file system data
    /// </summary>
    public interface IFileSystemData
    {
        /// <summary>
        /// The main setup directory of the product;
        /// returns a directory name with a terminating directory separator
        /// </summary>
        string SetupDirectory { get; }

        /// <summary>
        /// The driver directory containing the drivers for the modem
        /// </summary>
        string DriverDirectory { get; }

        /// <summary>
        /// The bin sub directory in the product's base directory containing all runtime modules;
        /// returns a directory name with a terminating directory separator
        /// </summary>
        string BinDirectory { get; }

        /// <summary>
        /// The xml sub directory in the product's base directory containing all runtime configuration;
        /// returns a directory name with a terminating directory separator
        /// </summary>
        string XmlDirectory { get; }

        /// <summary>
        /// The directory that has to contain all input templates for Html generation. It can also contain
        /// the database of the help files
        /// </summary>
        string TemplatesDirectory { get; }

        /// <summary>
        /// In this directory the logging files have to be created
        /// </summary>
        string LogDirectory { get; }

        /// <summary>
        /// The current user's profile directory to save settings in;
        /// returns a directory name with a terminating directory separator
        /// </summary>
        string UserProfileDirectory { get; }

        /// <summary>
        /// A temporary directory to, e.g., download or temporarily save settings;
        /// returns a directory name with a terminating directory separator
        /// </summary>
        string TempDirectory { get; }

        /// <summary>
        /// The folder where the opco setting packages are saved. (The opco setting packages can also be found in the setup
        /// folder in XML\Opco).
        /// Main purpose of this file is to change the opco setting via the MobileBroadbandUi exe.
        /// </summary>
        string OpcosDirectory { get; }

        /// <summary>
        /// The SMS application
        /// </summary>
        string SmsApplication { get; }

        /// <summary>
        /// The main application
        /// </summary>
        string MobileConnectApplication { get; }

        /// <summary>
        /// The MisaliaDebug application
        /// </summary>
        string MisaliaDebugApplication { get; }

        /// <summary>
        /// The notifier application
        /// </summary>
        string NotifierApplication { get; }

        /// <summary>
        /// The file that contains the profile information of the main application
        /// </summary>
        string MobileConnectProfileFileName { get; }

        /// <summary>
        /// The file that contains the settings of the main application
        /// </summary>
        string SettingsFileName { get; }

        /// <summary>
        /// The template database of the run time Terms and Conditions generation tool
        /// </summary>
        string TemplateDatabase { get; }

        /// <summary>
        /// The file that contains the phonebook of the main application
        /// </summary>
        string MobileBroadbandPhonebookFilename{ get; }

        /// <summary>
        /// The filename used as default filename for the saved report.
        /// </summary>
        string ReportingFileName{ get; }

        /// <summary>
        /// The filename of the report last sent.
        /// </summary>
        string ReportingLastSentFileName{ get; }

        /// <summary>
        /// The file that contains the profile information of the SMS application
        /// </summary>
        string SmsProfileFileName { get; }

        /// <summary>
        /// The opco settings provided by the Opco Tool
        /// </summary>
        string OpcosFileName { get; }

        /// <summary>
        /// Creates a directory with all rights for everyone,
        /// e.g. C:\\Users\\Public
        /// </summary>
        /// <param name="dir">the directory to create</param>
        void MakeDirectory(ref string dir);

        /// <summary>
        /// Checks the condition of a directory: Is it available?
        /// </summary>
        /// <param name="id">An id (or description) for the directory that is being tested</param>
        /// <param name="directory">The directory (path) being tested</param>
        /// <param name="message">The message (if any) associated with testing</param>
        /// <returns>True if the directory exists otherwise false</returns>
        bool CheckDirectory(string id, string directory, out string message);

        /// <summary>
        /// Checks the condition of a file: Is it availible and readable?
        /// </summary>
        /// <param name="id">An id (or description) for the file that is being tested</param>
        /// <param name="fileName">The file (path) being tested</param>
        /// <param name="message">The message (if any) associated with testing</param>
        /// <returns>True if the file exists otherwise false</returns>
        bool CheckFile(string id, string fileName, out string message);

        /// <summary>
        /// Removes files from a directory
        /// </summary>
        /// <param name="path">The path to delete files from</param>
        /// <param name="searchPattern">The search pattern for the files to delete</param>
        void RemoveFiles(string path, string searchPattern);

        /// <summary>
        /// Obtains a special folder
        /// </summary>
        /// <param name="path">The special folder's name</param>
        /// <param name="outPath">The path to return for the special folder</param>
        /// <returns>True if the function succeeded</returns>
        bool SpecialFolder(string path, ref string outPath);
    }
}
