/*
 * Base contract that COM ports, modems, composite devices and network adapters share: identity and
 * driver details, all held as strings.
 */
using System;

namespace Galrotro.DeviceAccess.Contracts
{
    public interface IL1DeviceInterface
    {
        String InstanceId { get; }
        String Description { get; }
        String Service { get; }
        String DriverDate { get; }
        String DriverVersion { get; }
        String InfPath { get; }
    }
}
