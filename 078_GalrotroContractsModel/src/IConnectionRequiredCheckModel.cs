using System;

using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;

namespace Galrotro.Contracts.Model
{
  /// <summary>
  /// Model for checking the status of active connections.
  /// Clients who requires to check active connections status
  /// should implement this interface to get the Toolbar to work properly.
  /// </summary>
  public interface IConnectionRequiredCheckModel
  {
    /// <summary>
    /// Event raised when connection failed.
    /// </summary>
    event MisaliaAction ConnectionFailed;

    /// <summary>
    /// Event raised when connection successfully established.
    /// </summary>
    event MisaliaAction ConnectionEstablished;

    /// <summary>
    /// Required for internal processing.
    /// </summary>
    event Action<bool> ConnectionCheck;

    /// <summary>
    /// Required for internal processing.
    /// </summary>
    event EventHandler Launch;

    ///<summary>
    /// Ensures the launch is possible.
    ///</summary>
    void EnsureLaunchPossible();

    /// <summary>
    /// Starts a program after connection checks.
    /// </summary>
    void StartProgram(IProgram program);

    /// <summary>
    /// Makes sure a connection exists before work that needs one.
    /// </summary>
    void EnsureConnectionAvailable();
  }
}
