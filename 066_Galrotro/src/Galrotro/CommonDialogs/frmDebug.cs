/*
 * Saves diagnostic files plus free text typed by the user, resets the program by ending its two
 * processes and deleting its registry key, temp directory, profile files and old logs, and opens
 * regedit or Explorer on the log and setup directories. On load it fills the target directory box
 * and logs hardware identifiers gathered through WMI. The reset runs in a fixed order: confirm,
 * kill both processes, then ResetSettings. Three labels switch to italic to mark the current step.
 * All state lives in the form's controls and in the static Program and EnvironmentData members the
 * handlers call.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Management;
using System.Threading;
using System.Windows.Forms;

using Microsoft.Win32;

using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.CommonDialogs
{
    /// <summary>
    /// Support dialog with save, reset and Explorer actions. Every handler catches its own
    /// exceptions, logs them through Program.LOG and shows them in a message box titled
    /// "MisaliaDebug:&lt;action&gt;", so none reaches the message loop.
    /// </summary>
    public class frmDebug : Form
    {
        /// <summary>
        /// No shown code assigns this container, so Dispose finds it null and skips it.
        /// </summary>
        private IContainer components;
        private GroupBox groupSaveLogs;
        /// <summary>
        /// Multiline box, capped at 12000 characters; its text is copied to Program.UserInfo when
        /// Save is clicked.
        /// </summary>
        private TextBox txtInfo;
        private Label lblInfo;
        private Label label1;
        /// <summary>
        /// Target directory for SaveDiagFiles; filled on load and editable by the user before
        /// saving.
        /// </summary>
        private TextBox txtDirectory;
        private Button btnSaveLogs;
        private GroupBox groupBoxReset;
        /// <summary>
        /// lblExit1 to lblExit3 act as a progress display during Reset: the label for the running
        /// step is italic, then set back to regular when that step ends.
        /// </summary>
        private Label lblExit1;
        private Button btnResetExit;
        /// <summary>
        /// Also the form's CancelButton, so pressing Escape runs the same log cleanup and Close as
        /// a click.
        /// </summary>
        private Button btnExit;
        private Label lblExit2;
        private Label lblExit3;
        private Button btnRegEdit;
        private Button btnExplorerLogs;
        private Button btnExplorerProgram;

        /// <summary>
        /// The exception is logged and shown but not rethrown, so the caller still receives a form
        /// even when InitializeComponent fails part way.
        /// </summary>
        public frmDebug()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (Exception error)
            {
                Program.LOG(error.ToString());
                MessageBox.Show(error.ToString(), "MisaliaDebug:CTOR", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Fills the target directory, focuses Save, then logs hardware identifiers; the WMI
        /// queries run synchronously on the UI thread before the form is first shown.
        /// </summary>
        private void frmDebug_Load(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    // The inner try lets a failing OutputDirectory fall back to a fixed path
                    // instead of reaching the outer message box.
                    txtDirectory.Text = Program.OutputDirectory;
                }
                catch (Exception ex)
                {
                    Program.LOG(ex.ToString());
                    txtDirectory.Text = "C:\\QUALALIA-Logs";
                }
                // Save gets the initial focus, so Enter or Space on a freshly opened form triggers
                // it.
                btnSaveLogs.Focus();
            }
            catch (Exception error)
            {
                Program.LOG(error.ToString());
                MessageBox.Show(error.ToString(), "MisaliaDebug:Load", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            // Placed outside the try because UniqueId catches and logs its own exceptions.
            UniqueId();
        }

        private void btnSaveLogs_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                // Assigned before SaveDiagFiles is called, so the user's text is in place when the
                // files are written.
                Program.UserInfo = txtInfo.Text;
                // The directory text is passed as typed; it is not checked here, so any error from
                // SaveDiagFiles lands in the catch below.
                Program.SaveDiagFiles(txtDirectory.Text);
                this.Cursor = Cursors.Default;
            }
            catch (Exception error)
            {
                Program.LOG(error.ToString());
                MessageBox.Show(error.ToString(), "MisaliaDebug:Save", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void btnResetExit_Click(object sender, EventArgs e)
        {
            try
            {
                // Answering No leaves processes, registry and files untouched.
                if (MessageBox.Show(this, "Do you really want to reset Mobile Broadband?", "Reset Mobile Broadband", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    Italic(lblExit1);
                    // Both processes are ended before ResetSettings deletes their settings and
                    // files, so none of them is found running by name when the deletions start.
                    KillProgram(CommonStrings.MainProcessName);
                    KillProgram(CommonStrings.SmsProcessName);
                    Regular(lblExit1);

                    Italic(lblExit2);
                    // Logged before ResetSettings so the log notes the reset before the old log
                    // files are removed.
                    EnvironmentData.BaseLogger.Log(System.Diagnostics.TraceLevel.Verbose, "RESET & EXIT");
                    ResetSettings();
                    Regular(lblExit2);

                    // No step follows in this handler, so lblExit3 stays italic after the reset
                    // finishes.
                    Italic(lblExit3);
                }
            }
            catch (Exception error)
            {
                Program.LOG(error.ToString());
                MessageBox.Show(error.ToString(), "MisaliaDebug:Reset", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void btnRegEdit_Click(object sender, EventArgs e)
        {
            try
            {
                // Started by name without a path.
                System.Diagnostics.Process.Start("regedit");
            }
            catch (Exception error)
            {
                Program.LOG(error.ToString());
                MessageBox.Show(error.ToString(), "MisaliaDebug:RegEdit", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            try
            {
                // delete all log files, but not the current one
                string currentLogFile = Path.GetFullPath(LoggerProvider.GetDefaultLogFileName());
                // Any error while listing or deleting logs is swallowed, so Close below still
                // runs.
                try
                {
                    IFileSystemData fileSystem = EnvironmentData.GetInstance().FileSystem;
                    Program.LOG("Delete " + fileSystem.LogDirectory + ", but not " + currentLogFile);
                    DirectoryInfo logDirectory = new DirectoryInfo(fileSystem.LogDirectory);
                    // Only files matching this pattern in the top level of the log directory are
                    // considered, unlike ResetSettings, which lists every file there.
                    FileInfo[] remainingFiles = logDirectory.GetFiles("L*-MisaliaDebug.txt");
                    for (int i = 0; i < remainingFiles.Length; i++)
                    {
                        // Uses the same exact string comparison as ResetSettings, and only files
                        // matching L*-MisaliaDebug.txt are considered.
                        if (remainingFiles[i].FullName != currentLogFile)
                        {
                            Program.LOG("Delete Log: " + remainingFiles[i].FullName);
                            remainingFiles[i].Delete();
                        }
                    }
                }
                catch (Exception)
                {
                }
                // Reached whether or not every old log was deleted.
                this.Close();
            }
            catch (Exception error)
            {
                Program.LOG(error.ToString());
                MessageBox.Show(error.ToString(), "MisaliaDebug:Exit", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        #region Local

        /// <summary>
        /// Font objects cannot be changed in place, so a new one is built with the same family and
        /// size and only the style changed.
        /// </summary>
        private static void Regular(Label lbl)
        {
            lbl.Font = new Font(lbl.Font.FontFamily, lbl.Font.Size, FontStyle.Regular);
        }

        private static void Italic(Label lbl)
        {
            lbl.Font = new Font(lbl.Font.FontFamily, lbl.Font.Size, FontStyle.Italic);
        }

        /// <summary>
        /// Repeats whole passes until a pass kills no process with this name. Each kill waits 900
        /// ms. After that, at most one remaining instance is killed, with a further 1800 ms wait,
        /// before the outer scan goes on. GetProcessesByName expects the name without the ".exe"
        /// extension.
        /// </summary>
        private static void KillProgram(string programname)
        {
            bool found = false;
            do
            {
                // Cleared at the start of every pass; the loop ends after a pass in which no Kill
                // succeeds, so a process that cannot be killed does not keep it going.
                found = false;
                // A snapshot: processes started after this call are only seen on the next pass.
                Process[] ps = Process.GetProcessesByName(programname);
                foreach (Process p in ps)
                {
                    try
                    {
                        Program.LOG("MISALIA " + p.Id + " running");
                        // Kill only requests termination; the sleep below gives the process time
                        // to exit before the name is queried again.
                        p.Kill();
                        found = true;

                        Thread.Sleep(900);

                        // A fresh lookup, so instances that survived the kill or appeared
                        // meanwhile are seen.
                        Process[] psRemain = Process.GetProcessesByName(programname);
                        foreach (Process r in psRemain)
                        {
                            try
                            {
                                Program.LOG("MISALIA " + r.Id + " still running");
                                r.Kill();
                                Thread.Sleep(1800);
                                // Stops after the first successful kill in this inner scan, so at
                                // most one extra process is ended per outer iteration.
                                break;
                            }
                            catch (Exception kill1)
                            {
                                Program.LOG("KILL1 " + kill1.ToString());
                            }
                        }
                    }
                    catch (Exception kill)
                    {
                        // Reached for example when the process has already exited between the
                        // lookup and Kill; found stays unchanged for that process.
                        Program.LOG("KILL " + kill.ToString());
                    }
                }
            } while (found);
        }

        /// <summary>
        /// Four independent try blocks (registry, temp directory, user data, logs), each logging
        /// its own error with a numbered tag, so a failure in one step does not stop the later
        /// ones.
        /// </summary>
        private static void ResetSettings()
        {
            IFileSystemData fileSystem = EnvironmentData.GetInstance().FileSystem;
            // Registry
            try
            {
                Program.LOG("Delete " + CommonStrings.RegistryKeyMisalia);
                // With this overload a missing key throws; that is logged as ResetSettings1 and
                // the temp directory step still runs.
                Registry.CurrentUser.DeleteSubKeyTree(CommonStrings.RegistryKeyMisalia);
            }
            catch (Exception registryError)
            {
                EnvironmentData.BaseLogger.Log(System.Diagnostics.TraceLevel.Error, registryError, "ResetSettings1");
            }

            // Temp directory
            try
            {
                string tempDirectory = fileSystem.TempDirectory;
                Program.LOG("Delete " + tempDirectory);
                // Recursive delete removes the directory with all its contents.
                Directory.Delete(tempDirectory, true);
            }
            catch (Exception tempDirectoryError)
            {
                EnvironmentData.BaseLogger.Log(System.Diagnostics.TraceLevel.Error, tempDirectoryError, "ResetSettings2");
            }

            // User data
            try
            {
                Program.LOG("Delete UserData");
                // delete xml files in UserProfile/Application Data
                RemoveFile(fileSystem.UserProfileDirectory + "SpecificConflictingApplications.xml");
                RemoveFile(fileSystem.SmsProfileFileName);
                RemoveFile(fileSystem.MobileConnectProfileFileName);
                RemoveFile(fileSystem.MobileBroadbandPhonebookFilename);

                // Reporting files
                string SavedReportingDataPath = fileSystem.UserProfileDirectory;
                DirectoryInfo usrdata = new DirectoryInfo(SavedReportingDataPath);
                // Only the top level of the profile directory is searched, since GetFiles defaults
                // to the top directory only.
                FileInfo[] confs = usrdata.GetFiles("Reporting*.xml");
                for (int i = 0; i < confs.Length; i++)
                {
                    Program.LOG("Delete UserData: " + confs[i].FullName);
                    confs[i].Delete();
                }
            }
            catch (Exception confError)
            {
                EnvironmentData.BaseLogger.Log(System.Diagnostics.TraceLevel.Error, confError, "ResetSettings3");
            }

            //  Log Files
            try
            {
                // delete all log files, but not the current one
                string currentLogFile = Path.GetFullPath(LoggerProvider.GetDefaultLogFileName());
                // Built from the same path the logger writes to, so the live log file can be kept
                // while the rest are removed.
                string logDirectory = fileSystem.LogDirectory;
                // With a current log name, only individual files are deleted and the directory
                // itself is kept.
                if (string.IsNullOrEmpty(currentLogFile))
                {
                    Program.LOG("Delete " + logDirectory);
                    Directory.Delete(logDirectory, true);
                }
                else
                {
                    Program.LOG("Delete " + logDirectory + ", but not " + currentLogFile);
                    DirectoryInfo logs = new DirectoryInfo(logDirectory);
                    // No pattern here, so every file in the log directory is removed except the
                    // current log.
                    FileInfo[] remainingFiles = logs.GetFiles();
                    for (int i = 0; i < remainingFiles.Length; i++)
                    {
                        // An ordinal, case-sensitive comparison of full paths: the current log is
                        // kept only when both spell the path the same way.
                        if (remainingFiles[i].FullName != currentLogFile)
                        {
                            Program.LOG("Delete Log: " + remainingFiles[i].FullName);
                            remainingFiles[i].Delete();
                        }
                    }
                }
                Program.LOG("ResetSettings done!");
            }
            catch (Exception logError)
            {
                EnvironmentData.BaseLogger.Log(System.Diagnostics.TraceLevel.Error, logError, "ResetSettings4");
            }
        }

        /// <summary>
        /// Deletes one file if present; errors are logged with the file name and not rethrown, so
        /// ResetSettings goes on with the next file.
        /// </summary>
        private static void RemoveFile(string fn)
        {
            try
            {
                EnvironmentData.BaseLogger.Log(System.Diagnostics.TraceLevel.Verbose, "RemoveFile " + fn);
                if (File.Exists(fn))
                {
                    File.Delete(fn);
                }
            }
            catch (Exception error)
            {
                EnvironmentData.BaseLogger.Log(System.Diagnostics.TraceLevel.Error, error, "RemoveFile: " + fn);
            }
        }

        /// <summary>
        /// Collects five hardware identifiers and writes them as one Info log entry; each helper
        /// catches its own errors and returns whatever it had read.
        /// </summary>
        private static void UniqueId()
        {
            try
            {
                string computerSN = ComputerSerialNumber();
                string motherboard = Motherboard();
                string processorId = ProcessorID();
                string mac = MacAddress();
                string hd = HardDiskRealSerialNumber();
                // Each value sits on its own line; a null value concatenates as nothing, e.g.
                // "MacAddress=" followed directly by a newline.
                string msg = "ComputerSerialNumber=" + computerSN + Environment.NewLine
                    + "Motherboard=" + motherboard + Environment.NewLine
                    + "ProcessorID=" + processorId + Environment.NewLine
                    + "MacAddress=" + mac + Environment.NewLine
                    + "HardDiskRealSerialNumber=" + hd;
                EnvironmentData.BaseLogger.Log(System.Diagnostics.TraceLevel.Info, msg);
            }
            catch (Exception error)
            {
                EnvironmentData.BaseLogger.Log(System.Diagnostics.TraceLevel.Error, error, "UniqueId");
            }
        }

        /// <summary>
        /// Reads SerialNumber from Win32_SystemEnclosure and returns the first instance's value, or
        /// the initial empty string when there is none or the query fails.
        /// </summary>
        private static string ComputerSerialNumber()
        {
            string result = string.Empty;
            try 
            {
                // https://msdn.microsoft.com/en-us/library/aa394474(v=vs.85).aspx
                bool found = false;
                ManagementClass win32comp = new ManagementClass("Win32_SystemEnclosure");
                ManagementObjectCollection win32instances = win32comp.GetInstances();
                foreach (ManagementObject mo in win32instances)
                {
                    PropertyData propCaption = mo.Properties["Caption"];
                    string caption = (string)propCaption.Value;
                    PropertyData propSerialNumber = mo.Properties["SerialNumber"];
                    result = (string)propSerialNumber.Value;
                    EnvironmentData.BaseLogger.Log(System.Diagnostics.TraceLevel.Verbose, "Win32_SystemEnclosure: " + caption + " Nb=" + result);
                    // On the first instance found is false, and both branches break, so only that
                    // instance is read and logged; the value may be null or empty.
                    if (!found)
                    {
                        result = (string)propSerialNumber.Value;
                        if (!string.IsNullOrEmpty(result))
                        {
                            break;
                        }
                        else
                        {
                            found = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception error)
            {
                EnvironmentData.BaseLogger.Log(System.Diagnostics.TraceLevel.Error, error, "SerialNumber");
            }
            return result;
        }

        /// <summary>
        /// Same pattern as ComputerSerialNumber, but reads SerialNumber from Win32_BaseBoard;
        /// errors are logged under the same "SerialNumber" tag.
        /// </summary>
        private static string Motherboard()
        {
            string result = string.Empty;
            try
            {
                // https://msdn.microsoft.com/en-us/library/aa394072(v=vs.85).aspx
                bool found = false;
                ManagementClass win32comp = new ManagementClass("Win32_BaseBoard");
                ManagementObjectCollection win32instances = win32comp.GetInstances();
                foreach (ManagementObject mo in win32instances)
                {
                    PropertyData propCaption = mo.Properties["Caption"];
                    string caption = (string)propCaption.Value;
                    PropertyData propSerialNumber = mo.Properties["SerialNumber"];
                    result = (string)propSerialNumber.Value;
                    EnvironmentData.BaseLogger.Log(System.Diagnostics.TraceLevel.Verbose, "Win32_BaseBoard: " + caption + " Nb=" + result);
                    if (!found)
                    {
                        result = (string)propSerialNumber.Value;
                        if (!string.IsNullOrEmpty(result))
                        {
                            break;
                        }
                        else
                        {
                            found = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception error)
            {
                EnvironmentData.BaseLogger.Log(System.Diagnostics.TraceLevel.Error, error, "SerialNumber");
            }
            return result;
        }

        /// <summary>
        /// Same pattern, reading ProcessorId from Win32_Processor; with several processors only the
        /// first one's value is returned.
        /// </summary>
        private static string ProcessorID()
        {
            string result = string.Empty;
            try
            {
                // https://msdn.microsoft.com/en-us/library/aa394373(v=vs.85).aspx
                bool found = false;
                ManagementClass win32comp = new ManagementClass("Win32_Processor");
                ManagementObjectCollection win32instances = win32comp.GetInstances();
                foreach (ManagementObject mo in win32instances)
                {
                    PropertyData propCaption = mo.Properties["Caption"];
                    string caption = (string)propCaption.Value;
                    PropertyData propSerialNumber = mo.Properties["ProcessorId"];
                    result = (string)propSerialNumber.Value;
                    EnvironmentData.BaseLogger.Log(System.Diagnostics.TraceLevel.Verbose, "Win32_Processor: " + caption + " Nb=" + result);
                    if (!found)
                    {
                        result = (string)propSerialNumber.Value;
                        if (!string.IsNullOrEmpty(result))
                        {
                            break;
                        }
                        else
                        {
                            found = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception error)
            {
                EnvironmentData.BaseLogger.Log(System.Diagnostics.TraceLevel.Error, error, "SerialNumber");
            }
            return result;
        }

        /// <summary>
        /// Returns the MacAddress of the first non-null Win32_NetworkAdapterConfiguration instance;
        /// every path through the inner try ends in break, after reading or after logging an error.
        /// </summary>
        private static string MacAddress()
        {
            string result = string.Empty;
            try
            {
                bool found = false;
                // Get the MAC address
                ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection objCol = mc.GetInstances();
                foreach (ManagementObject mo in objCol)
                {
                    if (mo != null)
                    {
                        try
                        {
                            PropertyData propCaption = mo.Properties["Caption"];
                            string name = (string)propCaption.Value;
                            // If this call throws, result keeps its previous value and the catch
                            // below logs it and leaves the loop.
                            result = mo["MacAddress"].ToString();
                            EnvironmentData.BaseLogger.Log(System.Diagnostics.TraceLevel.Verbose, "Win32_NetworkAdapterConfiguration " + name + " MacAddress=" + result);
                            if (!found)
                            {
                                if (string.IsNullOrEmpty(result))
                                {
                                    found = true;
                                }
                                // Left after the first adapter whether or not it had a MAC
                                // address; found only records the empty case.
                                break;
                            }
                        }
                        catch (Exception errorNAC)
                        {
                            EnvironmentData.BaseLogger.Log(System.Diagnostics.TraceLevel.Verbose, "MAC1" + errorNAC.ToString());
                            break;
                        }
                    }
                }
            }
            catch (Exception error)
            {
                EnvironmentData.BaseLogger.Log(System.Diagnostics.TraceLevel.Verbose, "MAC2" + error.ToString());
            }
            return result;
        }

        /// <summary>
        /// Lists disk drives with model and interface type, attaches serial numbers from
        /// Win32_PhysicalMedia, logs every drive and returns the first non-empty serial number, or
        /// an empty string.
        /// </summary>
        private static string HardDiskRealSerialNumber()
        {
            string result = string.Empty;
            try
            {
                // Holds HardDrive objects in query order; the second loop looks them up by that
                // index.
                ArrayList list = new ArrayList();
                ManagementObjectSearcher mosModel = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
                foreach (ManagementObject mo in mosModel.Get())
                {
                    HardDrive hd = new HardDrive();
                    // Model and InterfaceType are read with ToString, so a drive without either
                    // value throws into the outer catch, and result keeps whatever had been set.
                    hd.Model = mo["Model"].ToString();
                    hd.Type = mo["InterfaceType"].ToString();
                    list.Add(hd);
                }

                mosModel = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
                int iCount = 0;
                HardDrive hardDrive;
                bool found = false;
                foreach (ManagementObject mo in mosModel.Get())
                {
                    // The n-th physical media entry is matched to the n-th disk drive collected
                    // above, so the pairing depends on both queries listing the drives in the same
                    // order.
                    hardDrive = (HardDrive)list[iCount];
                    if (mo["SerialNumber"] == null)
                    {
                        // Marks the drive in the log output only; result is not taken from entries
                        // that have no serial number.
                        hardDrive.SerialNo = "None";
                    }
                    else
                    {
                        hardDrive.SerialNo = mo["SerialNumber"].ToString();
                        // Only the first non-empty serial number is returned; e.g. if the serials
                        // come in as "None", "", "ABC1", "XYZ2", result is "ABC1".
                        if (!found && !(string.IsNullOrEmpty(hardDrive.SerialNo)))
                        {
                            result = hardDrive.SerialNo;
                            found = true;
                        }
                    }
                    iCount++;
                }

                // Logs every collected drive, including any that got no serial number, because
                // their SerialNo stays null.
                foreach (HardDrive hd in list)
                {
                    EnvironmentData.BaseLogger.Log(System.Diagnostics.TraceLevel.Verbose, hd.ToString());
                }
            }
            catch (Exception error)
            {
                EnvironmentData.BaseLogger.Log(System.Diagnostics.TraceLevel.Error, error, "HardDiskRealSerialNumber");
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Opens Explorer on the log directory that Program exposes; any error is shown under the
        /// "Logs" title.
        /// </summary>
        private void btnExplorerLogs_Click(object sender, EventArgs e)
        {
            try
            {
                Program.StartExplorer(Program.MisaliaLogDirectory);
            }
            catch (Exception error)
            {
                Program.LOG(error.ToString());
                MessageBox.Show(error.ToString(), "MisaliaDebug:Logs", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Opens Explorer on the setup directory; same error handling as the log button.
        /// </summary>
        private void btnExplorerProgram_Click(object sender, EventArgs e)
        {
            try
            {
                Program.StartExplorer(Program.SetupDirectory);
            }
            catch (Exception error)
            {
                Program.LOG(error.ToString());
                MessageBox.Show(error.ToString(), "MisaliaDebug:Program", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Disposes the components container only on an explicit dispose and when it exists, then
        /// lets Form release the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds two group boxes (save and reset) and four bottom buttons; Escape maps to btnExit,
        /// and the form is a fixed, centered dialog with no minimize or maximize box.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmDebug));
            this.groupSaveLogs = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtDirectory = new System.Windows.Forms.TextBox();
            this.btnSaveLogs = new System.Windows.Forms.Button();
            this.txtInfo = new System.Windows.Forms.TextBox();
            this.lblInfo = new System.Windows.Forms.Label();
            this.groupBoxReset = new System.Windows.Forms.GroupBox();
            this.lblExit3 = new System.Windows.Forms.Label();
            this.lblExit2 = new System.Windows.Forms.Label();
            this.lblExit1 = new System.Windows.Forms.Label();
            this.btnResetExit = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnRegEdit = new System.Windows.Forms.Button();
            this.btnExplorerLogs = new System.Windows.Forms.Button();
            this.btnExplorerProgram = new System.Windows.Forms.Button();
            this.groupSaveLogs.SuspendLayout();
            this.groupBoxReset.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupSaveLogs
            // 
            this.groupSaveLogs.Controls.Add(this.label1);
            this.groupSaveLogs.Controls.Add(this.txtDirectory);
            this.groupSaveLogs.Controls.Add(this.btnSaveLogs);
            this.groupSaveLogs.Controls.Add(this.txtInfo);
            this.groupSaveLogs.Controls.Add(this.lblInfo);
            this.groupSaveLogs.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupSaveLogs.Location = new System.Drawing.Point(10, 12);
            this.groupSaveLogs.Name = "groupSaveLogs";
            this.groupSaveLogs.Size = new System.Drawing.Size(751, 232);
            this.groupSaveLogs.TabIndex = 15;
            this.groupSaveLogs.TabStop = false;
            this.groupSaveLogs.Text = "Save Log files and start Windows Explorer";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(144, 190);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(25, 15);
            this.label1.TabIndex = 19;
            this.label1.Text = "TO";
            // 
            // txtDirectory
            // 
            this.txtDirectory.Location = new System.Drawing.Point(172, 190);
            this.txtDirectory.Name = "txtDirectory";
            this.txtDirectory.Size = new System.Drawing.Size(561, 21);
            this.txtDirectory.TabIndex = 18;
            // 
            // btnSaveLogs
            // 
            this.btnSaveLogs.Location = new System.Drawing.Point(9, 190);
            this.btnSaveLogs.Name = "btnSaveLogs";
            this.btnSaveLogs.Size = new System.Drawing.Size(107, 23);
            this.btnSaveLogs.TabIndex = 17;
            this.btnSaveLogs.Text = "Save";
            this.btnSaveLogs.UseVisualStyleBackColor = true;
            this.btnSaveLogs.Click += new System.EventHandler(this.btnSaveLogs_Click);
            // 
            // txtInfo
            // 
            this.txtInfo.Location = new System.Drawing.Point(172, 18);
            this.txtInfo.MaxLength = 12000;
            this.txtInfo.Multiline = true;
            this.txtInfo.Name = "txtInfo";
            this.txtInfo.Size = new System.Drawing.Size(561, 154);
            this.txtInfo.TabIndex = 16;
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Location = new System.Drawing.Point(6, 21);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(136, 15);
            this.lblInfo.TabIndex = 15;
            this.lblInfo.Text = "Addition Information";
            // 
            // groupBoxReset
            // 
            this.groupBoxReset.Controls.Add(this.lblExit3);
            this.groupBoxReset.Controls.Add(this.lblExit2);
            this.groupBoxReset.Controls.Add(this.lblExit1);
            this.groupBoxReset.Controls.Add(this.btnResetExit);
            this.groupBoxReset.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBoxReset.Location = new System.Drawing.Point(14, 261);
            this.groupBoxReset.Name = "groupBoxReset";
            this.groupBoxReset.Size = new System.Drawing.Size(746, 122);
            this.groupBoxReset.TabIndex = 16;
            this.groupBoxReset.TabStop = false;
            this.groupBoxReset.Text = "Exit MISALIA and SMS and reset settings.";
            // 
            // lblExit3
            // 
            this.lblExit3.AutoSize = true;
            this.lblExit3.Location = new System.Drawing.Point(123, 77);
            this.lblExit3.Name = "lblExit3";
            this.lblExit3.Size = new System.Drawing.Size(281, 15);
            this.lblExit3.TabIndex = 16;
            this.lblExit3.Text = "Remove Galrotro Mobile Broadband data.";
            // 
            // lblExit2
            // 
            this.lblExit2.AutoSize = true;
            this.lblExit2.Location = new System.Drawing.Point(123, 52);
            this.lblExit2.Name = "lblExit2";
            this.lblExit2.Size = new System.Drawing.Size(431, 15);
            this.lblExit2.TabIndex = 15;
            this.lblExit2.Text = "Reset registry data in HKEY_CURRENT_USER\\Software\\Galrotro.";
            // 
            // lblExit1
            // 
            this.lblExit1.AutoSize = true;
            this.lblExit1.Location = new System.Drawing.Point(123, 25);
            this.lblExit1.Name = "lblExit1";
            this.lblExit1.Size = new System.Drawing.Size(427, 15);
            this.lblExit1.TabIndex = 14;
            this.lblExit1.Text = "Exit Galrotro Mobile Broadband and SMS application, if running.";
            // 
            // btnResetExit
            // 
            this.btnResetExit.Location = new System.Drawing.Point(6, 47);
            this.btnResetExit.Name = "btnResetExit";
            this.btnResetExit.Size = new System.Drawing.Size(106, 23);
            this.btnResetExit.TabIndex = 13;
            this.btnResetExit.Text = "Reset";
            this.btnResetExit.UseVisualStyleBackColor = true;
            this.btnResetExit.Click += new System.EventHandler(this.btnResetExit_Click);
            // 
            // btnExit
            // 
            this.btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnExit.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnExit.Location = new System.Drawing.Point(641, 410);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(120, 23);
            this.btnExit.TabIndex = 17;
            this.btnExit.Text = "Exit";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnRegEdit
            // 
            this.btnRegEdit.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRegEdit.Location = new System.Drawing.Point(20, 410);
            this.btnRegEdit.Name = "btnRegEdit";
            this.btnRegEdit.Size = new System.Drawing.Size(120, 23);
            this.btnRegEdit.TabIndex = 18;
            this.btnRegEdit.Text = "RegEdit";
            this.btnRegEdit.UseVisualStyleBackColor = true;
            this.btnRegEdit.Click += new System.EventHandler(this.btnRegEdit_Click);
            // 
            // btnExplorerLogs
            // 
            this.btnExplorerLogs.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnExplorerLogs.Location = new System.Drawing.Point(227, 410);
            this.btnExplorerLogs.Name = "btnExplorerLogs";
            this.btnExplorerLogs.Size = new System.Drawing.Size(120, 23);
            this.btnExplorerLogs.TabIndex = 19;
            this.btnExplorerLogs.Text = "Explorer Logs";
            this.btnExplorerLogs.UseVisualStyleBackColor = true;
            this.btnExplorerLogs.Click += new System.EventHandler(this.btnExplorerLogs_Click);
            // 
            // btnExplorerProgram
            // 
            this.btnExplorerProgram.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnExplorerProgram.Location = new System.Drawing.Point(434, 410);
            this.btnExplorerProgram.Name = "btnExplorerProgram";
            this.btnExplorerProgram.Size = new System.Drawing.Size(120, 23);
            this.btnExplorerProgram.TabIndex = 20;
            this.btnExplorerProgram.Text = "Explorer MISALIA";
            this.btnExplorerProgram.UseVisualStyleBackColor = true;
            this.btnExplorerProgram.Click += new System.EventHandler(this.btnExplorerProgram_Click);
            // 
            // frmDebug
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnExit;
            this.ClientSize = new System.Drawing.Size(773, 457);
            this.Controls.Add(this.btnExplorerProgram);
            this.Controls.Add(this.btnExplorerLogs);
            this.Controls.Add(this.btnRegEdit);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.groupBoxReset);
            this.Controls.Add(this.groupSaveLogs);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDebug";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Misalia Debug: Save Log Files  -  Reset User Settings";
            this.Load += new System.EventHandler(this.frmDebug_Load);
            this.groupSaveLogs.ResumeLayout(false);
            this.groupSaveLogs.PerformLayout();
            this.groupBoxReset.ResumeLayout(false);
            this.groupBoxReset.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Plain holder for one disk drive's model, interface type and serial number, filled by
        /// HardDiskRealSerialNumber and only used for logging.
        /// </summary>
        private class HardDrive
        {
            private string model = null;
            private string type = null;
            private string serialNo = null;

            public string Model
            {
                get
                {
                    return this.model;
                }
                set
                {
                    this.model = value;
                }
            }

            public string Type
            {
                get
                {
                    return this.type;
                }
                set
                {
                    this.type = value;
                }
            }

            public string SerialNo
            {
                get
                {
                    return this.serialNo;
                }
                set
                {
                    this.serialNo = value;
                }
            }

            public override string ToString()
            {
                // E.g. Model=Disk A; Type=IDE; SerialNo=None. Null fields concatenate as nothing,
                // so a drive that got no serial number ends in "SerialNo=".
                return "Model=" + this.model + "; Type=" + this.type + "; SerialNo=" + this.serialNo;
            }
        }
    }
}
