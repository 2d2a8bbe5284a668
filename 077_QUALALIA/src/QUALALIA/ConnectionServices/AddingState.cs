/*
 * Names five states for adding a device, from not adding through a new device confirmed.
 */
namespace QUALALIA.ConnectionServices
{
    #region AddingState

    public enum AddingState
    {
        NotAdding,
        Adding,
        KnownDeviceInserted,
        NewDeviceNotConfirmed,
        NewDeviceConfirmed,
    }

    #endregion AddingState
}
