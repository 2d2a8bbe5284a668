using System;

namespace Galrotro.Gui.Interfaces.Model
{
  /// <summary>
  /// Mode change notification plus two read-only flags.
  /// </summary>
  public interface IAbcUpdate
  {
    /// <summary>
    /// Notify receipt of new user mode or auto mode.
    /// </summary>
    event Action AbcModeChanged;

    /// <summary>
    /// Reveal HasAbc.
    /// </summary>
    bool HasAbc { get; }

    /// <summary>
    /// Reveal IsAbcFullMode.
    /// </summary>
    bool IsAbcFullMode { get; }
  }
}
