namespace QUALALIA.ConnectionServices
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using Galrotro.Common;
    using Galrotro.Data;
    using Galrotro.LogEngine;

    /// <summary>
    /// Base class for device drivers that need extracting from CD-ROM drive
    /// partition to get the device working.
    /// </summary>
    internal abstract class MassStorageDevice
    {
        protected static Logger LG { get { return ObraTo.logger; } }

        /// <summary>
        /// Base class execution of exe programs
        /// </summary>
        /// <param name="exeName">Filename for program</param>
        /// <param name="arguments">Optional program arguments</param>
        /// <param name="elevate">Elevate privileges if needed ?</param>
        /// <returns>true=success</returns>
        protected static bool RunConversionProcess(string exeName, string arguments, bool elevate)
        {
            Process convProc = null;
            string convProgram = null;
            Tracer convTrace = new Tracer(exeName + ", " + arguments);

            try
            {
                convProgram = Path.Combine(EnvironmentData.GetInstance().FileSystem.DriverDirectory, exeName);
                ProcessStartInfo si = new ProcessStartInfo();
                si.FileName = convProgram;
                si.Arguments = arguments;
                si.WindowStyle = ProcessWindowStyle.Hidden;
                si.CreateNoWindow = true;
                // On Vista or Windows 7, or when the account is not an admin, the program is
                // started with the "runas" verb. If the file offers no such verb, the method fails
                // and starts nothing.
                if (elevate && (OsVersionHandler.IsWinVistaOrWin7() || !AccountHandler.IsAdminAccount()))
                {
                    bool containsRunAs = false;
                    foreach (string verb in si.Verbs)
                    {
                        if (verb == "runas")
                        {
                            containsRunAs = true;
                            break;
                        }
                    }
                    if (!containsRunAs)
                        return false;
                    si.Verb = "runas";
                    // ShellExecute is needed for runas, and stderr cannot be redirected with it,
                    // so in that case only the exit code decides success.
                    si.UseShellExecute = true;
                    si.RedirectStandardError = false;
                }
                else
                {
                    si.UseShellExecute = false;
                    si.RedirectStandardError = true;
                }
                LG.Log(TraceLevel.Info, "Mass storage converter start (" + convProgram + "), " + si.RedirectStandardError);
                convProc = Process.Start(si);

                string errOutput = null;
                if (si.RedirectStandardError)
                    errOutput = convProc.StandardError.ReadToEnd();
                convProc.WaitForExit();
                LG.Log(TraceLevel.Info, "Mass storage converter end, exit-code=" + convProc.ExitCode);
                if (!string.IsNullOrEmpty(errOutput))
                {
                    LG.Log(TraceLevel.Error, "Mass storage converter stderr output:\n" + errOutput);
                }
                // Success needs both exit code 0 and no stderr output.
                return convProc.ExitCode == 0 && string.IsNullOrEmpty(errOutput);
            }
            finally
            {
                if (convProc != null)
                    convProc.Close();
                convTrace.Dispose();
            }
        }

        /// <summary>
        /// Check to see if the device is present
        /// </summary>
        /// <returns>Is the device present</returns>
        abstract internal bool IsPresent();

        /// <summary>
        /// Check to see wether the device is in Modem mode
        /// </summary>
        /// <returns>Is the device in Modem mode</returns>
        abstract internal bool IsModem();


        /// <summary>
        /// Convert the device from Storage to Modem mode
        /// </summary>
        /// <returns>Operation successful ?</returns>
        abstract internal bool ConvertToModem();


        /// <summary>
        /// Wait for the device to become ready after converting
        /// </summary>
        abstract internal void WaitForConversion();
    }
}
