/*
 * Runs PIN and PUK operations against the server connection, fetched from QualaliaRemoting on
 * every call. Both SetPin variants log the option with the PIN masked as xxxx, and they log
 * exceptions instead of throwing them. SetPuk, ChangePin and RequestPin have no catch, so server
 * errors reach the caller.
 */
using System;
using System.Windows.Forms;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;

namespace Galrotro.Core.Remoting
{    
    public class UnlockDeviceCalls : IUnlockDeviceCalls
    {
        private readonly Logger logger;
        
        public UnlockDeviceCalls()
        {
            logger = Logger.GetLogger(CommonStrings.GuiLoggerName, CommonStrings.GuiLoggerId);
        }

        #region IUnlockDeviceCalls Members
        public void AsyncSetPin(string pin, PinPuk option)
        {
            try
            {
                logger.Log(System.Diagnostics.TraceLevel.Info, "SetPin xxxx, {0}", option);

                AsyncModule3Calls asyncModule3Calls = new AsyncModule3Calls(QualaliaRemoting.GetQualaliaRemoting().Server);
                // An empty newPin is passed here. Only errors raised while starting the call are
                // caught here; completion errors are logged by AsyncModule3Calls.
                asyncModule3Calls.AsyncSetPIN(pin, option, string.Empty);
            }
            catch (Exception ex)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, ex);
            }
        }

        public void SetPin(string pin, PinPuk option)
        {           
            try
            {
                logger.Log(System.Diagnostics.TraceLevel.Info, "SetPin xxxx, {0}", option);

                QualaliaRemoting.GetQualaliaRemoting().Server.SetPIN(pin, option, string.Empty);
            }
            catch (Exception ex)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, ex);
            }
        }

        public void SetPuk(string puk, PinPuk pinPuk, string newPin)
        {
            // This is the synchronous counterpart of AsyncSetPin's path, and it forwards newPin
            // instead of an empty string.
            SetPIN set = new SetPIN(QualaliaRemoting.GetQualaliaRemoting().Server, puk, pinPuk, newPin);
            set.Set();
        }  
      
        public bool ChangePin(string oldPIN, string newPIN, PinPuk pinPuk)
        {    
            // The server's result is returned unchanged, with no logging.
            bool ret = QualaliaRemoting.GetQualaliaRemoting().Server.ChangePIN(oldPIN, newPIN, pinPuk);

            return ret;
        }

        public bool RequestPin(string pin, bool require)
        {
            bool ret = QualaliaRemoting.GetQualaliaRemoting().Server.RequestPIN(pin, require);

            return ret;
        }
        #endregion        
    }
}
