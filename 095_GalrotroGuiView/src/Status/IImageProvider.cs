/*
 * Supplies connection-state images in large and small sizes, looked up by BriefConnectionState,
 * plus a signal-strength image.
 */
using Galrotro.Data;
using System.Drawing;
using System.Collections.Generic;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.View.Status
{
  public interface IImageProvider
  {
    IDictionary<BriefConnectionState, Image> LargeImage { get; }
    IDictionary<BriefConnectionState, Image> SmallImage { get; }

    /// <summary>
    /// Callers that omit isPackageSwitching pass false.
    /// </summary>
    Image GetSignalStrengthImage(SignalStrength signalStrength, bool isPackageSwitching = false);
  }
}
