/*
 * Bit flags for progress-bar activities; each member is a distinct bit, so values combine with OR.
 */
using System;
namespace Galrotro.Contracts.Common
{
    #region Enums
    [Flags]
    public enum ProgressbarType
    {
        none = 0x00000,
        enabling = 0x00001,
        disabling = 0x00002,
        connecting = 0x00004,
        disconnecting = 0x00008,
        viewAvailableMobiles = 0x00010,
        selectWan = 0x00020
    }
    #endregion
}
