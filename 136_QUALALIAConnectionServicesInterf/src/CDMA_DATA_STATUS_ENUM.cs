/*
 * Three-way CDMA data status setting; Unknown is int.MinValue (-2147483648), below Ignore, Set and
 * Store.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;
using System.Security.Permissions;
using System.Runtime.Versioning;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum CDMA_DATA_STATUS_ENUM
    {
        Store = 2,
        Unknown = -2147483648,
        Set = 1,
        Ignore = 0,
    }
}
