/*
 * Picks an image factory from the connection's ServiceMode and delegates image creation to it.
 * WLAN, RAS, WWAN and DialUp each have their own factory. Every other mode falls through to the
 * LAN factory. Each factory is created on first use and kept in a static field, so all instances
 * of this class share the same factory objects.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.View.PreferredConnection
{
  internal sealed class StandardViewImagesFactory
  {
    static WlanImagesFactory wlanImagesFactory;
    static WebSessionsImagesFactory webSessionsImagesFactory;
    static WWANImagesFactory wwanImagesFactory;
    static DialUpImagesFactory dialUpImagesFactory;
    static LANImagesFactory lanImagesFactory;

    public IStandardViewImages CreateImages(IMainConnection mainConnection)
    {
      IImagesFactory imagesFactory = null;
      // mainConnection must not be null, because its ServiceMode is read before anything else.
      switch (mainConnection.ServiceMode)
      {
        case Data.ServiceType.WLAN:
          if (wlanImagesFactory == null)
          {
            wlanImagesFactory = new WlanImagesFactory();
          }
          imagesFactory = wlanImagesFactory;
          break;
        case Data.ServiceType.RAS:
          if (webSessionsImagesFactory == null)
          {
            webSessionsImagesFactory = new WebSessionsImagesFactory();
          }
          imagesFactory = webSessionsImagesFactory;
          break;
        case Data.ServiceType.WWAN:
          if (wwanImagesFactory == null)
          {
            wwanImagesFactory = new WWANImagesFactory();
          }
          imagesFactory = wwanImagesFactory;
          break;
        case Data.ServiceType.DialUp:
          if (dialUpImagesFactory == null)
          {
            dialUpImagesFactory = new DialUpImagesFactory();
          }
          imagesFactory = dialUpImagesFactory;
          break;
        // Any ServiceType not listed above, not only LAN, ends up here.
        default:
          if (lanImagesFactory == null)
          {
            lanImagesFactory = new LANImagesFactory();
          }
          imagesFactory = lanImagesFactory;
          break;
      }

      return imagesFactory.CreateImages(mainConnection);
    }
  }
}
