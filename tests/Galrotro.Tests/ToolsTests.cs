/*
 * Runs two helper programs against the installed environment. One test points the shell's http
 * association at a program that echoes its argument, starts FenreTix as a separate mono process,
 * and reads back the address it handed to that browser. The other writes a log file and user
 * notes, calls SaveDiagFiles, and opens the resulting zip to find both. The constructor runs the
 * setup install before each test. Each test undoes its changes in a finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using Galrotro.Platform;
using Microsoft.Win32;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The programs beside the main one: FenreTix, the hotspot-login launcher, started as a program of its own, and
    /// MisaliaDebug, the support tool, whose Save button saves the diagnostic archive.
    /// </summary>
    [Collection("InstalledEnvironment")]
    public class ToolsTests
    {
        public ToolsTests()
        {
            Galrotro.Setup.Program.Install(AppDomain.CurrentDomain.BaseDirectory, null);
        }

        [Fact]
        public void FenreTixStartsTheDefaultBrowserWithTheAddress()
        {
            // The default browser, as the shell's http association names it: here a program that prints its argument.
            using (RegistryKey command = Registry.ClassesRoot.CreateSubKey(@"http\shell\open\command"))
            {
                // The previous default command is kept (null when none was set) so the finally
                // block can restore it or remove it.
                object browser = command.GetValue(string.Empty);
                // The quoted %1 stands for the address, so echo prints the address alone; the
                // assertion compares it after trimming the newline.
                command.SetValue(string.Empty, "\"/bin/echo\" \"%1\"");
                command.Flush(); // written for the other process to read
                try
                {
                    var start = new ProcessStartInfo("mono", "Galrotro.FenreTix.exe http://127.0.0.1/hotspot-login")
                    {
                        WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                    };
                    using (Process fenreTix = Process.Start(start))
                    {
                        // the browser writes to the launcher's output, which ends when both have ended
                        string output = fenreTix.StandardOutput.ReadToEnd();
                        // The output is read to its end before waiting, so a full output pipe
                        // cannot block the exit.
                        fenreTix.WaitForExit();
                        Assert.Equal("http://127.0.0.1/hotspot-login", output.Trim());
                    }
                }
                finally
                {
                    if (browser == null)
                    {
                        // With no earlier value there is nothing to restore, and false keeps a
                        // missing value from throwing.
                        command.DeleteValue(string.Empty, false);
                    }
                    else
                    {
                        command.SetValue(string.Empty, browser);
                    }
                }
            }
        }

        [Fact]
        public void MisaliaDebugSavesTheLogsAndTheUsersNotesInItsArchive()
        {
            string log = Path.Combine(EnvironmentData.GetInstance().FileSystem.LogDirectory, "L-ToolsTests.txt");
            // A fresh GUID-named directory keeps the archive apart from other runs' files, and it
            // is deleted with its contents afterwards.
            string directory = Path.Combine(Path.GetTempPath(), "MisaliaDebug-" + Guid.NewGuid());
            File.WriteAllText(log, "log line");
            try
            {
                Galrotro.Program.UserInfo = "The connection drops after five minutes.";
                string archive = Galrotro.Program.SaveDiagFiles(directory);

                // The archive must be created directly inside the given directory, not in a
                // subfolder.
                Assert.Equal(directory, Path.GetDirectoryName(archive));
                using (ZipArchive zip = ZipFile.OpenRead(archive))
                {
                    using (var notes = new StreamReader(zip.GetEntry("UserInfo.txt").Open()))
                    {
                        Assert.Equal("The connection drops after five minutes.", notes.ReadToEnd());
                    }
                    // The log must appear under Log/ with its own file name, so the archive copies
                    // the log directory's files.
                    using (var saved = new StreamReader(zip.GetEntry("Log/L-ToolsTests.txt").Open()))
                    {
                        Assert.Equal("log line", saved.ReadToEnd());
                    }
                }
            }
            finally
            {
                File.Delete(log);
                if (Directory.Exists(directory))
                {
                    Directory.Delete(directory, true);
                }
            }
        }
    }
}
