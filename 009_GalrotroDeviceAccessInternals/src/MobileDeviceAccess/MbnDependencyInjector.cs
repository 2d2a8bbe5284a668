/*
 * Creates the MBN device access, notifier and reporting adapter singletons once and wires them to
 * one another. GetLinkedObjects triggers that initialisation under a lock and returns the three
 * objects through their contract interfaces. GetSmsHandler returns the SMS adapter singleton
 * directly, without this initialisation.
 */
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Interfaces;
using Galrotro.DeviceAccess.Internals.MbnDeviceAccess;
using Galrotro.LogEngine;
using Galrotro.MbbManagement;
using Galrotro.Platform;
using Galrotro.SmsContactManager;
using Galrotro.SmsProfileManager;

namespace Galrotro.DeviceAccess.Internals.MobileDeviceAccess
{
    internal static class MbnDependencyInjector
    {
        //-------------------------------------------------------------
        // Data members
        //-------------------------------------------------------------
        private static MbbMobileDeviceAccess mbbMobileDeviceAccess = null;
        private static MbbNotifier mbbNotifier = null;
        private static MbbReportingAdapter mbbReportingAdapter = null;
        /// <summary>
        /// Read and written only under generatedLock, so the objects are created and connected a
        /// single time.
        /// </summary>
        private static bool generated = false;
        private static readonly object generatedLock = new object();

        //-------------------------------------------------------------
        // Methods
        //-------------------------------------------------------------
        internal static void GetLinkedObjects(IOpcoIdCorrector opcoIdCorrector, ISpeedCalculator speedCalculator,
            out IAbcNotifier abcNotifier, out IMobileDeviceAccess mobileDeviceAccess, out IMobileDeviceReporting mobileDeviceReporting)
        {
            // The corrector and calculator reach MbbMobileDeviceAccess only on the first call; on
            // later calls they are ignored.
            GenerateAndLinkObjects(opcoIdCorrector, speedCalculator);

            abcNotifier = mbbNotifier;
            mobileDeviceAccess = mbbMobileDeviceAccess;
            mobileDeviceReporting = mbbReportingAdapter;
        }

        internal static ISmsHandler GetSmsHandler()
        {
            // No linking is done here; the SMS adapter is fetched independently of the other three
            // objects.
            return MbbSmsAdapter.GetObject();
        }


        //-------------------------------------------------------------
        // Internal methods
        //-------------------------------------------------------------
        private static void GenerateAndLinkObjects(IOpcoIdCorrector opcoIdCorrector, ISpeedCalculator speedCalculator)
        {
			lock (generatedLock)
			{
				// Unlike Factory, the static fields are assigned directly. An exception part-way
				// leaves generated false, so the next call creates and connects them again.
				if (generated) return;
                
                //-------------------------------------------------------------
                // Get singleton objects
                //-------------------------------------------------------------
                mbbMobileDeviceAccess = MbbMobileDeviceAccess.GetObject(opcoIdCorrector, speedCalculator);
                // Must run after the device access exists, because the connections below link all
                // objects to that instance.
                mbbNotifier = MbbNotifier.GetObject();
                mbbReportingAdapter = MbbReportingAdapter.GetObject();

                //-------------------------------------------------------------
                // Connect them
                //-------------------------------------------------------------
                mbbMobileDeviceAccess.Notifier = mbbNotifier;
                // The notifier and device access reference each other, forming a two-way link; the
                // reporting adapter only points to the device access.
                mbbNotifier.MobileDeviceAccess = mbbMobileDeviceAccess;
                mbbReportingAdapter.MobileDeviceAccess = mbbMobileDeviceAccess;

                //-------------------------------------------------------------
                // Mark as done
                //-------------------------------------------------------------
                generated = true;
			}
        }
    }
}
