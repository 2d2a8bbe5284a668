/*
 * Raises Switch carrying an L0StartupWindowType value.
 */
using System;
using Galrotro.Base.Contracts;

namespace Galrotro.Gui.Interfaces.View
{
  public interface ISwitchView
  {
    event Action<L0StartupWindowType> Switch;
  }
}
