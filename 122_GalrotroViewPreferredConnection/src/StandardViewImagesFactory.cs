/*
 * Builds the connection-type and signal-strength image pair for a connection by choosing a factory
 * from its ServiceMode and delegating to it. Wlan, VNWS, WWAN and DialUP each have their own
 * factory, and every other service type falls through to the LAN factory. Each factory is created
 * the first time its service type is requested and is held in a static field. All
 * StandardViewImagesFactory instances therefore share it.
 */
using System.Diagnostics.CodeAnalysis;
using Galrotro.Contracts.Model;
using Galrotro.Data;

namespace Galrotro.View.PreferredConnection
{
    /// <summary>
    /// Implemented by the per-service factories, each of which turns one connection into its pair
    /// of images.
    /// </summary>
    interface IImagesFactory
    {
        IStandardViewImages CreateImages(IMainConnection mainConnection);
    }

    sealed class StandardViewImagesFactory
    {
        /// <summary>
        /// Static and filled on first use, so one factory per service type is reused across calls
        /// and instances.
        /// </summary>
        private static WlanImagesFactory wlanImagesFactory;
        private static WebSessionsImagesFactory webSessionsImagesFactory;
        private static WWANImagesFactory wwanImagesFactory;
        private static DialUpImagesFactory dialUpImagesFactory;
        private static LANImagesFactory lanImagesFactory;

        /// <summary>
        /// mainConnection must not be null, because ServiceMode is read without a check. Example:
        /// the first Wlan request creates the WlanImagesFactory, and later Wlan requests reuse it.
        /// </summary>
        public IStandardViewImages CreateImages(IMainConnection mainConnection)
        {
            IImagesFactory factory = null;
            switch (mainConnection.ServiceMode)
            {
                case ServiceType.Wlan:
                    if (wlanImagesFactory == null)
                    {
                        wlanImagesFactory = new WlanImagesFactory();
                    }
                    factory = wlanImagesFactory;
                    break;
                case ServiceType.VNWS:
                    if (webSessionsImagesFactory == null)
                    {
                        webSessionsImagesFactory = new WebSessionsImagesFactory();
                    }
                    factory = webSessionsImagesFactory;
                    break;
                case ServiceType.WWAN:
                    if (wwanImagesFactory == null)
                    {
                        wwanImagesFactory = new WWANImagesFactory();
                    }
                    factory = wwanImagesFactory;
                    break;
                case ServiceType.DialUP:
                    if (dialUpImagesFactory == null)
                    {
                        dialUpImagesFactory = new DialUpImagesFactory();
                    }
                    factory = dialUpImagesFactory;
                    break;
                // Any service type not listed above, LAN or otherwise, gets the LAN images.
                default:
                    if (lanImagesFactory == null)
                    {
                        lanImagesFactory = new LANImagesFactory();
                    }
                    factory = lanImagesFactory;
                    break;
            }

            return factory.CreateImages(mainConnection);
        }
    }
}
