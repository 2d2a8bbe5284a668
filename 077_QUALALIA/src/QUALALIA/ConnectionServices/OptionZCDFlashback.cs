/*
 * Handles Option modems that are stuck in a storage mode. Presence comes from
 * OptionZCDFlashbackConvCheck and is cached once seen. Conversion is always attempted because
 * IsModem is fixed at false, so this device never sets MassStorageConverter's result.
 * ConvertToModem first sends order "O" over the M3 service channel and falls back to running
 * SwitchZCOPTION.exe.
 */
namespace QUALALIA.ConnectionServices
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using Microsoft.Win32;
    using Galrotro.Data;
    using Galrotro.LogEngine;

    /// <summary>
    /// Option large storage modem types
    /// </summary>
    internal class OptionZCDFlashback : MassStorageDevice
    {
        private MassStorConvCheck convCheck = new OptionZCDFlashbackConvCheck();

        /// <summary>
        /// Set once presence is seen and never cleared in this class, so after that the check is
        /// skipped for the object's lifetime.
        /// </summary>
        private bool checkedForConversion;
        private bool isPresent;
        private bool isModem;

        /// <summary>
        /// Same sticky-presence rule as WelterexMC950D, plus the GTUHSBUS ZeroCDForceUMS value,
        /// which is read only for the log line.
        /// </summary>
        private void PerformRegistryCheck()
        {
            if (checkedForConversion)
            {
                return;
            }

            bool wasPresent = this.isPresent;

            // The out parameter overwrites isPresent, which is why the previous value is saved
            // first.
            this.isModem = !this.convCheck.NeedsConversion(out this.isPresent);

            this.isPresent = wasPresent || this.isPresent;
            // Example: a first check that reports absent leaves isPresent and isModem false, and
            // the next call checks again; a later check that reports present fixes isPresent at
            // true.
            if (!this.isPresent)
            {
                this.isModem = false;
            }

            string hwstr = string.Empty;
            // Registry errors only change the log text; they never affect the result.
            try
            {
                int zeroCDforceUMS;
                RegistryData.GetRegistryValue<int>(RegistryHive.LocalMachine,
                                                      "SYSTEM\\CurrentControlSet\\Services\\GTUHSBUS",
                                                      "ZeroCDForceUMS",
                                                      RegistryValueKind.DWord,
                                                      out zeroCDforceUMS);
                hwstr = "ZeroCDForceUMS=" + zeroCDforceUMS;
            }
            catch (Exception e)
            {
                hwstr = "exception " + e.Message;
            }

            LG.Log(
                TraceLevel.Info,
                "Option UMS device in ZeroCD flashback state: isPresent = " + this.isPresent + ", isModem = "
                + this.isModem + ", " + hwstr);

            this.checkedForConversion = this.isPresent; // May need more conversion even if already done           
        }

        internal override bool IsPresent()
        {
            try
            {
                this.PerformRegistryCheck();
                return this.isPresent;
            }
            catch (Exception)
            {
                // Force the conversion to be done.
                return true;
            }
        }

        internal override bool IsModem()
        {
            return false; // Always convert to be safe
        }

        /// <summary>
        /// After the service order and a 20000 ms wait, it returns true without checking the
        /// outcome. When no channel exists or sending throws, it runs SwitchZCOPTION.exe and
        /// returns that outcome.
        /// </summary>
        internal override bool ConvertToModem()
        {
            using (Tracer trace = new Tracer())
            {
                try
                {
                    try
                    {
                        if (M3ServiceCommunication.SendingChannelExists())
                        {
                            M3ServiceCommunication.SendConvertOrder("O");
                            Thread.Sleep(20000);
                            return true;
                        }
                    }
                    catch (Exception e)
                    {
                        LG.Log(TraceLevel.Error, "Option convert via service, " + e);
                    }

                    bool converted = MassStorageDevice.RunConversionProcess("SwitchZCOPTION.exe", string.Empty, true);

                    return converted;
                }
                catch (Exception e)
                {
                    // Any failure outside the service step, such as starting the program, yields
                    // false.
                    LG.Log(TraceLevel.Error, "Option converter exception, " + e);
                    return false;
                }
            }
        }

        internal override void WaitForConversion()
        {
            // This 2000 ms is added on top of the 20000 ms already spent on the service path.
            Thread.Sleep(2000);
        }
    }
}
