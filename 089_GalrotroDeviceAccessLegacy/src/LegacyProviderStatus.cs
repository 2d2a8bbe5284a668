/*
 * Keeps the provider's state (a provider state plus a device Guid), a success flag and a reason in
 * one lazily created instance. The StatusData setter lets only some changes through: NotReady to
 * Active takes the new device id, Active to NotReady clears the id, and Active to Active with
 * another id swaps the id. Any change into or out of NotActive is refused with an error log.
 * SendProviderStatusConfirmedEvent packs the current data, success and reason into a
 * ProviderStatusChangeData and raises a static event on the caller's thread.
 */
using System;
using Galrotro.Data;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using System.Diagnostics;

namespace Galrotro.DeviceAccess.Legacy
{
    /// <summary>
    /// Contains status for the provider.
    /// </summary>
    internal class LegacyProviderStatus
    {
        private L1ProviderStatusData    statusData;
        private bool                    success;
        private string                  reason;

        private static LegacyProviderStatus singleton;
        private static readonly object      singletonLock;
        private readonly Logger             logger;

        /// <summary>
        /// Gets an instance of the class
        /// </summary>
        /// <returns>The requested instance</returns>
        internal static LegacyProviderStatus GetObject()
        {
            // The lock makes threads that call at the same moment share one instance instead of
            // each building its own.
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new LegacyProviderStatus();
                }

                return singleton;
            }
        }

        /// <summary>
        /// Initializes the class
        /// </summary>
        static LegacyProviderStatus()
        {
            // The static event starts with a do-nothing handler so it is not null when
            // SendProviderStatusConfirmedEvent invokes it without a null check.
            ProviderStatusConfirmed = (pscd => { return; });
            singleton = null;
            singletonLock = new object();
        }

        /// <summary>
        /// Prevent instantiation
        /// </summary>
        private LegacyProviderStatus()
        {
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Default, "DA");
            // A new instance starts NotReady with Guid.Empty, success true and an empty reason.
            this.statusData.state = L1ProviderState.NotReady;
            this.statusData.devId = Guid.Empty;
            this.success = true;
            this.reason = string.Empty;
        }

        /// <summary>
        /// Prints the status
        /// </summary>
        /// <returns>The line to be printed</returns>
        public override string ToString()
        {
            string          str         = "ProviderState:" + this.statusData.state.ToString() + ";Guid=" + this.statusData.devId.ToString();
            string          deviceName  = MisaliaSettings.Profile.Wans[this.statusData.devId].Name;
            // The device name comes from the profile's WAN table, looked up by the current id, and
            // is appended only when it is not null.
            if (deviceName != null)
            {
                str += ";Device=" + deviceName;
            }
            return str;
        }

        /// <summary>
        /// Gets or sets the status of the provider
        /// </summary>
        public L1ProviderStatusData StatusData
        {
            get
            {
                return this.statusData;
            }
            set
            {
                this.logger.Log(TraceLevel.Info, "Set ProviderStatusData:current=" + this.statusData.state + ";" + this.statusData.devId + ";new=" + value.state + ";" + value.devId);
                // A set with the same state skips this block and falls through to the device id
                // check below.
                if (value.state != this.statusData.state)
                {
                    // Once NotActive, no state change passes through this setter. Example: current
                    // NotActive, value Active, so an error is logged and nothing changes.
                    if (this.statusData.state == L1ProviderState.NotActive)
                    {
                        // Should use UpdateStatusData() instead.
                        logger.Log(TraceLevel.Error, "Error: Cannot change provider state from NotActive.Use UpdateStatusData() instead.");
                        return;
                    }

                    switch (value.state)
                    {
                        case L1ProviderState.NotActive:
                            logger.Log(TraceLevel.Error, "Error: use UpdateStatusData() to change provider state to NotReady");
                            return;
                        // Example: current Active with id X, value NotReady, so the state becomes
                        // NotReady and the id becomes Guid.Empty; the id carried in value is
                        // ignored.
                        case L1ProviderState.NotReady:
                            // Core releases the device: restore it to NotReady
                            if (this.statusData.state == L1ProviderState.Active)
                            {
                                this.statusData.state = L1ProviderState.NotReady;
                                this.statusData.devId = Guid.Empty;
                            }
                            return;
                        case L1ProviderState.Active:
                            // Example: current NotReady, value Active with id Y, so the state
                            // becomes Active with id Y. From any other current state nothing
                            // changes.
                            if (this.statusData.state == L1ProviderState.NotReady)
                            {
                                this.statusData.state = L1ProviderState.Active;
                                this.statusData.devId = value.devId;
                            }
                            return;
                    }
                }

                // Reached only when the states match. A NotReady to NotReady set with a different
                // id leaves the stored id unchanged.
                if (value.state == L1ProviderState.Active && value.devId != this.statusData.devId)
                {
                    this.statusData.devId = value.devId;       // happens from ACTIVE to ACTIVE.
                }
                return;

            }
        }

        internal static event System.Action<ProviderStatusChangeData> ProviderStatusConfirmed;

        internal void SendProviderStatusConfirmedEvent()
        {
            ProviderStatusChangeData  providerStatusChangeEventData 
                                      = new ProviderStatusChangeData(this.statusData, this.success, this.reason);
            this.logger.Log(TraceLevel.Info, "ProviderStatusConfirmed:" + this.statusData + ";success=" + this.success.ToString() + ";reason=" + this.reason);
            // The handler list is copied before the call, so a handler removed on another thread
            // can't change the delegate between the read and the call. Exceptions from handlers
            // reach the caller.
            System.Action<ProviderStatusChangeData>  eventCopy = ProviderStatusConfirmed;
            eventCopy(providerStatusChangeEventData);
        }

        internal WanDevice CurDev
        {
            get { return MisaliaSettings.Profile.Wans[this.statusData.devId]; }
        }

        internal bool Success
        {
            get { return this.success; }
            set { this.success = value; }
        }

        internal string Reason
        {
            get { return this.reason; }
            // A null reason is ignored, so this setter never makes Reason null.
            set { if (value != null) this.reason = value; }
        }

        // Updates the provider state; Active cannot be set here.
        private void UpdateStatusData(L1ProviderState state)
        {
            this.logger.Log(TraceLevel.Info, "UpdateStatusData:current=" + this.statusData.state + ";new=" + state);
            // This is the only path into or out of NotActive. It refuses Active, so leaving
            // NotActive through it never lands on Active.
            if (state == this.statusData.state)
            {
                return;
            }

            if (state == L1ProviderState.Active)
            {
                this.logger.Log(TraceLevel.Error, "Error: only the Core device selector can set ProviderState to Active");
                return;
            }

            this.statusData.state = state;
        }
    }
}
