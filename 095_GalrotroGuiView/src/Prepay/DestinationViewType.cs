/*
 * Each value is a distinct bit, so RibbonTab | CustomView yields 3.
 */
using System;

namespace Galrotro.Gui.View.Prepay
{
  [Flags]
  internal enum DestinationViewType
  {
    RibbonTab = 1,
    CustomView = 2,
  }
}
