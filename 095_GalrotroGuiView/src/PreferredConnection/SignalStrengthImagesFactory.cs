/*
 * Base class for the image factories; it maps a SignalStrength level to a bitmap from one shared
 * static table. The table's first six entries are the standard levels 0 to 5, and the next six are
 * an alternate set in the same level order. The indexers read only the first half. GetImage moves
 * into the second half when isPacketSwitching is true. Any level outside 0 to 5 is treated as 0.
 */
using System.Drawing;
using Galrotro.Data;
using Galrotro.Resources;

namespace Galrotro.Gui.View.PreferredConnection
{
  class SignalStrengthImagesFactory
  {
    /// <summary>
    /// The second half must mirror the first half level by level, because GetImage reaches it by
    /// adding half the array length.
    /// </summary>
    private static readonly Image[] signalStrength = new Image[]
                                                     {
                                                       Images.Signal_strength_Std_0,
                                                       Images.Signal_strength_Std_1,
                                                       Images.Signal_strength_Std_2,
                                                       Images.Signal_strength_Std_3,
                                                       Images.Signal_strength_Std_4,
                                                       Images.Signal_strength_Std_5,
                                                       Images.signal_strength_0_SoR,
                                                       Images.signal_strength_1_SoR,
                                                       Images.signal_strength_2_SoR,
                                                       Images.signal_strength_3_SoR,
                                                       Images.signal_strength_4_SoR,
                                                       Images.signal_strength_5_SoR
                                                     };

    public Image this[SignalStrength signal]
    {
      get { return this[(int)signal]; }
    }

    public Image this[int signal]
    {
      get
      {
        // For example, -1 or 7 both return the level 0 standard image. This path never reaches the
        // second half of the table.
        if (signal < 0 || signal > 5)
        {
          signal = 0;
        }
        return signalStrength[signal];
      }
    }

    public Image GetImage(SignalStrength signal, bool isPacketSwitching)
    {
      int signalStrenthRepresentation = (int)signal;
      // With twelve entries this offset is 6, so level 3 with packet switching reads index 9.
      int packetSwitchedImagesBase = signalStrength.Length / 2;
      if (signalStrenthRepresentation < 0 || signalStrenthRepresentation > 5)
      {
        signalStrenthRepresentation = 0;
      }
      if (isPacketSwitching)
      {
        signalStrenthRepresentation += packetSwitchedImagesBase;
      }
      return signalStrength[signalStrenthRepresentation];
    }
  }
}
