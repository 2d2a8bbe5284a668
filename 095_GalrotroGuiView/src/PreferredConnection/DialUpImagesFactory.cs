/*
 * Picks the large picture for a dial-up connection from the connection's IsConnected and HasData
 * flags. It returns that picture without a signal-strength image.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Resources;

namespace Galrotro.Gui.View.PreferredConnection
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", 
        Justification = "Images are shared between many instances and therefore cannot be disposed of")]
    sealed class DialUpImagesFactory : IImagesFactory
    {
        private static readonly Image Fix_Dial_Up_NO_Data_70x83           = Images.Fix_Dial_Up_NO_Data_70x83;
        private static readonly Image Fix_Dial_Up_Connected_No_Data_70x83 = Images.Fix_Dial_Up_Connected_No_Data_70x83;
        private static readonly Image Fix_Dial_Up_70x83                   = Images.Fix_Dial_Up_70x83;

        /// <summary>
        /// Starts from the no-data image and moves it up. Disconnected gives the no-data image,
        /// connected without data gives the connected-no-data image, and connected with data gives
        /// the full dial-up image. HasData is read only when IsConnected is true.
        /// </summary>
        public IStandardViewImages CreateImages(IMainConnection mainConnection)
        {
            // Never assigned, so the result always carries a null signal-strength image.
            Image signalStrengthImage = null;

            Image graphicViewImage = Fix_Dial_Up_NO_Data_70x83;

            if (mainConnection.IsConnected)
            {
                graphicViewImage = Fix_Dial_Up_Connected_No_Data_70x83;
                if (mainConnection.HasData)
                {
                    graphicViewImage = Fix_Dial_Up_70x83;
                }
            }

            return new StandardViewImages(graphicViewImage, signalStrengthImage);
        }
    }
}
