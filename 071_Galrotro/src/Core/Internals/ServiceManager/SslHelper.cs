/*
 * Retrieves a server's TLS certificate by opening a TCP connection and running a client handshake
 * whose validation callback copies the presented certificate. It then compares the certificate's
 * hash string and public key with expected values. GetServerCertificate runs the steps in a fixed
 * order: install the callback, perform the handshake, wait briefly for the callback flag, then
 * clear the callback and close the connection. The callback, the wait loop and the handshake
 * report back only through instance fields. The certificate, the arrival flag and lastErrorCode
 * therefore carry results between methods.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Text;
using System.Diagnostics;
using Galrotro.LogEngine;
using Galrotro.Core.Contracts;

namespace Galrotro.Core.Internals.ServiceManager
{
    internal class SslHelper
    {
        X509Certificate certX509 = null;
        X509Chain chainX509 = null;
        SslPolicyErrors sslPolicyErrors = SslPolicyErrors.None;
        TcpClient tcpClient = null;
        bool isCallBackArrived = false;
        /// <summary>
        /// Holds the code of the last failing step; IsServerSecure resets it first and returns it
        /// unchanged, so Success means every step passed.
        /// </summary>
        SslReturnCode lastErrorCode = SslReturnCode.Success;

        static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Windows, "*SSL*");

        internal SslHelper()
        {
            this.certX509 = null;
            this.chainX509 = null;
            this.sslPolicyErrors = SslPolicyErrors.None;
            this.tcpClient = null;
            this.isCallBackArrived = false;
            this.lastErrorCode = SslReturnCode.Success;
        }

        internal X509Certificate GetServerCertificate(Uri uri)
        {
            // Also assigns the process-wide ServicePointManager callback, which CleanUpAfterCall
            // sets to null again whatever it held before.
            SetCallbackMethod();

            if (SendAuthCall(uri) == false)
            {
                return null;
            }

            // The handshake runs the callback synchronously, so after a successful
            // AuthenticateAsClient the flag is already set; otherwise the loop waits at most 10 ×
            // 50 ms = 500 ms.
            WaitUntilCallbackOrTimeout();

            CleanUpAfterCall();

            return this.certX509;
        }
        internal SslReturnCode IsServerSecure(Uri uri, string fingerPrint, string publicKey)
        {
            logger.Log(TraceLevel.Info, "IsServerSecure(1): enter;");

            // Reset so the code reflects only this call's outcome.
            this.lastErrorCode = SslReturnCode.Success;

            if (GetServerCertificate(uri) == null)
            {
                logger.Log(TraceLevel.Warning, "IsServerSecure(2): no; ServerCertificate not recaived; exit => error;");
                return this.lastErrorCode;
            }

            if (IsServerGenuine(fingerPrint, publicKey) == false)
            {
                logger.Log(TraceLevel.Warning, "IsServerSecure(3): no; ServerCertificate corrupt; exit => error;");
                return this.lastErrorCode;
            }

            logger.Log(TraceLevel.Info, "IsServerSecure(4): yes; exit => success;");
            return this.lastErrorCode;
        }

        bool IsServerGenuine(string fingerPrint, string publicKey)
        {
            logger.Log(TraceLevel.Info, "IsServerGenuine(1): enter;");
            // Concatenating this calls ToString, which dumps the certificate's fields into the
            // verbose log.
            logger.Log(TraceLevel.Verbose, "IsServerGenuine(1): =>" + this);

            // Relies on certX509 being set; IsServerSecure calls this only after
            // GetServerCertificate returned a certificate.
            string fingerprintTmp = this.certX509.GetCertHashString();
            string publickeyTmp = this.certX509.GetPublicKeyString();

            // An empty or null expected value skips that check: with fingerPrint "" only the
            // public key is compared. The comparison is ordinal and case-sensitive, and
            // GetCertHashString yields uppercase hex, so the expected value must match exactly.
            if ((fingerprintTmp != fingerPrint) && (string.IsNullOrEmpty(fingerPrint) == false))
            {
                logger.Log(TraceLevel.Info, "IsServerGenuine(2): exit => no: Fingerprint differ; " + fingerPrint);
                this.lastErrorCode = SslReturnCode.FingerprintNotEqual;
                return false;
            }

            if ((publickeyTmp != publicKey) && (string.IsNullOrEmpty(publicKey) == false))
            {
                logger.Log(TraceLevel.Info, "IsServerGenuine(2): exit => no: PublicKey differ; " + publicKey);
                this.lastErrorCode = SslReturnCode.PublicKeyNotEqual;
                return false;
            }

            logger.Log(TraceLevel.Info, "IsServerGenuine(3): exit => yes; " + publicKey);
            return true;
        }

        void SetCallbackMethod()
        {
            //set callback method
            ServicePointManager.ServerCertificateValidationCallback = LoadServerCertificate;

            logger.Log(TraceLevel.Info, "SetCallbackMethod(1): exit;");
        }

        void CleanUpAfterCall()
        {
            //clear callback method
            ServicePointManager.ServerCertificateValidationCallback = null;

            //end connection;
            CloseTcpClient();

            logger.Log(TraceLevel.Info, "CleanUpAfterCall(1): exit;");

        }

        void WaitUntilCallbackOrTimeout()
        {
            logger.Log(TraceLevel.Info, "WaitUntilCallbackOrTimeout(1): enter;");

            int loopCount = 0;

            //wait until for des callback handshake 
            while ((this.isCallBackArrived == false) && (loopCount < 10))
            {
                System.Threading.Thread.Sleep(50);
                loopCount += 1;

                logger.Log(TraceLevel.Info, "WaitUntilCallbackOrTimeout(2): Loop = {0};", loopCount.ToString());
            }

            if (this.isCallBackArrived == false)
            {
                logger.Log(TraceLevel.Warning, "WaitUntilCallbackOrTimeout(3): TimeOut; exit = error;");
                this.lastErrorCode = SslReturnCode.CallBackTimeOut;
            }
            else
                logger.Log(TraceLevel.Info, "WaitUntilCallbackOrTimeout(4): exit = success;");
        }

        bool LoadServerCertificate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            logger.Log(TraceLevel.Info, "LoadServerCertificate(1): enter;");

            this.sslPolicyErrors = sslPolicyErrors;

            //https://stackoverflow.com/questions/7851997/ssl-policyerrors-enum-values

            if (this.sslPolicyErrors != System.Net.Security.SslPolicyErrors.None)
            {
                logger.Log(TraceLevel.Warning, "LoadServerCertificate(2): PolicyError = {0}; exit => error;", sslPolicyErrors);
                // The flag is set on both paths so the wait loop ends without a timeout.
                this.isCallBackArrived = true;
                this.lastErrorCode = SslReturnCode.SslPolicyErrors;
                return false;
            }

            // A separate certificate object built from the handshake's one, kept after the stream
            // and connection are closed.
            this.certX509 = new X509Certificate(cert);
            this.chainX509 = new X509Chain(chain.ChainContext);

            logger.Log(TraceLevel.Info, "LoadServerCertificate(3): exit => success;");
            this.isCallBackArrived = true;
            return true;
        }

        bool SendAuthCall(Uri uri)
        {
            logger.Log(TraceLevel.Info, "SendAuthCall(1): enter;");

            try
            {
                // Cleared before the handshake so a flag left from an earlier call cannot end the
                // wait early.
                this.isCallBackArrived = false;

                this.tcpClient = new TcpClient(uri.Host, uri.Port);
                // For this handshake the SslStream calls its own validation callback, which is the
                // same LoadServerCertificate method.
                SslStream sslStream = new SslStream(tcpClient.GetStream(), false, LoadServerCertificate, null);

                //make ssl call
                sslStream.AuthenticateAsClient(uri.Host);

                logger.Log(TraceLevel.Info, "SendAuthCall(2): exit => success;");
                return true;
            }
            catch (Exception exc)
            {
                logger.Log(TraceLevel.Error, exc, "SendAuthCall(3): exit");
                // Closed here because GetServerCertificate returns on this path without reaching
                // CleanUpAfterCall.
                CloseTcpClient();
                this.lastErrorCode = SslReturnCode.ExceptionBySendAuthCall;
                return false;
            }

        }

        void CloseTcpClient()
        {
            if (this.tcpClient == null)
            {
                return;
            }
            this.tcpClient.Close();
        }

        public override string ToString()
        {
            StringBuilder Str = new StringBuilder(800);

            // Checked before building anything, so the verbose log line works even when no
            // certificate was received.
            if (this.certX509 == null)
                return "no certificate available!";

            Str.AppendLine("Server X509Certificate =>");
            Str.Append("Issuer                 :").AppendLine(this.certX509.Issuer);
            Str.Append("Subject                :").AppendLine(this.certX509.Subject);
            Str.Append("Fingerprint            :").AppendLine(this.certX509.GetCertHashString());
            Str.Append("EffectiveDate          :").AppendLine(this.certX509.GetEffectiveDateString());
            Str.Append("ExpirationDate         :").AppendLine(this.certX509.GetExpirationDateString());

            Str.Append("Format                 :").AppendLine(this.certX509.GetFormat());
            Str.Append("KeyAlgorithm           :").AppendLine(this.certX509.GetKeyAlgorithm());
            Str.Append("KeyAlgorithmParameters :").AppendLine(this.certX509.GetKeyAlgorithmParametersString());
            Str.Append("PublicKey              :").AppendLine(this.certX509.GetPublicKeyString());
            Str.Append("RawCertData            :").AppendLine(this.certX509.GetRawCertDataString());
            Str.Append("SerialNumber           :").AppendLine(this.certX509.GetSerialNumberString());

            return Str.ToString();
        }

    }

}
