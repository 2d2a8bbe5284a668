namespace QUALALIA.ConnectionServices
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using Microsoft.Win32;
    using Galrotro.Data;
    using Galrotro.LogEngine;

    /// <summary>
    /// ZTE large storage modem types
    /// </summary>
    internal class ZteDevices : MassStorageDevice
    {
        /// <summary>
        /// Answers whether the ZTE stick still needs switching and whether it is attached at all;
        /// created once per instance.
        /// </summary>
        private MassStorConvCheck convCheck = new ZteConvCheck();

        private bool checkedForConversion;
        private bool isPresent;
        private bool isModem;

        /// <summary>
        /// Caches the registry result until a conversion succeeds; when the device is absent the
        /// cache is left open so every call re-reads.
        /// </summary>
        private void PerformRegistryCheck()
        {
            if (checkedForConversion)
            {
                return;
            }

            // NeedsConversion reports presence through the out argument, so both flags come from
            // one registry read.
            this.isModem = !this.convCheck.NeedsConversion(out this.isPresent);

            this.checkedForConversion = true;
            LG.Log(TraceLevel.Info, "ZteDevices: isPresent = " + this.isPresent + ", isModem = " + this.isModem);

            // Caching only when present means an absent stick is looked for again on the next call
            // instead of staying absent for good.
            this.checkedForConversion = this.isPresent; // May need more conversion even if already done
        }

        /// <summary>
        /// If the check throws, the device is reported present so the caller goes on and tries a
        /// conversion anyway.
        /// </summary>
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
            this.PerformRegistryCheck();
            return this.isModem;
        }

        /// <summary>
        /// Tries up to three conversion routes in order and returns on the first that counts as
        /// done; the eject tool's result alone never ends the method.
        /// </summary>
        internal override bool ConvertToModem()
        {
            using (Tracer trace = new Tracer())
            {
                // Attempt 1 on 2525 hardware version 2.1xx.491
                // Attempt 2 on later versions 1.1xxx.327
                try
                {
                    bool convertedFirstAttempt;

                    try
                    {
                        String filename = Path.Combine(EnvironmentData.GetInstance().FileSystem.LogDirectory, "ZTEejectdisk.txt");

                        // The log file path is quoted so a log directory containing spaces reaches
                        // the tool as a single argument.
                        convertedFirstAttempt = MassStorageDevice.RunConversionProcess("ZTEEjectDisk.exe", "\"" + filename + "\"", false);
                        if (convertedFirstAttempt)
                        {
                            // Clearing the cache makes the next IsModem re-read the registry
                            // instead of returning the pre-conversion answer.
                            this.checkedForConversion = false;
                        }
                    }
                    catch (Exception e)
                    {
                        LG.Log(TraceLevel.Error, "ZTE 2525 converter exception, " + e);
                    }

                    // If the drivers have been installed via Start->Programs->ZTEDrivers->modem->commandline sequence ZTE will have inserted a filter driver
                    // with group = SCSI miniport and massfilter = USBSTOR, if this is present then nothing further is required.
                    try
                    {
                        string filter;
                        RegistryData.GetRegistryValue<string>(RegistryHive.LocalMachine,
                                                              "SYSTEM\\CurrentControlSet\\Services\\USBSTOR",
                                                              "massfilter",
                                                              RegistryValueKind.String,
                                                              out filter);
                        // Any non-empty massfilter value is taken as conversion already handled,
                        // and the service and FilterConfig routes are skipped.
                        if (!string.IsNullOrEmpty(filter))
                        {
                            return true;
                        }
                    }
                    catch
                    {
                    }

                    // The second way we try to convert the device is by asking the service to do it.
                    try
                    {
                        if (M3ServiceCommunication.SendingChannelExists())
                        {
                            M3ServiceCommunication.SendConvertOrder("Z");
                            // The service converts on its own, so this blocks 30 seconds (30000
                            // ms) for the device to re-enumerate before reporting success.
                            Thread.Sleep(30000);
                            this.checkedForConversion = false;
                            return true;
                        }
                    }
                    catch (Exception e)
                    {
                        LG.Log(TraceLevel.Error, "ZTE convert vis service, " + e);
                    }

                    // The third way we try to convert the device is by running the ZTE FilterConfig app
                    // directly.
                    bool converted = MassStorageDevice.RunConversionProcess("FilterConfig_x86.exe", null, true);
                    if (converted)
                    {
                        this.checkedForConversion = false;
                    }

                    return converted;
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, "ZTE converter exception, " + e);
                    return false;
                }
            }
        }

        internal override void WaitForConversion()
        {
            // Waits 5 seconds after a conversion before the converter asks IsModem again.
            Thread.Sleep(5000);
        }
    }
}
