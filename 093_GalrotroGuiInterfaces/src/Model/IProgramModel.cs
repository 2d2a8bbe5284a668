/*
 * Declares the model behind the program list: creating programs from a path, changing label, path,
 * parameters, tooltip, shortcut display, VPN and integration options, and deleting them. Events
 * report additions, updates, deletions and list changes. Visible programs are queried per
 * destination. It extends IModel and exposes a connection check model.
 */
using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IProgramModel : IModel
  {
    event Action ProgramAdded;
    event Action<IProgram> ProgramUpdated;
    event Action ProgramDeleted;
    event Action<IProgram> TooltipChanged;
    event Action ShowAsShortcutChanged;
    event Action GetLocking;
    event Action ProgramListUpdated;

    IConnectionRequiredCheckModel ConnectionRequiredCheck { get; }

    IProgram NewProgram(string path);
    void ChangeProgram(IProgram program, string path);
    void ChangeLabel(IProgram program, string label);
    void DeleteProgram(IProgram program);
    void ChangeParameters(IProgram program, string parameters);
    void ChangeTooltip(IProgram program, string tooltip);
    void ChangeShowAsShortcut(IProgram program, bool check);
    void OnStartProgram(IProgram program);
    /// <summary>
    /// Takes the VPN client, program, option and display name, with a flag for deselecting the
    /// option.
    /// </summary>
    void SetVpnOption(string client, IProgram program, IOption option, string displayName, bool deselect);
    void SetIntegrationOptions(IProgram program, IntegrationOptions options);
    void DetermineProgramSequence();
    IEnumerable<IProgram> GetVisibleProgramsFor(L0Destination destination);
  }
}
