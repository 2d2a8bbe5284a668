/*
 * Maps each brief connection state to a dial-up image in a small and a large size, exposed through
 * the image provider properties. Both dictionaries are static, so every instance shares the same
 * maps. Only four states have entries, and indexing either map with any other state throws
 * KeyNotFoundException.
 */
using System.Collections.Generic;
using System.Drawing;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Resources;

using BriefConnectionState = Galrotro.Gui.Interfaces.Common.BriefConnectionState;

namespace Galrotro.Gui.View.Status
{
    internal sealed class DialUpConnectionImages : IImageProvider
    {
        private static readonly Dictionary<BriefConnectionState, Image> smallImages =
            new Dictionary<BriefConnectionState, Image>
                {
                    {BriefConnectionState.Connected, Images.Fix_Dial_Up_Connected_With_Data_40x54},
                    {BriefConnectionState.ConnectedIdle, Images.Fix_Dial_Up_Connected_No_Data_ani_40x54},
                    {BriefConnectionState.NotConnected, Images.Fix_Dial_Up_Not_Connected_40x54},
                    {BriefConnectionState.NotPossible, Images.Fix_Dial_Up_Disabled_40x54}
                };


        private static readonly Dictionary<BriefConnectionState, Image> largeImages =
            new Dictionary<BriefConnectionState, Image>
                {
                    {BriefConnectionState.Connected, Images.Fix_Dial_Up_Connected_With_Data_60x81},
                    {BriefConnectionState.ConnectedIdle, Images.Fix_Dial_Up_Connected_No_Data_ani_60x81},
                    {BriefConnectionState.NotConnected, Images.Fix_Dial_Up_Not_Connected_60x81},
                    {BriefConnectionState.NotPossible, Images.Fix_Dial_Up_Disabled_60x81}
                };

        /// <summary>
        /// Points both properties at the shared static maps. Nothing is copied.
        /// </summary>
        public DialUpConnectionImages()
        {
            SmallImage = smallImages;
            LargeImage = largeImages;
        }

        /// <summary>
        /// Returns null for every strength and flag value. This provider has no signal strength
        /// images.
        /// </summary>
        public  Image GetSignalStrengthImage(SignalStrength signalStrengthbool, bool isPackageSwitching= false)
        {
            return null;
        }

        
        public IDictionary<BriefConnectionState, Image> LargeImage
        {
            get; private set;
        }

        public IDictionary<BriefConnectionState, Image> SmallImage
        {
            get; private set;
        }
    } 
}
