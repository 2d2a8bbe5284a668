/*
 * Maps a signal level to one of six shared standard strength images and serves as the base class
 * for the per-service image factories. Any index outside 0 to 5 falls back to the level 0 image.
 */
using Galrotro.Data;
using D = Galrotro.Resources.Images;

namespace Galrotro.View.PreferredConnection
{
    class SignalStrengthImagesFactory
    {
        static readonly System.Drawing.Image[] signalStrength = new[] {
                D.Signal_strength_Std_0,
                D.Signal_strength_Std_1,
                D.Signal_strength_Std_2,
                D.Signal_strength_Std_3,
                D.Signal_strength_Std_4,
                D.Signal_strength_Std_5
        };

        public System.Drawing.Image this[SignalStrength signal]
        {
            // The enum is cast to its integer value, so its numbering must follow the array order.
            get { return this[(int)signal]; }
        }
        

        public System.Drawing.Image this[int signal]
        {
            get
            {
                // Example: -1 and 6 both become 0 and return the level 0 image; 5 returns the last
                // image.
                if(signal < 0 || signal > signalStrength.Length - 1)
                {
                    signal = 0;
                }

                return signalStrength[signal];
            }
        }
    }
}
