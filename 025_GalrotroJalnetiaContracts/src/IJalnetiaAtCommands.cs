/*
 * Defines AT command pass-through: start and stop monitoring, send raw command strings, and
 * receive monitored text stamped with tick counts.
 */
namespace Galrotro.Jalnetia.Contracts
{
    public interface IJalnetiaAtCommands
    {
        //Methods

        void StartAtMonitoring(object state);

        void StopAtMonitoring(object state);

        void SendAtCommand(string atCommand, object state);


        //Events

        event JalnetiaActionWithResult OnStartAtMonitoring;

        event JalnetiaActionWithResult OnStopAtMonitoring;

        event JalnetiaActionWithTicks<string> OnAtMonitor;
    }
}
