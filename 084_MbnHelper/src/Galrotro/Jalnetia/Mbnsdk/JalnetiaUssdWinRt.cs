/*
 * Sends USSD commands through the WinRtApisWrapper instance given at construction, after rejecting
 * a null command or state.
 */
using System;
using Galrotro.Jalnetia.Contracts;
namespace Galrotro.Jalnetia.Mbnsdk
{
    class JalnetiaUssdWinRt : IJalnetiaUssdCommands
    {
        private WinRtApisWrapper winRtApisWrapper;

        internal JalnetiaUssdWinRt(WinRtApisWrapper winRtApisWrapper)
        {
            this.winRtApisWrapper = winRtApisWrapper;
        }

        public event Galrotro.Jalnetia.Contracts.JalnetiaActionWithResult<string> OnSendUssdCommand
        {
            // Subscriptions go to the static WinRtApisWrapper event, so they are shared by all
            // wrapper instances and are not tied to the one this object sends through.
            add { WinRtApisWrapper.OnSendUssdCommand += value; }
            remove { WinRtApisWrapper.OnSendUssdCommand -= value; }
        }

        public void SendUssdCommand(string ussdCommand, object state)
        {
            if (ussdCommand == null) { throw new ArgumentNullException("ussdCommand"); }
            if (state == null) { throw new ArgumentNullException("state"); }

            winRtApisWrapper.SendUssd(ussdCommand, state);
        }
    }
}
