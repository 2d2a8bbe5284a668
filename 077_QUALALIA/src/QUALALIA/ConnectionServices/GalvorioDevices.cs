/*
 * Decides whether a Galvorio device is attached and whether it is already in modem mode, through a
 * GalvorioConvCheck, and switches it to modem mode through the service channel or, failing that,
 * the DataCard_setup.exe installer. IsPresent and IsModem share one cached check that is repeated
 * until a device is seen, and a successful conversion clears that cache so the next query reads
 * the device again.
 */
namespace QUALALIA.ConnectionServices
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using Microsoft.Win32;
    using Galrotro.Common;
    using Galrotro.Data;
    using Galrotro.LogEngine;

    /// <summary>
    /// Detect Galvorio devices so we can extract the Modem from the attached
    /// Disk Partition.
    /// </summary>
    internal class GalvorioDevices : MassStorageDevice
    {
        private MassStorConvCheck convCheck = new GalvorioConvCheck();
        private bool checkedForConversion;
        private bool isPresent;
        private bool isModem;

        private void PerformRegistryCheck()
        {
            if (checkedForConversion)
                return;
            // A device that needs no conversion is treated as already being a modem.
            isModem = !convCheck.NeedsConversion(out isPresent);
            LG.Log(TraceLevel.Info, "GalvorioDevices: isPresent = "+isPresent+", isModem = "+isModem);
            // The result is cached only once a device is found; while none is present, every call
            // checks again.
            checkedForConversion = isPresent;
        }

        internal override bool IsPresent()
        {
            try
            {
                PerformRegistryCheck();
                return isPresent;
            }
            catch (Exception)
            {
                // A failed check is reported as a present device; IsModem has no such catch and
                // lets the exception through.
                return true;
            }
        }

        internal override bool IsModem()
        {
            PerformRegistryCheck();
            return isModem;
        }

        internal override bool ConvertToModem()
        {
            Tracer tr = new Tracer();
            try
            {
                try
                {
                    if (M3ServiceCommunication.SendingChannelExists())
                    {
                        M3ServiceCommunication.SendConvertOrder("H");
                        // Waits a fixed 30 seconds after sending the order, then clears the cache
                        // so the next query rechecks the device.
                        Thread.Sleep(30000);
                        checkedForConversion = false;
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    LG.Log(TraceLevel.Error, "Galvorio convert via service, "+ex);
                }
                // Reached when the service channel is absent or sending to it threw; the installer
                // is run with elevation where needed.
                bool ret = RunConversionProcess("DataCard_setup.exe", "/install", true);
                if (ret)
                    checkedForConversion = false;
                return ret;
            }
            catch (Exception ex)
            {
                LG.Log(TraceLevel.Error, "Galvorio converter exception, "+ex);
                return false;
            }
            finally
            {
                tr.Dispose();
            }
        }

        internal override void WaitForConversion()
        {
            Thread.Sleep(5000);
        }
    }
}
