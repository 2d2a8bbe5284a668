/*
 * Sends USSD commands for one device by passing them to a DevServWrapper, along with the device id
 * fixed at construction, after checking the arguments and logging the call state. Subscriptions to
 * OnSendUssdCommand are forwarded to a static event of DevServWrapper and are not stored here.
 */
using System;
using Galrotro.Jalnetia.Contracts;

namespace Galrotro.Jalnetia.Mbnsdk
{
    /// <summary>
    /// Executes the ussd commands on Win7
    /// </summary>
    internal class JalnetiaUssdWin7Mcci : IJalnetiaUssdCommands
    {
        /// <summary>
        /// Ussd command completion event handler
        /// </summary>
        public event JalnetiaActionWithResult<string> OnSendUssdCommand
        {
            // The handler is added to a static event of the DevServWrapper type, so every instance
            // of this class shares one handler list.
            add
            {
                DevServWrapper.OnSendUssdCommand += value;
            }

            remove
            {
                DevServWrapper.OnSendUssdCommand -= value;
            }
        }


        private DevServWrapper devServWrapper;
        private string deviceId;

        internal JalnetiaUssdWin7Mcci(DevServWrapper wrapper, string devId)
        {
            devServWrapper = wrapper;
            deviceId = devId;
        }

        public void SendUssdCommand(string ussdCommand, object state)
        {
            if (ussdCommand == null)
            {
                throw new ArgumentNullException("ussdCommand");
            }
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            // Both arguments are required; state is logged through ToString and then handed on
            // with the command, and this method itself returns nothing.
            JalnetiaLogger.Log(System.Diagnostics.TraceLevel.Info, "SendUssdCommand(Mcci) " + state.ToString());

            devServWrapper.SendUssdCommand(deviceId, ussdCommand, state);
        }
    }
}
