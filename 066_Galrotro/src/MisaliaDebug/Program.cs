using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;

using Galrotro.CommonDialogs;
using Galrotro.LogEngine;
using Galrotro.MisaliaDebug;
using Galrotro.Platform;

namespace Galrotro
{
    /// <summary>
    /// MisaliaDebug: shows <see cref="frmDebug"/>, and saves the diagnostic files for it.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The user's notes, saved with the diagnostic files.
        /// </summary>
        public static string UserInfo { get; set; }

        /// <summary>
        /// Folder the diagnostic archive is saved to unless the user types another.
        /// </summary>
        public static string OutputDirectory
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "QUALALIA-Logs"); }
        }

        /// <summary>
        /// The product's log folder.
        /// </summary>
        public static string MisaliaLogDirectory
        {
            get { return EnvironmentData.GetInstance().FileSystem.LogDirectory; }
        }

        /// <summary>
        /// The product's setup folder.
        /// </summary>
        public static string SetupDirectory
        {
            get { return EnvironmentData.GetInstance().FileSystem.SetupDirectory; }
        }

        [STAThread]
        private static void Main()
        {
            LoggerProvider.OpenAllLoggers();
            Application.EnableVisualStyles();
            Application.Run(new frmDebug());
            LoggerProvider.CloseAllLoggers();
        }

        public static void LOG(string s)
        {
            EnvironmentData.BaseLogger.Log(TraceLevel.Info, s);
        }

        public static void ERR(string s)
        {
            EnvironmentData.BaseLogger.Log(TraceLevel.Error, s);
        }

        /// <summary>
        /// Lists the product's registry keys into the log, then saves the user's notes, the product's
        /// logs and the service's logs in the archive MisaliaDebug-&lt;time&gt;.zip in the folder.
        /// </summary>
        /// <returns>The archive's path.</returns>
        public static string SaveDiagFiles(string directory)
        {
            LOG("UserInfo: " + UserInfo);
            ListRegistry.ListRegistryTree();
            Directory.CreateDirectory(directory);
            string archive = Path.Combine(directory, "MisaliaDebug-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".zip");
            using (ZipArchive zip = ZipFile.Open(archive, ZipArchiveMode.Create))
            {
                using (StreamWriter writer = new StreamWriter(zip.CreateEntry("UserInfo.txt").Open()))
                {
                    writer.Write(UserInfo);
                }
                AddFiles(zip, "Log", MisaliaLogDirectory);
                AddFiles(zip, "ServiceLog", Path.Combine(DirectoryHandler.CommonApplicationDataDirectory, "Log"));
            }
            LOG("SaveDiagFiles: " + archive);
            return archive;
        }

        /// <summary>
        /// Starts Windows Explorer on the folder.
        /// </summary>
        public static void StartExplorer(string directory)
        {
            Process.Start("explorer.exe", "\"" + directory + "\"");
        }

        private static void AddFiles(ZipArchive zip, string folder, string directory)
        {
            if (!Directory.Exists(directory))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(directory))
            {
                // the logs being written are shared for reading and writing
                using (Stream source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                using (Stream target = zip.CreateEntry(folder + "/" + Path.GetFileName(file)).Open())
                {
                    source.CopyTo(target);
                }
            }
        }
    }
}
