/*
 * A captioned group of IToolBase items, exposed as a mutable IList.
 */
using System.Collections.Generic;

namespace Galrotro.Contracts.Common
{
    public interface ICustomViewGroup
    {
        IList<IToolBase> Tools { get; }
        string Caption { get; }
    }
}
