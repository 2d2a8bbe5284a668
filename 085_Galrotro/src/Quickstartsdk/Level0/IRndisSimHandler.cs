using Quickstartsdk.Level1.Galrotro;
using CommonObjects.Level0;

namespace Quickstartsdk.Level0
{
    internal enum PinOperationType
    {
        PinValidation, PinEnable, PinDisable, PinModification, PukUnlock
    }

    /// <summary>
    /// PIN and PUK operations on the SIM. Set the token before calling them.
    /// </summary>
    internal interface IRndisSimHandler
    {
        /// <summary>
        /// Do the Pin/Puk Operation is the "silent mode" only if the Database will be stored otherwise it does nothing
        /// the result is sintetised and ready for use so you dont need a HAS tha Pin request last 3 params can be null
        /// according to type result:
        /// Valid input-Valid pin happened old request are deleted and result is success -1 operations left
        /// Invalid input - Error result : number of op left overthrowed stuff if right and we do not know what second
        /// is right error is manged by this function.
        /// invalid Input -valid pin  good response but if there is an old request in is feedback is successful
        /// otherwise  is successful on first request and eventual overtrowing request are deleted silently
        /// </summary>
        bool ExecutePinOperation(PinOperationType op, string currentPin, string newPin, string puk);

        /// <summary>
        /// return information on the pin Lock
        /// </summary>
        Sim GetSimData();

        /// <summary>
        /// Blocks until the given PIN operation has finished.
        /// </summary>
        void WaitingForResultExecutingOperation(PinOperationType op);

        string Token { set; }
    }
}
