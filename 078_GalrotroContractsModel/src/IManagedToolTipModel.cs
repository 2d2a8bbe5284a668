/*
 * Options model holding the tooltip location and raising ToolTipLocationChanged.
 */
using Galrotro.Base.Contracts;
using Galrotro.Contracts.Common;

namespace Galrotro.Contracts.Model
{
  public interface IManagedToolTipModel : IOptionsModel
  {
    event MisaliaAction ToolTipLocationChanged;

    L0ToolTipLocation ToolTipLocation { get; set; }
  }
}
