/*
 * A mutable entry for a ranked module: its module type, enabled flag, index position and
 * visibility.
 */
using System;
using Galrotro.Data;

namespace Galrotro.Base.Contracts
{
    public interface IL0RankModule
    {
        RankModuleType ModuleType { get; set; }
        bool Enabled { get; set; }
        int Index { get; set; }
        L0ModuleVisibility Visible { get; set; }
    }
}
