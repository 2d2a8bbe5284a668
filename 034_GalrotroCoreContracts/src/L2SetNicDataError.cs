/*
 * Lists the outcomes of setting NIC data; None is 4 and comes last instead of being zero.
 */
using Galrotro.Core.Contracts;
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    public enum L2SetNicDataError
    {
        CannotFindDeviceIP6Binding = 0,
        WindowsError = 1,
        NoCurrentDevice = 2,
        Unknown = 3,
        None = 4,
    }
} // Galrotro.Core.Contracts
