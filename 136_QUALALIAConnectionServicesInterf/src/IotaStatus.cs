/*
 * IOTA progress states; NotAvailable is zero and Completed is the highest value.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum IotaStatus
    {
        NotAvailable = 0,
        Completed = 4,
        Failed = 3,
        Active = 2,
        Inactive = 1,
    }
}
