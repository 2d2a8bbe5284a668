/*
 * Picks the bottom image for a fixed dial-up connection from its IsConnected and HasData flags. No
 * top image is chosen, so the returned StandardViewImages always has a null top image.
 */
using System.Drawing;
using Galrotro.Contracts.Model;
using Galrotro.Resources;

namespace Galrotro.View.PreferredConnection
{
	internal sealed class DialUpImagesFactory : IImagesFactory
	{
		private static readonly Image Fix_Dial_Up_NO_Data_70x83 = Images.Fix_Dial_Up_NO_Data_70x83;
		private static readonly Image Fix_Dial_Up_Connected_No_Data_70x83 = Images.Fix_Dial_Up_Connected_No_Data_70x83;
		private static readonly Image Fix_Dial_Up_70x83 = Images.Fix_Dial_Up_70x83;

		public IStandardViewImages CreateImages(IMainConnection mainConnection)
		{
			Image topImage = null;
			// Not connected keeps the no-data image even if HasData is true. Connected without
			// data gives the connected-no-data image, and connected with data gives the plain
			// dial-up image.
			var bottomImage = Fix_Dial_Up_NO_Data_70x83;

			if (mainConnection.IsConnected)
			{
				bottomImage = Fix_Dial_Up_Connected_No_Data_70x83;

				if (mainConnection.HasData)
				{
					bottomImage = Fix_Dial_Up_70x83;
				}
			}
			return new StandardViewImages(bottomImage, topImage);
		}
	}
}
