/*
 * Turns four remoting server operations into fire-and-forget asynchronous calls: a signal, a WAN
 * selection, a USSD command and a PIN set. Each public method wraps the shared server connection
 * and its arguments in a call object, then starts it with the object's Begin method, passing the
 * object itself as the async state. The matching static callback casts that state back and calls
 * the End method. Any exception raised there is written to a Tracer and swallowed, so callers get
 * neither a result nor an error.
 */
using System;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;

namespace Galrotro.Core.Remoting
{
    /// <summary>
    /// class to handle the CallBacks async calls
    /// </summary>
    
    public class AsyncModule3Calls
    {
        /// <summary>
        /// Server connection handed to every call object this instance creates; it is set once in
        /// the constructor.
        /// </summary>
        private readonly IConnectionServices remotingServer;
        
        public AsyncModule3Calls(IConnectionServices remotingServer)
        {
            // Null is rejected here, so every call object built later receives a non-null server.
            if (remotingServer == null)
            {
                throw new ArgumentNullException("remotingServer");
            }

            this.remotingServer = remotingServer;
        }

        public void AsyncSignal(OpCode operation)
        {
            Signal signal = new Signal(remotingServer, operation);

            // The returned IAsyncResult is discarded, so the caller cannot wait on this call or
            // see its outcome.
            IAsyncResult ar = signal.BeginCall(CallCompleted, signal);
        }

        /// <summary>
        /// Completion callback for AsyncSignal, which must pass the Signal itself as state, or this
        /// cast throws.
        /// </summary>
        private static void CallCompleted(IAsyncResult ar)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    Signal ss = (Signal)ar.AsyncState;

                    // An exception from EndCall is caught and logged below rather than rethrown,
                    // because nothing would be on the stack to handle it.
                    ss.EndCall(ar);                    
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        public void AsyncSelectWan(int operatorId, ConnectionType connectionType)
        {
            SelectWan selectWan = new SelectWan(remotingServer, operatorId, connectionType);

            // Same pattern as AsyncSignal, with SelectCompleted ending the selection.
            IAsyncResult ar = selectWan.BeginSelect(SelectCompleted, selectWan);
        }

        private static void SelectCompleted(IAsyncResult ar)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    SelectWan ss = (SelectWan)ar.AsyncState;

                    ss.EndSelect(ar);
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Send Ussd Command Async ...
        /// </summary>

        public void AsyncSendUssdCommand(USSD command, string param)
        {
            SendUssdCommand sendUssdCommand = new SendUssdCommand(remotingServer, command, param);

            // Same pattern as AsyncSignal; the USSD command and param go into the call object
            // unchanged.
            IAsyncResult ar = sendUssdCommand.BeginSendUssd(SendUssdCommandCompleted, sendUssdCommand);
        }

        private static void SendUssdCommandCompleted(IAsyncResult ar)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    SendUssdCommand ss = (SendUssdCommand)ar.AsyncState;

                    ss.EndSendUssd(ar);
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        public void AsyncSetPIN(string value, PinPuk option, string newPin)
        {
            SetPIN setPIN = new SetPIN(remotingServer, value, option, newPin);

            // Whatever EndSet returns is ignored in SetPINCompleted, so success and failure look
            // the same to the caller.
            IAsyncResult ar = setPIN.BeginSet(SetPINCompleted, setPIN);
        }

        private static void SetPINCompleted(IAsyncResult ar)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    SetPIN ss = (SetPIN)ar.AsyncState;

                    ss.EndSet(ar);
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }
    }
}
