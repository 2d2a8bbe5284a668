/*
 * Lists the operations the quickstart layer needs from the underlying API. Request methods return
 * a bool and also report operationSuccess through an out parameter. Update takes only
 * ussdResponseNeeded and fills the device, SIM, network, connection, SMS and USSD state in one
 * call.
 */
using System.Collections.Generic;
using System.Runtime;
using Galrotro.Jalnetia.Contracts;
using CommonObjects.Level0;

namespace Quickstartsdk.Level0
{
    internal interface IApiHandler
    {
        bool DeleteSms(JalnetiaSmsAttribute attribute, out bool operationSuccess);
        bool DeleteSms(int index, out bool operationSuccess);
        bool SendSms(FakePdu fakePdu, out bool operationSuccess);
        void Update(bool ussdResponseNeeded, out GsmDevice device, out Sim sim, out Network network, out Connection connection, out JalnetiaErrorDescription errorDescription, out SmsHandler smsHandler, out bool forceSmsHandlerStatusChanged, out bool ussdCommandsExist, out string ussdResponse);

        bool Connect(IJalnetiaProfile profile, out bool operationSuccess);
        bool Disconnect(out bool operationSuccess);
        bool UpdateIncomingShortMessages(IList<IncomingSmsWithFakePdu> messages);
        bool SendUssd(string command, out bool operationSuccess);
    }
}
