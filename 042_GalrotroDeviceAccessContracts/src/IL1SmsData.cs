/*
 * SMS capability flags and free capacity, as ReadSmsData returns them.
 */
using System;

namespace Galrotro.DeviceAccess.Contracts
{
    public interface IL1SmsData
    {
        Boolean SendSmsSupportsUnicode { get; }
        Boolean SupportsSms { get; }
        Boolean SendSmsAllowed { get; }
        Int32 FreeSmsCapacity { get; }
        Boolean Status { get; }
    }
}
