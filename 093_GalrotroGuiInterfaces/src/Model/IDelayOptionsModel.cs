/*
 * Builds delay options from a value, exposes the current PreventWhenNew value, and sets a new
 * delay.
 */
using Galrotro.Gui.Interfaces.Common;
using System.Collections.Generic;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IDelayOptionsModel
  {
    IEnumerable<IOption> CreateDelayOptionsList(int preventWhenNew);
  
    int PreventWhenNew { get; }
    
    void SetDelay(int number);
  }
}
