/*
 * Usage view that shows a sequence of IUsage items, updates one item, opens a URL string and
 * raises ShowOnlineBill for an IUsage.
 */
using System;
using System.Collections.Generic;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IUsageView : IView
  {
    event Action<IUsage> ShowOnlineBill;

    void ShowUsages(IEnumerable<IUsage> usages);

    void Update(IUsage usage);

    void ShowUrl(string url);
  }
}
