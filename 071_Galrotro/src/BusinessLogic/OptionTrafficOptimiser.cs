/*
 * Exposes the traffic-optimisation preferences by reading and writing the shared MisaliaSettings
 * profile directly, so each property change lands in that profile with no local copy kept here.
 * ImageQuality is stored inverted in the profile. UpdateTrafficOptimiser forwards to the injected
 * updater when one was supplied and logs, rather than rethrows, any exception. IsAvailable
 * combines the operator profile flag, whether an updater was supplied and the GUI visibility entry
 * named "OptionTrafficOptimiser".
 */
using System;
using System.Diagnostics;
using Galrotro.Core.Contracts;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Wraps the traffic optimiser settings held in MisaliaSettings and the optional optimiser updater.
    /// A null optimiser is allowed and makes the feature unavailable.
    /// </summary>
    internal class OptionTrafficOptimiser : IOptionTrafficOptimiser
    {
        private readonly IUpdateTrafficOptimiser trafficOptimiser;
        /// <summary>
        /// Set once in the constructor from the readonly updater reference, so it always matches
        /// whether an updater was supplied.
        /// </summary>
        private readonly bool trafficOptimiserExists;
        /// <summary>
        /// Holds whatever the visibles lookup returns, which may be null; IsAvailable then skips
        /// the visibility check.
        /// </summary>
        private readonly IGuiVisible visible;
        private readonly Logger logger;

        /// <summary>
        /// visibles is required and throws when null, while optimiser may be null and only disables
        /// the feature.
        /// </summary>
        internal OptionTrafficOptimiser(IUpdateTrafficOptimiser optimiser, IGuiVisibles visibles)
        {
            if (visibles == null)
            {
                throw new ArgumentNullException("visibles");
            }
            trafficOptimiser = optimiser;
            trafficOptimiserExists = !(trafficOptimiser == null);
            visible = visibles["OptionTrafficOptimiser"];
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Device);
        }

        #region IOptionTrafficOptimiser Members

        public void UpdateTrafficOptimiser()
        {
            // Exceptions from the updater are logged and swallowed, so callers never see a failure
            // from Update.
            try
            {
                if (trafficOptimiserExists)
                {
                    logger.Log(TraceLevel.Info, "Update Traffic Optimiser");
                    trafficOptimiser.Update();
                }
                else
                {
                    logger.Log(TraceLevel.Info, "Traffic Optimiser not found: Update cancelled");
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// The profile keeps 100 minus the quality: setting 80 stores 20, and a stored 20 reads
        /// back as 80. Values outside 0..100 are not clamped.
        /// </summary>
        public int ImageQuality
        {
            get
            {
                return 100 - MisaliaSettings.Profile.OptimizeMobileConnect.OptImageQuality;
            }
            set
            {
                MisaliaSettings.Profile.OptimizeMobileConnect.OptImageQuality = 100 - value;
            }
        }

        public bool BlockVideo
        {
            get
            {
                return MisaliaSettings.Profile.OptimizeMobileConnect.Video;
            }
            set
            {
                MisaliaSettings.Profile.OptimizeMobileConnect.Video = value;
            }
        }

        public bool BlockImages
        {
            get
            {
                return MisaliaSettings.Profile.OptimizeMobileConnect.Images;
            }
            set
            {
                MisaliaSettings.Profile.OptimizeMobileConnect.Images = value;
            }
        }

        public bool BlockAudio
        {
            get
            {
                return MisaliaSettings.Profile.OptimizeMobileConnect.Audio;
            }
            set
            {
                MisaliaSettings.Profile.OptimizeMobileConnect.Audio = value;
            }
        }

        public bool BlockApplets
        {
            get
            {
                return MisaliaSettings.Profile.OptimizeMobileConnect.Applets;
            }
            set
            {
                MisaliaSettings.Profile.OptimizeMobileConnect.Applets = value;
            }
        }

        public bool BlockAnimation
        {
            get
            {
                return MisaliaSettings.Profile.OptimizeMobileConnect.Animation;
            }
            set
            {
                MisaliaSettings.Profile.OptimizeMobileConnect.Animation = value;
            }
        }

        public bool IsAvailable
        {
            get
            {
                // True only when the operator profile allows the optimisation client and an
                // updater was supplied. A visibility entry, if present, must also allow showing
                // the option; a missing entry does not block availability.
                bool result = OpcoSettings.Profile.OptimisationClient.Allowed;
                if (!trafficOptimiserExists)
                {
                    result = false;
                }
                if (result && visible != null)
                {
                    if (!visible.VisibleAllowed)
                    {
                        result = false;
                    }
                }
                return result;
            }
        }

        #endregion
    }
}
