/*
 * Supplies the LAN images for the status view: a small and a large image for each brief connection
 * state, and a signal strength image. The two state tables are static, so every instance exposes
 * the same dictionaries through SmallImage and LargeImage. Labels keeps one shared instance.
 */
namespace Galrotro.Gui.View.Status
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using Galrotro.Data;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Resources;

    internal sealed class LanConnectionImages : IImageProvider
    {
        /// <summary>
        /// LAN uses the same image for connected with and without data, and the same one for not
        /// connected and disabled; the large table pairs the states the same way.
        /// </summary>
        private static readonly Dictionary<BriefConnectionState, Image> smallImages =
        new Dictionary<BriefConnectionState, Image> {
            { BriefConnectionState.Connected, Images.Lan_Connected_Data_40x54 },
            { BriefConnectionState.ConnectedWithoutData, Images.Lan_Connected_Data_40x54 },
            { BriefConnectionState.NotConnected, Images.Lan_Disabled_40x54 },
            { BriefConnectionState.Disabled, Images.Lan_Disabled_40x54 }
        };

        private static readonly Dictionary<BriefConnectionState, Image> largeImages =
            new Dictionary<BriefConnectionState, Image> {
              { BriefConnectionState.Connected, Images.LanConnected },
              { BriefConnectionState.ConnectedWithoutData, Images.LanConnected },
              { BriefConnectionState.NotConnected, Images.LanDisabledConnected },
              { BriefConnectionState.Disabled, Images.LanDisabledConnected }
            };

        /// <summary>
        /// Each signal image resource is read once into a static field and handed out from there.
        /// </summary>
        private static readonly Image LAN_signal_strength_off = Images.LAN_signal_strength_off;
        private static readonly Image LAN_signal_strength_1 = Images.LAN_signal_strength_1;
        private static readonly Image LAN_signal_strength_2 = Images.LAN_signal_strength_2;
        private static readonly Image LAN_signal_strength_3 = Images.LAN_signal_strength_3;

        public LanConnectionImages()
        {
            this.SmallImage = smallImages;
            this.LargeImage = largeImages;
        }

        public Image GetSignalStrengthImage(SignalStrength signalStrength, bool isPackageSwitching = false)
        {
            switch (signalStrength)
            {
                case SignalStrength.NotAvailable:
                    return LAN_signal_strength_off;
                case SignalStrength.One:
                    return LAN_signal_strength_1;
                case SignalStrength.Two:
                    return LAN_signal_strength_2;
                // Any value other than NotAvailable, One or Two, including values outside the
                // named ones, gets the level 3 image.
                default:
                    return LAN_signal_strength_3;
            }
        }

        public IDictionary<BriefConnectionState, Image> LargeImage { get; private set; }

        public IDictionary<BriefConnectionState, Image> SmallImage { get; private set; }
    }
}
