/*
 * Exposes a Size and a SizeChanged event so observers can react to size changes.
 */
using System;
using System.Drawing;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IToolSizeObservable
  {
    event EventHandler SizeChanged;
    Size Size { get; }
  }
}
