/*
 * View that displays HTML from a Uri and lays out a list of ICustomViewGroup button groups.
 */
using System;
using System.Collections.Generic;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IPrepayPageView : IView
  {
    void DisplayHtml(Uri uri);

    void DisplayButtonGroups(IList<ICustomViewGroup> groups);
  }
}
