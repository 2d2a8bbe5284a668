/*
 * Handles Welterex MC950D modems that first appear as storage. WelterexMc950dConvCheck reports
 * presence and whether conversion is needed, and the result is cached with sticky presence.
 * ConvertToModem runs WelterexConvertToModem.exe with a log-file path, and on success clears the
 * cache so that MassStorageConverter's following IsModem call re-reads the check.
 */
namespace QUALALIA.ConnectionServices
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using Galrotro.Data;
    using Galrotro.LogEngine;

    /// <summary>
    /// Welterex MC950D modem types
    /// </summary>
    internal class WelterexMC950D : MassStorageDevice
    {
        private MassStorConvCheck convCheck = new WelterexMc950dConvCheck();

        /// <summary>
        /// False while the device hasn't been seen, so every call re-checks. It becomes true on
        /// first presence and is reset only after a successful conversion.
        /// </summary>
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

            // isPresent is saved beforehand because the out parameter overwrites it; once true, it
            // stays true.
            this.isModem = !this.convCheck.NeedsConversion(out this.isPresent);

            this.isPresent = wasPresent || this.isPresent;
            if (!this.isPresent)
            {
                this.isModem = false;
            }

            LG.Log(TraceLevel.Info, "WelterexMC950D: isPresent = " + this.isPresent + ", isModem = " + this.isModem);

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

        /// <summary>
        /// After a successful conversion this re-runs the check, which is how MassStorageConverter
        /// sees the converted state.
        /// </summary>
        internal override bool IsModem()
        {
            this.PerformRegistryCheck();
            return this.isModem;
        }

        internal override bool ConvertToModem()
        {
            using (Tracer trace = new Tracer())
            {
                try
                {
                    // The path is wrapped in quotes below so that spaces in the log directory stay
                    // within one argument.
                    String filename = Path.Combine(EnvironmentData.GetInstance().FileSystem.LogDirectory, "WelterexConvertToModem.txt");

                    bool converted = MassStorageDevice.RunConversionProcess("WelterexConvertToModem.exe", "\"" + filename + "\"", false);
                    if (converted)
                    {
                        this.checkedForConversion = false; // Re-read registry next time
                    }
                    
                    return converted;
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, "Welterex MC950D converter exception, " + e);
                    return false;
                }
            }
        }

        internal override void WaitForConversion()
        {
            // A 1000 ms pause before MassStorageConverter reads IsModem again.
            Thread.Sleep(1000);
        }
    }
}
