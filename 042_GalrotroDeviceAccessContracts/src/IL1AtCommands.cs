/*
 * Contract for sending AT command strings and monitoring them: start and stop have matching
 * events, and ReceivedOrSentCommand carries command text.
 */
using System;
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Contracts
{  
    public interface IL1AtCommands
    {
        //Monitoring

        event Action MonitoringStarted;
        event Action MonitoringStopped;

        event Action<String> ReceivedOrSentCommand;

        Boolean StartMonitoring();
        Boolean StopMonitoring();

        Boolean SendAtCommand(String command);
    }
}
