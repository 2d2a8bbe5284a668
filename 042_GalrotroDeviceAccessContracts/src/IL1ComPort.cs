/*
 * A device interface that also exposes the name of its serial port.
 */
using System;

namespace Galrotro.DeviceAccess.Contracts
{
    public interface IL1ComPort : IL1DeviceInterface
    {
        String PortName { get; }
    }
}
