/*
 * Builds the MBN-based device access objects once and hands them out through a static entry point.
 * GetLinkedObjects first makes sure MbnDependencyInjector has created and linked its singletons,
 * then wraps them in a MobileDeviceAccessAdapter. It returns that adapter as both the services and
 * the extras interface. GetInstanceOf maps a few requested interfaces to handlers, and answers
 * others with default or an exception.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Internals.MbnDeviceAccess;
using Galrotro.LogEngine;
using Galrotro.MbbManagement;
using Galrotro.Platform;
using Galrotro.SmsContactManager;
using Galrotro.SmsProfileManager;
using Galrotro.DeviceAccess.Interfaces;

namespace Galrotro.DeviceAccess.Internals.MobileDeviceAccess
{
    internal static class Factory
    {
        //-------------------------------------------------------------
        // Data members
        //-------------------------------------------------------------
        private static IAbcNotifier abcNotifier = null;
        /// <summary>
        /// Published only inside the lock in GenerateAndLinkObjects and never reset afterwards.
        /// </summary>
        private static IMobileDeviceAccess mobileDeviceAccess = null;
        private static IMobileDeviceReporting mobileDeviceReporting = null;
        private static MobileDeviceAccessAdapter mobileDeviceAccessAdapter = null;

        /// <summary>
        /// Checked and set under generatedAndLinkedLock, so concurrent first calls build the
        /// objects only once.
        /// </summary>
        private static bool generatedAndLinked = false;
        private static readonly object generatedAndLinkedLock = new object();

        //-------------------------------------------------------------
        // Methods
        //-------------------------------------------------------------
        internal static void GetLinkedObjects(IOpcoIdCorrector opcoIdCorrector, ISpeedCalculator speedCalculator,
            out IAbcNotifier notifier, out IMobileConnectionServices services, out IMobileDeviceAccessExtras extras)
        {
            // The corrector and calculator only matter on the first call; later calls return the
            // existing objects and ignore these arguments.
            GenerateAndLinkObjects(opcoIdCorrector, speedCalculator);

            notifier = abcNotifier;
            // Both outputs are the same adapter instance, seen through two interfaces.
            services = mobileDeviceAccessAdapter;
            extras = mobileDeviceAccessAdapter;
        }

        /// <summary>
        /// ISmsHandler gives the SMS adapter. IPhonebookHandler, IL1AtCommands and IL1UssdCommands
        /// give default(T), which is null for these interfaces. Any other type throws
        /// ArgumentException with the type name.
        /// </summary>
        internal static T GetInstanceOf<T>()
        {
            var requiredType = typeof(T);
            if (requiredType == typeof(ISmsHandler))
                return (T)(MbnDependencyInjector.GetSmsHandler());

            else if (requiredType == typeof(IPhonebookHandler))
                return default(T);

            else if (requiredType == typeof(IL1AtCommands))
                return default(T);

            else if (requiredType == typeof(IL1UssdCommands))
                return default(T);

            throw new ArgumentException("Required type not provided: " + requiredType.ToString());
        }

        //-------------------------------------------------------------
        // Internal methods
        //-------------------------------------------------------------
        private static void GenerateAndLinkObjects(IOpcoIdCorrector opcoIdCorrector, ISpeedCalculator speedCalculator)
        {
			// Everything is built in locals first and copied to the static fields only after all
			// calls succeed. If one throws, the flag stays false and the next call tries again.
			lock (generatedAndLinkedLock)
			{
				if (generatedAndLinked) return;
                
                //-------------------------------------------------------------
                // Get singleton objects
                //-------------------------------------------------------------
                IAbcNotifier abcn;
                IMobileDeviceAccess mda;
                IMobileDeviceReporting mdr;
                // Uses the same once-only initialisation in MbnDependencyInjector, so repeated use
                // returns the same linked notifier, access and reporting objects.
                MbnDependencyInjector.GetLinkedObjects(opcoIdCorrector, speedCalculator, out abcn, out mda, out mdr);
                MobileDeviceAccessAdapter mdaa = MobileDeviceAccessAdapter.GetObject(abcn, mda, mdr);

                //-------------------------------------------------------------
                // Publish singletons
                //-------------------------------------------------------------
                abcNotifier = abcn;
                mobileDeviceAccess = mda;
                mobileDeviceReporting = mdr;
                mobileDeviceAccessAdapter = mdaa;

                //-------------------------------------------------------------
                // Mark as done
                //-------------------------------------------------------------
                generatedAndLinked = true;
			}
        }
    }
}
