/*
 * Exposes two images for a connection: one for its type and one for its signal strength.
 */
using System.Drawing;

namespace Galrotro.Gui.View.PreferredConnection
{
  public interface IStandardViewImages
  {
    Image ConnectionType { get; }

    Image SignalStrength { get; }
  }
}
