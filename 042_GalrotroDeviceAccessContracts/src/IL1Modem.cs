/*
 * A COM port device that also carries a permanent GUID.
 */
using System;

namespace Galrotro.DeviceAccess.Contracts
{
    public interface IL1Modem : IL1ComPort
    {
        Guid PermanentGuid { get; }
    }
}
