/*
 * Contract for sending USSD strings. Replies arrive through the valid or invalid event, and
 * DeviceHasUssdCommands reports support.
 */
using System;
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Contracts
{
    public interface IL1UssdCommands
    {
        event Action<Boolean> DeviceHasUssdCommands;

        event Action<String, Byte[], String> ValidReceivedCommand;
        event Action<String> InvalidReceivedCommand;

        Boolean SendUssdCommand(String command);
    }

}
