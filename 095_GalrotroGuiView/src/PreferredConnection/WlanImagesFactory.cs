/*
 * Chooses WLAN images from two parallel ladders: locked images when ExtendedInformation is
 * WlanProfileExistsAndIsWpaProtected, plain images otherwise. Each ladder steps from not
 * connected, to connected without data, to connected with data. The signal image uses the plain
 * indexer, so IsPacketSwitching is never consulted and only the standard set is used.
 */
using System.Drawing;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Resources;

namespace Galrotro.Gui.View.PreferredConnection
{
  internal sealed class WlanImagesFactory : SignalStrengthImagesFactory, IImagesFactory
  {
    private static readonly Image AirportNotConnectedLocked = Images.AirportNotConnectedLocked;
    private static readonly Image AirPortLockNoData70X83 = Images.AirPort_lock_NO_Data_70x83;
    private static readonly Image AirPortLockConnectedWithData70X83 = Images.AirPort_lock_Connected_With_Data_70x83;
    private static readonly Image AirPortConnectedNoData70X83 = Images.AirPort_Connected_NO_Data_70x83;
    private static readonly Image AirportConnectedWithData70X83 = Images.Airport_Connected_With_Data_70x83;
    private static readonly Image AirportNotConnected = Images.AirportNotConnected;
    
    public IStandardViewImages CreateImages(IMainConnection mainConnection)
    {
      Image connectionType;
      // Any other ExtendedInformation value gets the unlocked images.
      if (mainConnection.ExtendedInformation == ExtendedInformation.WlanProfileExistsAndIsWpaProtected)
      {
        connectionType = AirportNotConnectedLocked;

        if (mainConnection.IsConnected)
        {
          connectionType = AirPortLockNoData70X83;

          if (mainConnection.HasData)
          {
            connectionType = AirPortLockConnectedWithData70X83;
          }
        }
      }
      else
      {
        connectionType = AirportNotConnected;

        if (mainConnection.IsConnected)
        {
          connectionType = AirPortConnectedNoData70X83;

          if (mainConnection.HasData)
          {
            connectionType = AirportConnectedWithData70X83;
          }
        }
      }

      // The indexer maps out-of-range levels to 0 and never reaches the alternate half of the
      // table.
      var signalStrength = this[mainConnection.ConnectionStrength];
      return new StandardViewImages(connectionType, signalStrength);
    }
  }
}
