/*
 * Locking-code view with a read-write code, a changed flag and name/flag pairs for the lockings.
 * It raises SaveLockingCode carrying the code string, and PresetLockingCode takes a code.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Galrotro.Gui.Interfaces.View
{
  public interface ILockingView : IView
  {
    event Action<string> SaveLockingCode;
    string LockingCode { get; set; }
    bool LockingCodeChanged { get; }
    IEnumerable<KeyValuePair<string, bool>> Lockings { get; set; }
    void PresetLockingCode(string lockCode);
  }
}
