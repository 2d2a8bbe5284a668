/*
 * Request objects that capture their arguments when created and perform one call on the legacy SDK
 * when Execute runs, handing the outcome back to the client through the base Request. Execute
 * ignores its state parameter and uses only the captured fields.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Galrotro.DeviceAccess.LegacyWrapper;

namespace Galrotro.DeviceAccess.Legacy
{
    [global::System.Serializable]
    sealed class StartOrStopSdkRequest: Request
    {
        /// <summary>
        /// Set only by the internal constructor. An instance made with the public parameterless
        /// constructor keeps false.
        /// </summary>
        private readonly bool startIt;
        public bool Success { get; private set; }
        public StartOrStopSdkRequest() { }
        internal StartOrStopSdkRequest(bool startIt, AsyncCallbackEx client, object state) 
            : base(state, client) 
        {
            this.startIt = startIt;
        }
        internal override void Execute(object state)
        {
            // Success holds whatever StartOrStopSdk returned and is valid only after Execute has
            // run.
            Success = SingleThreadActor.MIII.StartOrStopSdk(startIt);
        }
    }
    
    [global::System.Serializable]
    sealed class SendUssdCommandRequest : Request
    {
        private readonly UssdCommandsOnLegacy ussdCommands;
        private readonly string command;

        public SendUssdCommandRequest() {}
        internal SendUssdCommandRequest(UssdCommandsOnLegacy ussdCommands, string command, AsyncCallbackEx client, object state)
            : base(state, client)
        {
            this.ussdCommands = ussdCommands;
            this.command = command;
        }
        internal override void Execute(object state)
        {
            // The command is sent through the UssdCommandsOnLegacy instance given to the
            // constructor, and no result is stored on the request.
            this.ussdCommands.SendUssdCommand(this.command);
        }
    }
    
    [global::System.Serializable]
    sealed class EnterPukRequest : Request
    {
        private readonly string puk;
        private readonly string pin;
        private readonly bool isPuk2;

        public EnterPukRequest() { }
        internal EnterPukRequest(string puk, string pin, bool isPuk2, AsyncCallbackEx client, object state)
            : base(state, client)
        {
            this.puk = puk;
            this.pin = pin;
            this.isPuk2 = isPuk2;
        }
        internal override void Execute(object state)
        {
            // isPuk2 is passed on to EnterPuk together with the PUK and the new PIN. No result is
            // kept on the request.
            SingleThreadActor.MIII.EnterPuk(this.puk, this.pin, this.isPuk2);
        }
    }
}
