/*
 * Picks the image set used to draw a connection of a given service type. Each image set is created
 * once and shared through public static fields, and ImageLabels hands back those shared instances.
 */
namespace Galrotro.Gui.View.Status
{
    using Galrotro.Data;

    internal sealed class Labels
    {
        public static WebSessionsConnectionImages WebSessionsImages = new WebSessionsConnectionImages();
        public static MobileConnectionImages MobileImages = new MobileConnectionImages();
        public static LanConnectionImages LanImages = new LanConnectionImages();
        public static AirportConnectionImages AirportImages = new AirportConnectionImages();
        public static DialUpConnectionImages DialUpImages = new DialUpConnectionImages();
        
        public static IImageProvider ImageLabels(ServiceType mode)
        {
            switch (mode)
            {
                case ServiceType.Mobile:
                    return MobileImages;
                case ServiceType.WebSessions:
                    return WebSessionsImages;
                case ServiceType.AirPort:
                    return AirportImages;
                case ServiceType.Lan:
                    return LanImages;
                case ServiceType.Dialup:
                    return DialUpImages;
                // Any service type not listed falls back to the LAN images.
                default:
                    return LanImages;
            }
        }
    }
}
