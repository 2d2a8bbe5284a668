/*
 * SIM states as plain numbered values 0–8, unlike the bit-flag SimStatus enum.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum ESimStatus
    {
        Other = 6,
        NotEquip = 0,
        Puk2 = 8,
        Pin2 = 7,
        Puk = 5,
        Pin = 4,
        ReadyUnlock = 3,
        ReadyLock = 2,
        ReadyUnknown = 1,
    }
}
