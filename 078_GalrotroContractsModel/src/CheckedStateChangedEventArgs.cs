/*
 * Generic event argument that pairs an item of any type with its new checked state, both fixed at
 * construction.
 */
using System;

namespace Galrotro.Contracts.Model
{
  public class CheckedStateChangedEventArgs<TItem> : EventArgs
  {
    public bool Checked { get; private set; }

    public TItem Item { get; private set; }

    public CheckedStateChangedEventArgs(TItem item, bool check)
    {
      Item = item;
      Checked = check;
    }
  }
}
