/*
 * Pairs a service name string with a network adapter type.
 */
using System;

namespace Galrotro.Base.Contracts
{
    public interface IL0NetworkAdapterSetting
    {
        string Service { get; }
        L0NetworkAdapterType Type { get; }
    }
}
