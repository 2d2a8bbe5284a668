/*
 * Chooses the connection-type image for web sessions (the RAS mode in StandardViewImagesFactory).
 * The image goes from no-data, to connected no-data, to connected with data. The signal image
 * comes from GetImage, so packet switching selects the alternate set.
 */
using System.Drawing;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Resources;

namespace Galrotro.Gui.View.PreferredConnection
{
  internal sealed class WebSessionsImagesFactory : SignalStrengthImagesFactory, IImagesFactory
  {
    private static readonly Image WebSessions_No_Data_70x83 = Images.WebSessions_No_Data_70x83;
    private static readonly Image WebSessions_Connected_No_Data_ani_70x83 = Images.WebSessions_Connected_No_Data_ani_70x83;
    private static readonly Image WebSessions_Connected_With_Data_70x83 = Images.WebSessions_Connected_With_Data_70x83;
    
    public IStandardViewImages CreateImages(IMainConnection mainConnection)
    {
      Image connectionType = WebSessions_No_Data_70x83;
      // HasData is checked only when connected; a disconnected connection with HasData true still
      // gets the default image.
      if (mainConnection.IsConnected)
      {
        connectionType = WebSessions_Connected_No_Data_ani_70x83;
        if (mainConnection.HasData)
        {
          connectionType = WebSessions_Connected_With_Data_70x83;
        }
      }

      var signalStrength = GetImage(mainConnection.ConnectionStrength, mainConnection.IsPacketSwitching);
      return new StandardViewImages(connectionType, signalStrength);
    }
  }
}
