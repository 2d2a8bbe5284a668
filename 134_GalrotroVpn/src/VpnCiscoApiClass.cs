/*
 * Fetches a console logger at construction and keeps it in a protected field for this class and
 * its subclasses.
 */
namespace Galrotro.Vpn
{
    #region Using ...
    using Galrotro.LogEngine;
    #endregion

    internal class VpnCiscoApiClass
    {
        #region ***Private members***
        protected readonly Logger logger;
        #endregion

        #region ***Constructor***
        internal VpnCiscoApiClass()
        {
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Console);
        }
        #endregion
    }
}
