/*
 * Options model holding named boolean lockings and a locking code, and answering whether a ribbon
 * tab view or the update tool is locked.
 */
using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Model
{
  public interface ILockingModel : Galrotro.Contracts.Common.IOptionsModel
  {
    event MisaliaAction LockingChanged;
    IEnumerable<KeyValuePair<String, Boolean>> Lockings { get; set; }
    String LockingCode { get; set; }
    bool LockView(string ribbonTab);
    bool LockUpdateTool { get; }
  }
}
