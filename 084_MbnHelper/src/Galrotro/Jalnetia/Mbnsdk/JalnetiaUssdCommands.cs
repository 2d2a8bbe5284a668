/*
 * Sends USSD commands through static members. Subscriptions go to AtCmdThread's OnSendUssdCommand
 * event, which every instance shares, and SendUssdCommand passes the checked command and state to
 * AtCmdWrapper.SendUssd.
 */
using System;
using Galrotro.Jalnetia.Contracts;

namespace Galrotro.Jalnetia.Mbnsdk
{
    class JalnetiaUssdCommands : IJalnetiaUssdCommands
    {
        #region IJalnetiaUssdCommands Members

        public event Galrotro.Jalnetia.Contracts.JalnetiaActionWithResult<string> OnSendUssdCommand
        {
            add { AtCmdThread.OnSendUssdCommand += value; }
            remove { AtCmdThread.OnSendUssdCommand -= value; }
        }

        public void SendUssdCommand(string ussdCommand, object state)
        {
            if (ussdCommand == null) { throw new ArgumentNullException("ussdCommand"); }
            if (state == null) { throw new ArgumentNullException("state"); }

            AtCmdWrapper.SendUssd(ussdCommand, state);
        }

        #endregion IJalnetiaUssdCommands Members
    }
}
