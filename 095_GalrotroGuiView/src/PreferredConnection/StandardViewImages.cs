/*
 * Holds a connection-type image and a signal-strength image, set once by the constructor and only
 * read afterwards.
 */
using System.Drawing;

namespace Galrotro.Gui.View.PreferredConnection
{
  sealed class StandardViewImages : IStandardViewImages
  {
    public StandardViewImages(Image connectionType, Image signalStrength)
    {
      ConnectionType = connectionType;
      SignalStrength = signalStrength;
    }

    public Image ConnectionType { get; private set; }

    public Image SignalStrength { get; private set; }
  }
}
