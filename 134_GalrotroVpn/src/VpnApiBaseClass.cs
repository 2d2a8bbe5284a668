/*
 * Gives derived classes one protected logger, taken from LoggerProvider's known VpnProcessLogger
 * when an instance is constructed.
 */
using Galrotro.LogEngine;

namespace Galrotro.Vpn
{
    class VpnApiBaseClass
    {
        #region Protected Fields

        /// <summary>
        /// Readonly, so only the constructor sets it.
        /// </summary>
        protected readonly Logger logger;

        #endregion

        #region Constructors

        internal VpnApiBaseClass()
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.VpnProcessLogger);
        }

        #endregion
    }
}
