/*
 * Finds which USB mass-storage sticks to check for the current product and switches any present
 * stick that is not yet a modem into modem mode. ConvertMassStorageDevices turns the product into
 * an enum value, and MassStorageConverter expands that value into one device object per model.
 * Convert then asks each object IsPresent, IsModem, ConvertToModem, WaitForConversion and IsModem
 * again, in that order. Each device object caches its device lookup until a conversion succeeds.
 * It converts either by a request through DAServiceCommunication or by starting a helper program
 * from the driver directory through RunConversionProcess.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Common;
using System.IO;
using Microsoft.Win32;
using System.Threading;
using Galrotro.Core.Contracts;
using System.Net.NetworkInformation;

namespace Galrotro.BusinessLogic
{
    public static class ConvertToModem
    {
        /// <summary>
        /// A professional product checks every model. Otherwise the vendor string picks one model,
        /// and an unknown vendor maps to None, which gives an empty device list, so Convert reports
        /// true. Example: vendor "Option" selects OptionZCDFlashback only, so only that stick is
        /// probed and converted.
        /// </summary>
        public static bool ConvertMassStorageDevices()
        {
            string vendor = EnvironmentData.GetInstance().Product.Vendor;
            using (Tracer t = new Tracer(vendor))
            {
                MassStorageModel model;
                // The professional flag takes precedence even when the vendor string matches one
                // of the names below.
                if (EnvironmentData.GetInstance().Product.IsQualaliaProfessional)
                {
                    model = MassStorageModel.All;
                }
                else
                {
                    if (vendor == "Welterex")
                    {
                        model = MassStorageModel.First;
                    }
                    else if (vendor == "Galvorio")
                    {
                        model = MassStorageModel.GalvorioDevices;
                    }
                    else if (vendor == "ZTE")
                    {
                        model = MassStorageModel.ZteDevices;
                    }
                    else if (vendor == "Option")
                    {
                        model = MassStorageModel.OptionZCDFlashback;
                    }
                    else
                    {
                        model = MassStorageModel.None;
                    }
                }

                MassStorageConverter converter = new MassStorageConverter(model);
                // Convert runs inside the tracer's using block, so the Tracer is disposed only
                // after the whole conversion pass has returned.
                return converter.Convert();
            }
        }

        /// <summary>
        /// The nested device classes call this helper without qualification. It forwards level,
        /// format and arguments to BusinessLogicLogger as they are.
        /// </summary>
        private static void Log(TraceLevel level, string format, params object[] args)
        {
            BusinessLogicLogger.LogMessage(level, format, args);
        }

        /// <summary>
        /// First and Last bound the range the converter iterates; All and None are sentinels
        /// outside it. WelterexMC950D shares value 0 with First, so adding a vendor means moving
        /// Last too.
        /// </summary>
        private enum MassStorageModel
        {
            First = 0,
            /// <summary>
            /// This member has the same value as First, so the converter's switch reaches it
            /// through case First. A second case label with this value would not compile as a
            /// duplicate.
            /// </summary>
            WelterexMC950D = 0,
            GalvorioDevices = 1,
            ZteDevices = 2,
            OptionZCDFlashback = 3,
            All = 4,
            Last = 3,
            None = 5
        }

        /// <summary>
        /// This is the contract the converter drives for each device. IsPresent gates everything,
        /// ConvertToModem is called only for present devices that are not modems, and
        /// WaitForConversion runs before IsModem is asked again to confirm the switch.
        /// </summary>
        internal abstract class MassStorageDevice
        {
            internal abstract bool IsPresent();

            internal abstract bool IsModem();

            internal abstract bool ConvertToModem();

            internal abstract void WaitForConversion();

            protected MassStorageDevice()
            {
            }

            /// <summary>
            /// Starts exeName from the driver directory with a hidden window. It returns true only
            /// when the program exits with code 0 and writes nothing to stderr. Exceptions
            /// propagate to the caller once the process handle has been closed in the finally
            /// block.
            /// </summary>
            protected static bool RunConversionProcess(string exeName, string arguments, bool elevate)
            {
                bool retval;
                Process process = null;
                using (Tracer t = new Tracer(exeName + ", " + arguments))
                {
                    try
                    {

                        string converterExe = Path.Combine(EnvironmentData.GetInstance().FileSystem.DriverDirectory, exeName);

                        ProcessStartInfo psi = new ProcessStartInfo();
                        psi.FileName = converterExe;
                        psi.Arguments = arguments;
                        psi.WindowStyle = ProcessWindowStyle.Hidden;
                        psi.CreateNoWindow = true;

                        // With elevate set, on the OS versions tested or under a non-admin
                        // account, the program goes through the shell's runas verb. If the file
                        // offers no runas verb, the method returns false without starting
                        // anything. An admin on other OS versions starts it directly with stderr
                        // captured.
                        if (elevate)
                        {
                            if (OsVersionHandler.IsWinVistaOrWin7() ||
                                !AccountHandler.IsAdminAccount())
                            {
                                bool bIsVerbAvailable = false;

                                // Verbs lists the shell verbs registered for the file type of
                                // FileName, so it has to be read after FileName is set.
                                foreach (string verb in psi.Verbs)
                                {
                                    if (verb == "runas")
                                    {
                                        bIsVerbAvailable = true;
                                        break;
                                    }
                                }

                                if (bIsVerbAvailable)
                                {
                                    psi.Verb = "runas";
                                    // A verb needs shell execute, and shell execute cannot
                                    // redirect stderr, so an elevated run is judged on its exit
                                    // code alone.
                                    psi.UseShellExecute = true;
                                    psi.RedirectStandardError = false;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                psi.UseShellExecute = false;
                                psi.RedirectStandardError = true;
                            }
                        }
                        else
                        {
                            psi.UseShellExecute = false;
                            psi.RedirectStandardError = true;
                        }

                        Log(TraceLevel.Info, "Mass storage converter start ({0}), {1}",
                                            converterExe, psi.RedirectStandardError);

                        process = Process.Start(psi);
                        string stdErrorText;
                        if (psi.RedirectStandardError)
                        {
                            // Stderr is read to the end before WaitForExit. This is the usual
                            // order that keeps a full pipe buffer from blocking the child while
                            // the parent waits.
                            stdErrorText = process.StandardError.ReadToEnd();
                        }
                        else
                        {
                            stdErrorText = null;
                        }

                        process.WaitForExit();
                        Log(TraceLevel.Info, "Mass storage converter end, exit-code={0}",
                                           process.ExitCode);
                        if (!String.IsNullOrEmpty(stdErrorText))
                        {
                            Log(TraceLevel.Error, "Mass storage converter stderr output:\n" + stdErrorText);
                        }

                        // Any stderr text counts as failure even with exit code 0. In the runas
                        // case stdErrorText is null, so only the exit code decides.
                        retval = (process.ExitCode == 0) && String.IsNullOrEmpty(stdErrorText);
                    }
                    finally
                    {
                        // process is still null when the method returns early before starting or
                        // when Process.Start throws, so Close is guarded.
                        if (process != null)
                        {
                            process.Close();
                        }
                    }
                }

                return retval;
            }
        }

        /// <summary>
        /// Galvorio stick; converts through the service when a channel exists, else with an elevated
        /// setup tool.
        /// </summary>
        private class GalvorioDevices : MassStorageDevice
        {
            /// <summary>
            /// After each lookup this is set to that lookup's isPresent. So a present device's
            /// result is cached, while an absent device is looked up again on every call. A
            /// successful conversion clears it, so the converter's follow-up IsModem sees fresh
            /// data.
            /// </summary>
            private bool checkedForConversion;

            private bool isPresent;

            private bool isModem;

            /// <summary>
            /// isModem is the negation of NeedsConversion. A present device with no pending
            /// conversion counts as a modem, and an absent one also yields isModem true because
            /// NeedsConversion returns false in that case.
            /// </summary>
            private void PerformRegistryCheck()
            {
                if (checkedForConversion)
                {
                    return;
                }
                this.isModem = !convCheck.NeedsConversion(out this.isPresent);
                Log(TraceLevel.Info,
                                   "GalvorioDevices: isPresent={0}, isModem={1}",
                                   this.isPresent.ToString(), this.isModem.ToString());
                this.checkedForConversion = this.isPresent;
            }

            /// <summary>
            /// A failed lookup reports the device as present, so the converter goes on to IsModem.
            /// If the lookup fails there too, IsModem returns false and a conversion is attempted.
            /// </summary>
            internal override bool IsPresent()
            {
                try
                {
                    PerformRegistryCheck();
                    return this.isPresent;
                }
                catch (System.Exception)
                {
                    return true;
                }
            }

            internal override bool IsModem()
            {
                try
                {
                    PerformRegistryCheck();
                }
                catch (System.Exception)
                {
                    return false;
                }
                return this.isModem;
            }

            /// <summary>
            /// The service is preferred. If a sending channel exists, the request is sent and
            /// success is reported without waiting for the device to switch. A service exception is
            /// logged and falls through to running DataCard_setup.exe /install elevated. The cache
            /// is cleared on every reported success.
            /// </summary>
            internal override bool ConvertToModem()
            {
                using (Tracer t = new Tracer())
                {
                    try
                    {
                        try
                        {
                            if (DAServiceCommunication.SendingChannelExists())
                            {
                                DAServiceCommunication.ConvertGalvorioDeviceToModem();
                                this.checkedForConversion = false;
                                return true;
                            }
                        }
                        catch (Exception e)
                        {
                            Log(TraceLevel.Error, "Galvorio convert via service, " + e.ToString());
                        }

                        bool converted = RunConversionProcess("DataCard_setup.exe", "/install", /*elevate*/true);
                        if (converted)
                        {
                            this.checkedForConversion = false;
                        }
                        return converted;
                    }
                    catch (System.Exception e)
                    {
                        Log(TraceLevel.Error, "Galvorio converter exception, " + e.ToString());
                        return false;
                    }
                }
            }

            internal override void WaitForConversion()
            {
            }

            /// <summary>
            /// Each GalvorioDevices object owns its own checker, including that checker's
            /// convertWhenPresent state.
            /// </summary>
            private MassStorConvCheck convCheck = new GalvorioConvCheck();
        }

        /// <summary>
        /// Checks sticks through ZteConvCheck and converts in two stages. First an unelevated eject
        /// tool runs, and its result is only logged. Then a filter stage runs, which ends early
        /// with success when the USBSTOR massfilter value is set.
        /// </summary>
        private class ZteDevices : MassStorageDevice
        {
            private bool checkedForConversion;

            private bool isPresent;

            private bool isModem;

            /// <summary>
            /// Caching works as in GalvorioDevices. The flag is set to true before logging and then
            /// replaced by isPresent, so only a present result stays cached.
            /// </summary>
            private void PerformRegistryCheck()
            {
                if (checkedForConversion)
                {
                    return;
                }
                this.isModem = !convCheck.NeedsConversion(out this.isPresent);
                this.checkedForConversion = true;
                Log( TraceLevel.Info,
                                    "ZteDevices:    isPresent={0}, isModem={1}",
                                    this.isPresent.ToString(), this.isModem.ToString());
                this.checkedForConversion = this.isPresent;
            }

            /// <summary>
            /// Failure handling matches GalvorioDevices: a lookup error counts as present here and
            /// as not a modem in IsModem.
            /// </summary>
            internal override bool IsPresent()
            {
                try
                {
                    PerformRegistryCheck();
                    return this.isPresent;
                }
                catch (System.Exception)
                {
                    return true;
                }
            }

            internal override bool IsModem()
            {
                try
                {
                    PerformRegistryCheck();
                }
                catch (System.Exception)
                {
                    return false;
                }
                return this.isModem;
            }

            internal override bool ConvertToModem()
            {
                using (Tracer t = new Tracer())
                {
                    try
                    {
                        // The eject tool gets the full log file path as its only argument, in
                        // quotes so that spaces in the log directory survive.
                        string ztelogfile = Path.Combine(EnvironmentData.GetInstance().FileSystem.LogDirectory, "ZTEejectdisk.txt");
                        bool converted = RunConversionProcess("ZTEEjectDisk.exe", "\"" + ztelogfile + "\"", false);
                        if (converted)
                        {
                            this.checkedForConversion = false;
                        }
                    }
                    catch (System.Exception e)
                    {
                        Log(TraceLevel.Error,
                                           "ZTE 2525 converter exception, " + e.ToString());
                    }
                    

                    // This stage runs whatever the eject step returned, and its outcome alone
                    // decides the return value.
                    try
                    {
                        string massFilter = null;
                        try
                        {
                            // If the value is missing or cannot be read, massFilter stays null and
                            // the code goes on to the service or the filter tool.
                            RegistryData.GetRegistryValue(RegistryHive.LocalMachine,
                                        @"SYSTEM\CurrentControlSet\Services\USBSTOR",
                                        @"massfilter", RegistryValueKind.String, out massFilter);
                        }
                        catch
                        {
                            // ignore
                        }

                        // A non-empty massfilter value ends the method with true, without calling
                        // the service or FilterConfig_x86.exe.
                        if (!String.IsNullOrEmpty(massFilter))
                        {
                            return true;
                        }
                        
                        try
                        {
                            if (DAServiceCommunication.SendingChannelExists())
                            {
                                DAServiceCommunication.ConvertZteDeviceToModem();
                                this.checkedForConversion = false;
                                return true;
                            }
                        }
                        catch (Exception e)
                        {
                            Log(TraceLevel.Error, "ZTE convert via service, " + e.ToString());
                        }
                        
                        // The fallback runs FilterConfig_x86.exe elevated with no arguments.
                        bool converted = RunConversionProcess("FilterConfig_x86.exe", null, /*elevate*/true);
                        if (converted)
                        {
                            this.checkedForConversion = false;
                        }
                        return converted;
                    }
                    catch (System.Exception e)
                    {
                        Log(TraceLevel.Error, "ZTE converter exception, " + e.ToString());
                        return false;
                    }
                }
            }

            internal override void WaitForConversion()
            {
            }

            private MassStorConvCheck convCheck = new ZteConvCheck();
        }

        /// <summary>
        /// Uses WelterexMc950dConvCheck, which does not override GetMassStorConverted, so every
        /// attached stick of that vendor counts as needing conversion. Presence is kept across
        /// lookups once seen.
        /// </summary>
        private class WelterexMC950D : MassStorageDevice
        {
            private bool checkedForConversion;

            private bool isPresent;

            private bool isModem;

            private void PerformRegistryCheck()
            {
                if (checkedForConversion)
                {
                    return;
                }
                // isPresent is ORed with its previous value. Trace after a successful conversion:
                // the cache is cleared, and if the lookup then finds no matching mass-storage
                // device, NeedsConversion returns false with isPresent false. isModem becomes true
                // while isPresent stays true, so the converter's recheck reports a modem.
                bool wasPresent = this.isPresent;
                this.isModem = !convCheck.NeedsConversion(out this.isPresent);
                this.isPresent = wasPresent || this.isPresent;
                // A device never seen present is not reported as a modem, whereas GalvorioDevices
                // and ZteDevices report isModem true when absent.
                if (!this.isPresent)
                {
                    this.isModem = false;
                }
                Log(TraceLevel.Info,
                                   "WelterexMC950D: isPresent={0}, isModem={1}",
                                   this.isPresent.ToString(), this.isModem.ToString());
                this.checkedForConversion = this.isPresent;
            }

            internal override bool IsPresent()
            {
                try
                {
                    PerformRegistryCheck();
                    return this.isPresent;
                }
                catch (System.Exception)
                {
                    return true;
                }
            }

            internal override bool IsModem()
            {
                try
                {
                    PerformRegistryCheck();
                }
                catch (System.Exception)
                {
                    return false;
                }
                return this.isModem;
            }

            internal override bool ConvertToModem()
            {
                using (Tracer t = new Tracer())
                {
                    try
                    {
                        // The helper receives the quoted log file path and runs without elevation.
                        string novlogfile = Path.Combine(EnvironmentData.GetInstance().FileSystem.LogDirectory, "WelterexConvertToModem.txt");
                        bool converted = RunConversionProcess("WelterexConvertToModem.exe", "\"" + novlogfile + "\"", /*elevate*/false);
                        if (converted)
                        {
                            this.checkedForConversion = false;
                        }
                        return converted;
                    }
                    catch (System.Exception e)
                    {
                        Log(TraceLevel.Error, "Welterex MC950D converter exception, " + e.ToString());
                        return false;
                    }
                }
            }

            internal override void WaitForConversion()
            {
                // Gives the device one second before the converter calls IsModem again. The other
                // device classes return at once.
                Thread.Sleep(1000);
            }

            private MassStorConvCheck convCheck = new WelterexMc950dConvCheck();
        }

        /// <summary>
        /// Checks only PID_1000 of its vendor through OptionZCDFlashbackConvCheck. Like
        /// WelterexMC950D it keeps presence once seen, and it adds a registry value to its log
        /// line.
        /// </summary>
        private class OptionZCDFlashback : MassStorageDevice
        {
            private bool checkedForConversion;

            private bool isPresent;

            private bool isModem;

            private void PerformRegistryCheck()
            {
                if (checkedForConversion)
                {
                    return;
                }
                bool wasPresent = this.isPresent;
                this.isModem = !convCheck.NeedsConversion(out this.isPresent);
                this.isPresent = wasPresent || this.isPresent;
                if (!this.isPresent)
                {
                    this.isModem = false;
                }
                // ZeroCDForceUMS is read only for the log line. A read failure goes into the
                // message and does not stop the check.
                string details = String.Empty;
                try
                {
                    int value;
                    RegistryData.GetRegistryValue(RegistryHive.LocalMachine,
                                @"SYSTEM\CurrentControlSet\Services\GTUHSBUS",
                                "ZeroCDForceUMS", RegistryValueKind.DWord, out value);
                    details = "ZeroCDForceUMS=" + value.ToString();
                }
                catch (System.Exception e)
                {
                    details = "exception " + e.Message;
                }

                Log(TraceLevel.Info,
                                   "OptionZeroCD:  isPresent={0}, isModem={1}, {2}",
                                   this.isPresent.ToString(), this.isModem.ToString(), details);
                this.checkedForConversion = this.isPresent;
            }

            internal override bool IsPresent()
            {
                try
                {
                    PerformRegistryCheck();
                    return this.isPresent;
                }
                catch (System.Exception)
                {
                    return true;
                }
            }

            /// <summary>
            /// This always returns false. In Convert a present device of this type therefore always
            /// goes to ConvertToModem, and its recheck never sets isModem, so the result depends on
            /// the other devices or on none being present.
            /// </summary>
            internal override bool IsModem()
            {
                return false;
            }

            /// <summary>
            /// The service is tried first, as in GalvorioDevices. Otherwise SwitchZCOPTION.exe runs
            /// elevated with empty arguments, and its result is returned.
            /// </summary>
            internal override bool ConvertToModem()
            {
                using (Tracer t = new Tracer())
                {
                    try
                    {
                        try
                        {
                            if (DAServiceCommunication.SendingChannelExists())
                            {
                                DAServiceCommunication.ConvertOptionDeviceToModem();
                                return true;
                            }
                        }
                        catch (Exception e)
                        {
                            Log(TraceLevel.Error, "Option convert via service, " + e.ToString());
                        }
                        
                        bool converted = RunConversionProcess("SwitchZCOPTION.exe", String.Empty, /*elevate*/true);
                        return converted;
                    }
                    catch (System.Exception e)
                    {
                        Log(TraceLevel.Error, "Option converter exception, " + e.ToString());
                        return false;
                    }
                }
            }

            internal override void WaitForConversion()
            {
            }

            private MassStorConvCheck convCheck = new OptionZCDFlashbackConvCheck();
        }

        /// <summary>
        /// Holds the device objects for one conversion pass, built once in the constructor.
        /// </summary>
        private sealed class MassStorageConverter
        {
            private List<MassStorageDevice> massStDevs;

            /// <summary>
            /// Expands the model into an inclusive range. All becomes First to Last, which is four
            /// objects for values 0 to 3. None leaves the list empty, and any single model gives a
            /// range of one. Example: GalvorioDevices (1) runs the loop once and adds one
            /// GalvorioDevices object.
            /// </summary>
            internal MassStorageConverter(MassStorageModel model)
            {
                this.massStDevs = new List<MassStorageDevice>();
                MassStorageModel last;
                if (model == MassStorageModel.All)
                {
                    model = MassStorageModel.First;
                    last = MassStorageModel.Last;
                }
                else if (model == MassStorageModel.None)
                {
                    return;
                }
                else
                {
                    last = model;
                }

                // Incrementing the enum steps its underlying int. A value with no case adds
                // nothing.
                for (; model <= last; model++)
                {
                    switch (model)
                    {
                        case MassStorageModel.First:
                            this.massStDevs.Add(new WelterexMC950D());
                            break;
                        case MassStorageModel.GalvorioDevices:
                            this.massStDevs.Add(new GalvorioDevices());
                            break;
                        case MassStorageModel.ZteDevices:
                            this.massStDevs.Add(new ZteDevices());
                            break;
                        case MassStorageModel.OptionZCDFlashback:
                            this.massStDevs.Add(new OptionZCDFlashback());
                            break;
                    }
                }
            }

            /// <summary>
            /// Returns true if any present device already is a modem or becomes one after
            /// conversion, or if no device is present at all. It returns false only when at least
            /// one device is present and none ends as a modem. Example: a single present stick
            /// whose ConvertToModem returns false leaves isModem false, so the result is false.
            /// Every device is processed, even after a modem is found.
            /// </summary>
            internal bool Convert()
            {
                bool isModem = false;
                bool present = false;
                foreach (MassStorageDevice d in this.massStDevs)
                {
                    if (d.IsPresent())
                    {
                        present = true;
                        if (d.IsModem())
                        {
                            isModem = true;
                        }
                        else
                        {
                            if (d.ConvertToModem())
                            {
                                // A successful conversion only leads to the wait and the recheck.
                                // If the recheck still reports no modem, isModem is left as it
                                // was.
                                d.WaitForConversion();
                                if (d.IsModem())
                                {
                                    isModem = true;
                                }
                            }
                        }
                    }
                }

                // With nothing present there is nothing to convert, and that counts as success.
                if (!present)
                {
                    isModem = true;
                }

                return isModem;
            }
        }
    }
}
