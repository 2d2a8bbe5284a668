/*
 * Chooses a signal-strength bar image for a SignalStrength level. Twelve images are read from the
 * Images resources once, at type initialization, so each call returns one of the same shared Image
 * objects. There are two parallel sets of six: the _SoR set is used when isPacketSwitching is
 * true, and the plain set otherwise.
 */
using System.Drawing;
using Galrotro.Data;
using Galrotro.Resources;

namespace Galrotro.Gui.View.Status
{
    internal class MobileWlanConnectionImagesBase
    {
        #region Local Variables

        /// <summary>
        /// Static readonly, so each resource is loaded once at type initialization rather than on
        /// every lookup.
        /// </summary>
        private static readonly Image Mobile_WLAN_signal_strength_off = Images.Mobile_WLAN_signal_strength_off;
        private static readonly Image Mobile_WLAN_signal_strength_1 = Images.Mobile_WLAN_signal_strength_1;
        private static readonly Image Mobile_WLAN_signal_strength_2 = Images.Mobile_WLAN_signal_strength_2;
        private static readonly Image Mobile_WLAN_signal_strength_3 = Images.Mobile_WLAN_signal_strength_3;
        private static readonly Image Mobile_WLAN_signal_strength_4 = Images.Mobile_WLAN_signal_strength_4;
        private static readonly Image Mobile_WLAN_signal_strength_5 = Images.Mobile_WLAN_signal_strength_5;

        private static readonly Image Mobile_WLAN_signal_strength_off_SoR =
            Images.Mobile_WLAN_signal_strength_off_SoR;

        private static readonly Image Mobile_WLAN_signal_strength_1_SoR = Images.Mobile_WLAN_signal_strength_1_SoR;
        private static readonly Image Mobile_WLAN_signal_strength_2_SoR = Images.Mobile_WLAN_signal_strength_2_SoR;
        private static readonly Image Mobile_WLAN_signal_strength_3_SoR = Images.Mobile_WLAN_signal_strength_3_SoR;
        private static readonly Image Mobile_WLAN_signal_strength_4_SoR = Images.Mobile_WLAN_signal_strength_4_SoR;
        private static readonly Image Mobile_WLAN_signal_strength_5_SoR = Images.Mobile_WLAN_signal_strength_5_SoR;

        #endregion

        #region Public Methods

        /// <summary>
        /// isPacketSwitching defaults to false, so callers that omit it get the plain set. Off,
        /// Minimum, Bad, Average and Good each map to their own image, and every other value maps
        /// to level 5. For example, Average with packet switching returns the level-3 _SoR image.
        /// </summary>
        public Image GetSignalStrengthImage(SignalStrength signalStrength, bool isPacketSwitching=false)
        {

                if (isPacketSwitching)
                {
                    switch (signalStrength)
                    {
                        case SignalStrength.Off:
                            return Mobile_WLAN_signal_strength_off_SoR;

                        case SignalStrength.Minimum:
                            return Mobile_WLAN_signal_strength_1_SoR;

                        case SignalStrength.Bad:
                            return Mobile_WLAN_signal_strength_2_SoR;

                        case SignalStrength.Average:
                            return Mobile_WLAN_signal_strength_3_SoR;

                        case SignalStrength.Good:
                            return Mobile_WLAN_signal_strength_4_SoR;

                        // Any value not listed above, including an integer cast to the enum
                        // outside its named members, falls through to the full-strength image.
                        default:
                            return Mobile_WLAN_signal_strength_5_SoR;
                    }
                    

                }

                // Reached only when isPacketSwitching is false, because every case above returns.
                switch (signalStrength)
                {
                    case SignalStrength.Off:
                        return Mobile_WLAN_signal_strength_off;

                    case SignalStrength.Minimum:
                        return Mobile_WLAN_signal_strength_1;

                    case SignalStrength.Bad:
                        return Mobile_WLAN_signal_strength_2;

                    case SignalStrength.Average:
                        return Mobile_WLAN_signal_strength_3;

                    case SignalStrength.Good:
                        return Mobile_WLAN_signal_strength_4;

                    default:
                        return Mobile_WLAN_signal_strength_5;
                }

            
        }
        #endregion
    }
}
