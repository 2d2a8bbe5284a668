/*
 * An options model that adds one read-write setting, the tooltip location.
 */
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
    public interface IToolTipOptionsModel : IOptionsModel
    {

        L0ToolTipLocation ToolTipLocation { get; set; }
    }
}
