/*
 * Starts a program or makes sure a connection exists, reporting failure, success and a boolean
 * check result through events.
 */
using System;
using Galrotro.Core.Contracts;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IConnectionRequiredCheckModel
  {
    event Action ConnectionFailed;

    event Action ConnectionEstablished;

    event Action<bool> ConnectionCheck;
    
    void StartProgram(IProgram program);

    void EnsureConnectionAvailable();
  }
}
