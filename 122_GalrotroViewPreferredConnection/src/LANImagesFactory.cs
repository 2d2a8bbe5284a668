/*
 * Builds the image pair for a LAN connection. The top image follows the connection's signal
 * strength. The bottom image follows whether the link is connected and whether it carries data.
 * GetSignalStrengthImage is public, so it can map a strength to one of the four signal images on
 * its own.
 */
using System.Drawing;
using Galrotro.Contracts.Model;
using Galrotro.Data;
using Galrotro.Resources;

namespace Galrotro.View.PreferredConnection
{
	internal sealed class LANImagesFactory : IImagesFactory
	{
		private static readonly Image LanDisabledConnected = Images.LanDisabledConnected;
		private static readonly Image LANConnection_70x83 = Images.LANConnection_70x83;
		private static readonly Image LANConnection_NO_Data_70x83 = Images.LANConnection_NO_Data_70x83;
		private static readonly Image LAN_signal_strength_Std_0 = Images.LAN_signal_strength_Std_0;
		private static readonly Image LAN_signal_strength_Std_1 = Images.LAN_signal_strength_Std_1;
		private static readonly Image LAN_signal_strength_Std_2 = Images.LAN_signal_strength_Std_2;
		private static readonly Image LAN_signal_strength_Std_3 = Images.LAN_signal_strength_Std_3;

		public IStandardViewImages CreateImages(IMainConnection mainConnection)
		{
			// The signal image is chosen before the connection check, so a disconnected link still
			// gets a strength image on top.
			var topImage = GetSignalStrengthImage(mainConnection.ConnectionStrength);
			// Stays the disabled image when not connected, whatever HasData reports.
			var bottomImage = LanDisabledConnected;

			if (mainConnection.IsConnected)
			{
				bottomImage = mainConnection.HasData ? LANConnection_70x83 : LANConnection_NO_Data_70x83;
			}
			return new StandardViewImages(bottomImage, topImage);
		}

		public Image GetSignalStrengthImage(SignalStrength signalStrength)
		{
			switch (signalStrength)
			{
				case SignalStrength.NoSignal:
					return LAN_signal_strength_Std_0;
				case SignalStrength.Weak:
					return LAN_signal_strength_Std_1;
				case SignalStrength.Moderate:
					return LAN_signal_strength_Std_2;
				// Any value other than NoSignal, Weak or Moderate falls through to the Std_3
				// image. This includes undefined enum values.
				default:
					return LAN_signal_strength_Std_3;
			}
		}
	}
}
