/*
 * Lists applications to run, including an SMS application, with an event when the list updates.
 */
using System;
using System.Collections.Generic;
using Galrotro.Core.Contracts;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IMoreApplicationsViewModel
  {
    event Action Updated;

    IList<IProgram> Applications { get; }

    void ExecuteApplication(IProgram program);

    IProgram SmsApplication { get; }
  }
}
