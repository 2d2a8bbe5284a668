using System;
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
    /// <summary>
    /// Unstructured supplementary Service Data (USSD) commands
    /// </summary>
    [ComVisible(false)]
    public interface IUssdCommands
    {
        /// <summary>
        /// Send USSD Command and Wait for Response and ResultCode
        /// </summary>
        /// <param name="ussdType"></param>
        /// <param name="param"></param>
        /// <param name="timeout"></param>
        /// <param name="ussdResultCode"></param>
        /// <returns>USSD response.</returns>
        string SendReceiveUssd( USSD ussdType, string param, int timeout, out UssdResultCode ussdResultCode );

        /// <summary>
        /// Send USSD Command and Return
        /// </summary>
        /// <param name="ussdType"></param>
        /// <param name="param"></param>
        /// <param name="timeout"></param>
        /// <returns>true all ok</returns>
        bool SendUssdCommand( USSD ussdType, string param, int timeout);

        /// <summary>
        /// Ends an open USSD session.
        /// </summary>
        void CancelUssdSession();

        /// <summary>
        /// Feeds a result through USSD handling without sending to the network.
        /// </summary>
        void TestUssdCommand(USSD ussdType, UssdResultCode ussdResultCode, string message, string dataCodingSchema);

        /// <summary>
        /// Event raised when USSD session is canceled by modem.
        /// </summary>
        event EventHandler<UssdCanceledEventArgs> OnUssdCanceled;
    }
}
