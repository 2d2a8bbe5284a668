/*
 * Sends USSD commands, and the reply text and request result arrive through OnSendUssdCommand.
 */
namespace Galrotro.Jalnetia.Contracts
{
    public interface IJalnetiaUssdCommands
    {
        //Methods


        void SendUssdCommand(string ussdCommand, object state);


        //Events

        event JalnetiaActionWithResult<string> OnSendUssdCommand;
    }
}
