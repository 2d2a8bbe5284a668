/*
 * Chooses the mobile connection image. Router state takes priority and picks one of two
 * web-application images by UseDuImage4Router. Otherwise the not-connected image is used, replaced
 * when connected by the no-data image or, with HasData, by the with-data image. The signal image
 * comes from GetImage, which respects IsPacketSwitching.
 */
using System.Drawing;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Resources;

namespace Galrotro.Gui.View.PreferredConnection
{
  sealed internal class WWANImagesFactory : SignalStrengthImagesFactory, IImagesFactory
  {
    private static readonly Image MobileNotConnected = Images.MobileNotConnected;
    private static readonly Image Mobile_Connected_No_Data_ani_70x83 = Images.Mobile_Connected_No_Data_ani_70x83;
    private static readonly Image Mobile_Connected_With_Data_70x83 = Images.Mobile_Connected_With_Data_70x83;

    public IStandardViewImages CreateImages(IMainConnection mainConnection)
    {
      Image connectionType = MobileNotConnected;
      if (mainConnection.IsRouter)
      {
        if (mainConnection.UseDuImage4Router)
        {
          connectionType = Images.WebApp_du_70x82;
        }
        else
        {
          connectionType = Images.WebApplication_70x82;
        }
      }
      else if (mainConnection.IsConnected)
      {
        // For example, a connected non-router with HasData false gets the no-data image, and with
        // HasData true it gets the with-data image.
        connectionType = Mobile_Connected_No_Data_ani_70x83;
        if (mainConnection.HasData)
        {
          connectionType = Mobile_Connected_With_Data_70x83;
        }
      }

      // Router state does not affect the signal image.
      Image signalStrength = GetImage(mainConnection.ConnectionStrength, mainConnection.IsPacketSwitching);
      return new StandardViewImages(connectionType, signalStrength);
    }
  }
}
