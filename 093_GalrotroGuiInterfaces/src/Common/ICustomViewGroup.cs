/*
 * A captioned group that holds a mutable list of tools.
 */
using System.Collections.Generic;

namespace Galrotro.Gui.Interfaces.Common
{
    public interface ICustomViewGroup
    {
        IList<IToolBase> Tools { get; }
        string Caption { get; }
    }
}
