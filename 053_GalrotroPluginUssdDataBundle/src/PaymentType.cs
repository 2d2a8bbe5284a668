/*
 * Lists payment kinds, with zero as the unknown default value.
 */
namespace Galrotro.Plugin.UssdDataBundle
{
    public enum PaymentType
    {
        Unknown = 0,
        Waiting = 1,
        Prepaid = 2,
        Postpaid = 3,
        Hybrid = 4
    }
}
