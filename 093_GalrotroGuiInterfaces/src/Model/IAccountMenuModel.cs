/*
 * Exposes the programs for an account menu, USSD enabled and visible flags with update events, and
 * a way to run a program.
 */
using System;
using System.Collections.Generic;
using Galrotro.Core.Contracts;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IAccountMenuModel
  {
    event Action UpdateAccountMenu;
    event Action UssdEnabledChanged;
    IEnumerable<IProgram> AccountMenuPrograms { get; }
    bool UssdEnabled { get; }
    bool UssdVisible { get; }

    void ExecuteProgram(IProgram program);
  }
}
