/*
 * Declares a program-list view contract that builds on IProgramView, IView and IUserControl. It
 * adds events for moving the selection, changing the selected program, toggling shortcut display
 * and opening settings, plus methods to refill the list and update the up/down panel.
 */
using System;
using System.Collections.Generic;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IEnhancedProgramView : IProgramView, IView, IUserControl
  {
    event Action<PriorizationDirection> MoveSelectedItem;
    event Action<IProgram> SelectedProgramChanged;
    event Action<CheckedStateChangedEventArgs<IProgram>> ShowAsShortcutChanged;
    event Action<IProgram> ShowSettingsDialog;

    IProgram SelectedProgram { get; }
    string SelectNewProgram();
    void UpdateProgramList(IEnumerable<IProgram> programs);
    void UpdateUpDownPanel(ListPosition position);
  }
}
