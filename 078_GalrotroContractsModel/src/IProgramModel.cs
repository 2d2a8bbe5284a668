/*
 * Model for the user's programs. It creates a program from a file path, changes its path, label,
 * parameters, tooltip, shortcut flag, VPN, WLAN and integration options, deletes it, and starts
 * it. Each kind of change has its own event carrying ProgramEventArgs, and ProgramListUpdated
 * covers the whole list. ConnectionRequiredCheck exposes the connection check model.
 */
using System;

using Galrotro.Contracts.Common;

using Galrotro.Core.Contracts;

using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Model
{
  /// <summary>
  /// Model interface for demands related to programs/applications.
  /// </summary>
  public interface IProgramModel : IModel
  {
    /// <summary>
    /// ProgramEventArgs holds either one program or a list, depending on which constructor the
    /// raiser used, so handlers should check which of the two is set.
    /// </summary>
    event EventHandler<ProgramEventArgs> ProgramAdded;
    event EventHandler<ProgramEventArgs> ProgramUpdated;
    event EventHandler<ProgramEventArgs> ProgramDeleted;
    event EventHandler<ProgramEventArgs> TooltipChanged;
    event EventHandler<ProgramEventArgs> ParametersChanged;
    event EventHandler<ProgramEventArgs> ShowAsShortcutChanged;
    event MisaliaAction GetLocking;
    event EventHandler ProgramListUpdated;

    IConnectionRequiredCheckModel ConnectionRequiredCheck { get; }

    /// <remarks>
    /// The existing program object is changed. The switch to a new program file can
    /// be asynk, so OnChanged might need to be delayed.
    /// </remarks>  
    IProgram NewProgram(String path);

    void ChangeProgram( IProgram program, String path );

    void ChangeLabel( IProgram program, string label );

    void DeleteProgram( IProgram program );

    void ChangeParameters( IProgram program, string parameters );

    void ChangeTooltip( IProgram program, string tooltip );

    void ChangeShowAsShortcut( IProgram program, bool check );

    void OnStartProgram(IProgram program);
    void NoneVPN(IProgram program);
    void SetVpnOption(string client, IProgram program, IOption option, string displayName, bool deselect);
    void SetWlanOption(string client, IProgram program, IOption option);
    void NoneWLAN(IProgram program);
    void SetIntegrationOptions(IProgram program, IntegrationOptions options);
    void EnableAsSchortcut(IProgram shortcut);
    void DetermineProgramSequence();

    /// <summary>
    /// Returns the programs visible for the given destination.
    /// </summary>
    System.Collections.Generic.IEnumerable<IProgram> GetVisibleProgramsFor(L0Destination destination);
  }
}
