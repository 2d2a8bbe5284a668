/*
 * Device kinds a user can select, with zero meaning none selected.
 */
namespace QUALALIA.ApplicationHost.Impl.SecondaryWindows
{
    public enum SelectedDevice
    {
        NoDeviceSelected = 0,
        DataCard = 1,
        MobilePhone = 2,
        Embedded = 3,
        DialUp = 4
    }
}
