/*
 * Sets or removes control tooltips and exposes where tooltips appear, with an event when that
 * location changes.
 */
using System;
using System.Windows.Forms;
using Galrotro.Base.Contracts;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IManagedToolTipLogicModel
  {
    event Action ToolTipLocationChanged;
    L0ToolTipLocation ToolTipLocation { get; }
    bool ToolTipShouldBeDisplayedOnViews { get; }

    void SetToolTip(Control control, string caption);
    void RemoveToolTip(Control control);
  }
}
