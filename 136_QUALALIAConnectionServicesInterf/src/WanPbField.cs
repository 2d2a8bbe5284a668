/*
 * Phonebook field kinds 0–10; NumTypes is 11, the count of those kinds, not a field itself.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum WanPbField
    {
        Text = 5,
        Email = 3,
        Number = 2,
        Unknown = 0,
        NumTypes = 11,
        OtherNum = 10,
        FaxNum = 9,
        WorkNum = 8,
        MobileNum = 7,
        HomeNum = 6,
        Group = 4,
        Name = 1,
    }
}
