/*
 * Raises a boolean event to enable or disable the GUI.
 */
using System;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IProgressbarModel
  {
    event Action<bool> OnGuiEnable;
  }
}
