/*
 * Identifies the four controls shown on the main screen.
 */
namespace QUALALIA.ApplicationHost.Impl
{
    internal enum MainScreenControls
    {
        MainScreenView,
        ManageConnections,
        ViewUsage,
         ManageDevices
    }
}
