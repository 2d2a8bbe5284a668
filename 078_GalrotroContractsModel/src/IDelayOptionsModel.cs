/*
 * Supplies delay choices as IOption items, builds such a list from a preventWhenNew value, and
 * applies a chosen delay.
 */
using System.Collections.Generic;

namespace Galrotro.Contracts.Model
{
  public interface IDelayOptionsModel
  {
    IEnumerable<IOption> DelayOptions
    {
      get;
    }
    IEnumerable<IOption> CreateDelayOptionsList(int preventWhenNew);
    int PreventWhenNew
    {
      get;
    }
    void SetDelay(int number);
  }
}
