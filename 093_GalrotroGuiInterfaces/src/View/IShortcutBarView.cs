/*
 * Shortcut bar control that is refilled from an IProgram sequence and raises StartProgram carrying
 * an IProgram.
 */
using System;
using System.Collections.Generic;
using Galrotro.Core.Contracts;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IShortcutBarView : IView, IUserControl
  {
    event Action<IProgram> StartProgram;
    void UpdateShortcutsBar(IEnumerable<IProgram> programs);
  }
}
