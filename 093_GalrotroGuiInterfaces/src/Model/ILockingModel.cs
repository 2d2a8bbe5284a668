/*
 * Declares view locking as an options model, with a lock check per ribbon tab, name-to-flag pairs,
 * a code and a change event.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface ILockingModel : Common.IOptionsModel
  {
    bool LockView(string ribbonTab);

    event Action LockingChanged;
    IEnumerable<KeyValuePair<string, bool>> Lockings { get; set; }
    string LockingCode { get; set; }
    bool LockUpdateTool { get; }
  }
}
