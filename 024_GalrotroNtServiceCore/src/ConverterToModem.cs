/*
 * Launches a device-specific converter program from the driver directory recorded in the registry,
 * so that a device is switched to modem mode. The internal ConvertToModem maps the conversion type
 * to an executable name and arguments. The private overload builds the full path and starts a
 * background thread, and Converting runs the process and logs its output and exit code. Calls
 * return before the converter finishes, and each call starts its own thread.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.Security;
using System.Text;
using System.Threading;

using Microsoft.Win32;

using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

#endregion

namespace Galrotro.NtService.Core
{
    /// <summary>
    /// represents the tv-converter to the modem device
    /// </summary>
    internal class ConverterToModem
    {
        #region tv-converter as string

        /* Galvorio */

        private const String Galvorio1ConverterName = "DataCardSetup.exe";

        /* ZTE */

        private const String Zte1ConverterName = "FilterConfig_x86.exe";
        /// <summary>
        /// The ZTE converters get no arguments; only the Galvorio converter uses the parameter passed
        /// by the caller.
        /// </summary>
        private const String Zte1ConverterArguments = "";

        /// <summary>
        /// Like the first ZTE converter, this one is started with an empty argument string.
        /// </summary>
        private const String Zte2ConverterName = "ResetCDROM.exe";
        private const String Zte2ConverterArguments = "";

        #endregion

        /// <summary>
        /// Set once in the constructor; unlike the conflict manager's helpers, the Write* methods
        /// here let logging exceptions propagate.
        /// </summary>
        private readonly Logger logger;

        /// <summary>
        /// initiates the converting process given by executable name and arguments
        /// </summary>
        /// <param name="conversionType"></param>
        /// <param name="conversionParameter"></param>
        internal void ConvertToModem(L0DeviceInstanceConversionType conversionType, String conversionParameter)
        {
            String converterFileName;
            String converterArguments;
            switch (conversionType)
            {
                case L0DeviceInstanceConversionType.ConvertToModem_Type_Galvorio1:
                    converterFileName = ConverterToModem.Galvorio1ConverterName;
                    converterArguments = conversionParameter;
                    break;

                case L0DeviceInstanceConversionType.ConvertToModem_Type_Zte1:
                    converterFileName = ConverterToModem.Zte1ConverterName;
                    converterArguments = ConverterToModem.Zte1ConverterArguments;
                    break;

                case L0DeviceInstanceConversionType.ConvertToModem_Type_Zte2:
                    converterFileName = ConverterToModem.Zte2ConverterName;
                    converterArguments = ConverterToModem.Zte2ConverterArguments;
                    break;

                // Any other conversion type returns without logging and without starting anything.
                default:
                    return;
            }

            ConvertToModem(converterFileName, converterArguments);
        }

        /// <summary>
        /// Builds the converter path from the driver directory value, adding a backslash only when
        /// one is missing; for example, "C:\Drv" and "C:\Drv\" both give "C:\Drv\ResetCDROM.exe". A
        /// missing key or value is logged and nothing is launched.
        /// </summary>
        private void ConvertToModem(String converterName, String converterArguments)
        {
            String driverDirectory;
            using (var key = Registry.LocalMachine.OpenSubKey(CommonStrings.RegistryKeyMisalia))
            {
                if (key == null)
                {
                    WriteErrorMessage("misaliaKey");

                    return;
                }

                // The "as" cast yields null both for a missing value and for a value that is not a
                // string, and both cases are handled below.
                driverDirectory = key.GetValue(CommonStrings.RegistryValueDriverDirectory) as String;
            }

            if (driverDirectory == null)
            {
                WriteErrorMessage("driverDirectoryValue");

                return;
            }

            StringBuilder stringBuilder = new StringBuilder(driverDirectory);

            if (!driverDirectory.EndsWith(@"\", StringComparison.Ordinal))
            {
                stringBuilder.Append('\\');
            }

            stringBuilder.Append(converterName);

            String converter = stringBuilder.ToString();

            WriteInfoMessage(String.Format("CONV:{0}converter=<{1}>{0}arguments=<{2}>", Environment.NewLine, converter, converterArguments));

            ProcessStartInfo startInfo = new ProcessStartInfo(converter, converterArguments);
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardError = true;
            startInfo.RedirectStandardOutput = true;
            // Shell execution must be off for the output and error redirection set above to be
            // allowed.
            startInfo.UseShellExecute = false;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;

            // The converter is run on its own background thread so that this call returns
            // immediately and the thread does not keep the process alive.
            Thread converterThread = new Thread(new ParameterizedThreadStart(Converting));
            converterThread.IsBackground = true;
            converterThread.Name = "CONV";
            converterThread.Start(startInfo);
        }

        private void WriteInfoMessage(String message)
        {
            logger.Log(TraceLevel.Info, message);
        }

        private void WriteErrorMessage(String message)
        {
            logger.Log(TraceLevel.Error, message);
        }

        private void Converting(Object parameter)
        {
            // Requires a ProcessStartInfo; anything else is logged and ignored.
            var startInfo = parameter as ProcessStartInfo;
            if (startInfo == null)
            {
                WriteErrorMessage(nameof(parameter));

                return;
            }

            try
            {
                Process converterProcess = Process.Start(startInfo);

                // Output is read to the end before waiting for exit; the error stream is read
                // concurrently so that neither pipe can fill up unread.
                var standardErrorTask = converterProcess.StandardError.ReadToEndAsync();

                String standardOutput = converterProcess.StandardOutput.ReadToEnd();

                String standardError = standardErrorTask.Result;

                // Called after both streams have been read to their end, so ExitCode is available
                // for the log line below.
                converterProcess.WaitForExit();

                WriteInfoMessage(String.Format("CONV:{0}standardOutput=<{1}>{0}standardError=<{2}>{0}exitCode={3}", Environment.NewLine, standardOutput, standardError, converterProcess.ExitCode.ToString()));

                converterProcess.Dispose();
            }
            catch (Exception ex)
            {
                WriteErrorMessage(ex.ToString());
            }
        }

        #region ctor

        /// <summary>
        /// initiates a converting object
        /// </summary>
        internal ConverterToModem()
        {
            // Each instance has its own logger handle with the CONVERTER profile name.
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.ProfileName, "CONVERTER");
        }

        #endregion
    }
}
