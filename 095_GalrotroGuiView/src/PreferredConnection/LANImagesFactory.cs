/*
 * Builds the images for a LAN connection. The large picture follows IsConnected and HasData. The
 * signal-strength picture follows ConnectionStrength through a switch over SignalStrength values.
 * Both are returned together in one StandardViewImages.
 */
using System.Drawing;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Resources;

namespace Galrotro.Gui.View.PreferredConnection
{
    sealed class LANImagesFactory : IImagesFactory
    {
        private static readonly Image LanDisabledConnected      = Images.LanDisabledConnected;
        private static readonly Image LANConnection_70x83       = Images.LANConnection_70x83;
        private static readonly Image LANConnection_NO_Data_70x83 = Images.LANConnection_NO_Data_70x83;
        private static readonly Image LAN_signal_strength_Std_0 = Images.LAN_signal_strength_Std_0;
        private static readonly Image LAN_signal_strength_Std_1 = Images.LAN_signal_strength_Std_1;
        private static readonly Image LAN_signal_strength_Std_2 = Images.LAN_signal_strength_Std_2;
        private static readonly Image LAN_signal_strength_Std_3 = Images.LAN_signal_strength_Std_3;

        public IStandardViewImages CreateImages(IMainConnection mainConnection)
        {
            // The strength image is chosen whatever the connection state, so even a disconnected
            // LAN gets one.
            Image signalStrengthImage = GetSignalStrengthImage(mainConnection.ConnectionStrength);
            Image graphicViewImage    = LanDisabledConnected;
            if (mainConnection.IsConnected)
            {
                // For example, connected with HasData false gives the no-data image, while not
                // connected keeps the disabled image whatever HasData is.
                graphicViewImage = mainConnection.HasData ? LANConnection_70x83 : LANConnection_NO_Data_70x83;
            }
            return new StandardViewImages(graphicViewImage, signalStrengthImage); 
        }

        public Image GetSignalStrengthImage(SignalStrength signalStrength)
        {
            switch (signalStrength)
            {
                case SignalStrength.NoDataAvailable:
                    return LAN_signal_strength_Std_0;

                case SignalStrength.Bad:
                    return LAN_signal_strength_Std_1;

                case SignalStrength.Marginal:
                    return LAN_signal_strength_Std_2;

                // Every SignalStrength value not named above ends up here and gets the Std_3
                // image.
                default:
                    return LAN_signal_strength_Std_3;
            }
        }
    }
}
