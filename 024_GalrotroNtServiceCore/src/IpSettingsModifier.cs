/*
 * Applies network adapter IP, DNS and WINS configurations one at a time through a queue worked by
 * a single background thread. SetIpSettings checks a configuration, appends it unless it equals
 * the last queued one, and signals a manual-reset event. The thread started in the constructor
 * takes the head, applies it outside the lock, and then removes it only if it is still the head.
 * The event stays set while items remain and is reset when the list is empty. The list, its lock
 * and the event are shared between callers and the worker.
 */
#region Using Directives

using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security;
using System.Threading;

#endregion

namespace Galrotro.NtService.Core
{
    internal class IpSettingsModifier
    {
        private readonly Logger logger;
        private readonly IL0NetworkAdapterConfigHandlerInService networkAdapterHandler;
        /// <summary>
        /// First-in, first-out queue; the head stays in the list while it is being applied and is
        /// removed only afterwards.
        /// </summary>
        private readonly List<IL0NetworkAdapterConfigData> configurations;                   
        private readonly Object configurationsLock; 
        /// <summary>
        /// Manual reset, so it stays signalled until the worker resets it once the list is empty.
        /// </summary>
        private readonly EventWaitHandle configurationsWaitHandle;

        #region Internal methods
        /// <summary>
        /// Never throws to the caller; invalid input and unexpected errors are only logged.
        /// </summary>
        internal void SetIpSettings(IL0NetworkAdapterConfigData configuration)
        {
            try
            {
                if (configuration == null)
                {
                    logger.Log(TraceLevel.Error, "Configuration parsing was not successful");
                    return;
                }
                // A configuration without a device id is rejected before the lock is taken.
                if (String.IsNullOrEmpty(configuration.DeviceId))
                {
                    logger.Log(TraceLevel.Error, "Configuration device ID is null or empty");
                    return;
                }

                Boolean areEqual;

                lock (configurationsLock)
                {
                    // A configuration equal to the last one queued, including the one being
                    // applied, is dropped.
                    if (configurations.Count > 0)
                    {
                        areEqual = AreEqual(configuration, configurations[configurations.Count - 1]);

                        if (areEqual)
                        {
                            logger.Log(TraceLevel.Info, "Configuration already exists in the list");
                            return;
                        }
                    }

                    logger.Log(TraceLevel.Info, "Configuration is added to the list");

                    configurations.Add(configuration);
                    // Wakes the worker; setting an event that is already set has no further
                    // effect.
                    configurationsWaitHandle.Set();
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }
        #endregion

        #region Private methods

        #region Setting IP Settings
        /// <summary>
        /// The worker loop runs for the life of the process. Each exception is logged and the loop
        /// continues, so one failing configuration does not stop later ones.
        /// </summary>
        private void SettingIpSettings()
        {
            IL0NetworkAdapterConfigData configuration = null;

            Boolean areEqual;

            while (true)
            {
                try
                {
                    configuration = null;
                    // Blocks until the event is set by SetIpSettings or by the worker's own
                    // re-signalling.
                    configurationsWaitHandle.WaitOne();

                    lock (configurationsLock)
                    {
                        // Handles a signal with an empty list by resetting the event and waiting
                        // again.
                        if (configurations.Count < 1)
                        {
                            logger.Log(TraceLevel.Error, "Wait handle is signalled but without configurations");
                            configurationsWaitHandle.Reset();
                            continue;
                        }

                        // Only a reference to the head is taken, and the lock is released before
                        // applying, so callers can keep queuing during a slow apply.
                        configuration = configurations[0];
                    }

                    logger.Log(TraceLevel.Info, "Setting current configuration ...");

                    networkAdapterHandler.PerformAction(configuration);

                    logger.Log(TraceLevel.Info, "Current configuration is set");

                    lock (configurationsLock)
                    {
                        if (configurations.Count < 1)
                        {
                            logger.Log(TraceLevel.Error, "Current configuration disappeared from the list");
                            configurationsWaitHandle.Reset();
                            continue;
                        }

                        // The head is removed only if it still equals what was applied; otherwise
                        // the event is set again so that the new head is processed.
                        areEqual = AreEqual(configuration, configurations[0]);

                        if (!areEqual)
                        {
                            logger.Log(TraceLevel.Error, "First configuration in the list has changed");
                            configurationsWaitHandle.Set();
                            continue;
                        }

                        configurations.RemoveAt(0);

                        // The event is reset when the list is empty and set again when more items
                        // are waiting, so the next WaitOne either blocks or returns immediately.
                        if (configurations.Count < 1)
                        {
                            configurationsWaitHandle.Reset();
                        }
                        else
                        {
                            configurationsWaitHandle.Set();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception drops the head when it is still the configuration that failed,
                    // so later configurations are not blocked behind it.
                    logger.Log(TraceLevel.Error, ex);

                    lock (configurationsLock)
                    {
                        if (configuration != null && configurations.Count > 0 &&
                            AreEqual(configuration, configurations[0]))
                        {
                            configurations.RemoveAt(0);

                            if (configurations.Count < 1)
                            {
                                configurationsWaitHandle.Reset();
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region Comparing configurations

        /// <summary>
        /// Two nulls compare equal and null against a value compares unequal; otherwise the strings
        /// are compared by value, ordinally and case-sensitively.
        /// </summary>
        private Boolean AreEqual(String left, String right)
        {
            Boolean leftIsNull = left == null;
            Boolean rightIsNull = right == null;

            if (leftIsNull != rightIsNull)
            {
                return false;
            }

            if (leftIsNull)
            {
                return true;
            }

            return (left == right);
        }

        /// <summary>
        /// Two configurations are equal only when all five Use* flags and all nine address and
        /// device strings match; this check drives both duplicate dropping and head matching.
        /// </summary>
        private Boolean AreEqual(IL0NetworkAdapterConfigData left, IL0NetworkAdapterConfigData right)
        {
            if(left.UseManualIpAddress == right.UseManualIpAddress &&
               left.UseManualIpAddressV6 == right.UseManualIpAddressV6 &&
               left.UseManualDns == right.UseManualDns &&
               left.UseManualDnsV6 == right.UseManualDnsV6 &&
               left.UseManualWins == right.UseManualWins &&
               this.AreEqual(left.DeviceId, right.DeviceId) &&
               this.AreEqual(left.IpAddress, right.IpAddress) &&
               this.AreEqual(left.IpAddressV6, right.IpAddressV6) &&
               this.AreEqual(left.PrimaryDns, right.PrimaryDns) &&
               this.AreEqual(left.PrimaryDnsV6, right.PrimaryDnsV6) &&
               this.AreEqual(left.PrimaryWins, right.PrimaryWins) &&
               this.AreEqual(left.SecondaryDns, right.SecondaryDns) &&
               this.AreEqual(left.SecondaryDnsV6, right.SecondaryDnsV6) &&
               this.AreEqual(left.SecondaryWins, right.SecondaryWins))
            {
                return true;
            }
            return false;
        }
        #endregion

        #endregion

        #region Constructor
        internal IpSettingsModifier(IL0NetworkAdapterConfigHandlerInService networkAdapterHandler)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.ProfileName, "IPMODIFIER");

            this.networkAdapterHandler = networkAdapterHandler;   

            this.configurations = new List<IL0NetworkAdapterConfigData>();   
            this.configurationsLock = new Object();
            // Created unsignalled, so the worker blocks until the first configuration is queued.
            this.configurationsWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);  

            Thread settingIpSettingsThread;
            // The worker starts inside the constructor, so the queue is served as soon as the
            // object exists; as a background thread it does not hold the process open.
            settingIpSettingsThread = new Thread(new ThreadStart(this.SettingIpSettings));
            settingIpSettingsThread.IsBackground = true;
            settingIpSettingsThread.Name = "SIPS";
            settingIpSettingsThread.Start();
        }
        #endregion
    }
}
