/*
 * Raises an event for each device change notification.
 */
using System;

namespace Galrotro.Base.Contracts
{
    public interface IWin32OperatingSystemMessagePump
    {
        event Action<IWin32DeviceChangeEvent> DeviceChangeEvent;
    }
}
