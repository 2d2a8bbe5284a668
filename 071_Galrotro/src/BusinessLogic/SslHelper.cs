/*
 * Connects to a URI's host and port, runs a TLS client handshake and captures the server
 * certificate in a validation callback. It then optionally compares the certificate's hash and
 * public-key strings with expected values. GetServerCertificate runs the sequence: it registers
 * the callback on ServicePointManager, opens a TcpClient and SslStream using the same callback,
 * and waits up to about 500 ms for the callback flag. It then clears the global callback and
 * closes the connection. The result of each failing step is recorded in lastErrorCode, which
 * IsServerSecure returns on every path.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using Galrotro.LogEngine;
using System.Diagnostics;

namespace Galrotro.BusinessLogic
{
    internal class SslHelper
    {
        #region variables

        private X509Certificate certX509;
        private X509Chain chainX509;
        private SslPolicyErrors sslPolicyErrors;
        private TcpClient tcpClient;
        /// <summary>
        /// Cleared before each connection attempt and set by the validation callback on both accept
        /// and reject; the wait loop polls it.
        /// </summary>
        private bool isCallBackArrived;
        /// <summary>
        /// Only the constructor sets Success. Each failing step overwrites the value with its own
        /// code.
        /// </summary>
        private SslReturnCode lastErrorCode;

	    private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.SslServerCheck, "*SSL*");
        #endregion

        #region constructor
        public SslHelper()
        {
            certX509 = null;
            chainX509 = null;
            sslPolicyErrors = SslPolicyErrors.None;
            tcpClient = null;
            lastErrorCode = SslReturnCode.Success;
        }
        #endregion

        #region internals

        /// <summary>
        /// Returns null only when SendAuthCall fails. Otherwise the wait and cleanup run, and
        /// certX509 is returned as the fields hold it at that point.
        /// </summary>
        internal X509Certificate GetServerCertificate(Uri uri)
        {
            SetCallBackMethod();

            if(!SendAuthCall(uri))
            {
                return null;
            }

            WaitUnlilCallBackOrTimeOut();
            CleanUpAfterCall();

            return certX509;
        }

        /// <summary>
        /// If LoadServerCertficate rejects the certificate, AuthenticateAsClient throws. The
        /// SslPolicyErrors code is then replaced by ExceptionBySendAuthCall, and this method
        /// returns at the first check.
        /// </summary>
        internal SslReturnCode IsServerSecure(Uri uri, string fingerPrint, string publicKey)
        {
            logger.Log(TraceLevel.Info, "IsServerSecure(1): enter;");

            if (GetServerCertificate(uri) == null)
            {
                logger.Log(TraceLevel.Warning, "IsServerSecure(2): no; ServerCertificate not recaived; exit => error;");
                return lastErrorCode;
            }

            if (!IsServerGenuine(fingerPrint, publicKey))
            {
                logger.Log(TraceLevel.Warning, "IsServerSecure(3): no; ServerCertificate corrupt; exit => error;");
                return lastErrorCode;
            }

            logger.Log(TraceLevel.Info, "IsServerSecure(4): yes; exit => success;");
            return lastErrorCode;
        }
        #endregion

        #region privates

        private bool IsServerGenuine(string fingerPrint, string publicKey)
        {
            logger.Log(TraceLevel.Info, "IsServerGenuine(1): enter;");
            logger.Log(TraceLevel.Verbose, "IsServerGenuine(1): =>" + this.ToString());
            

            string certFingerPrint = certX509.GetCertHashString();
            string certPublicKey = certX509.GetPublicKeyString();

            // Comparisons use case-sensitive string Equals, so an expected value in other letter
            // case or with separators does not match. A null or empty expected value skips that
            // check.
            if (!certFingerPrint.Equals(fingerPrint) && !String.IsNullOrEmpty(fingerPrint))
            {
                logger.Log(TraceLevel.Info, "IsServerGenuine(2): exit => no: Fingerprint differ; " + fingerPrint);
                lastErrorCode = SslReturnCode.FingerprintNotEqual;
                return false;
            }
          
            if (!certPublicKey.Equals(publicKey) && !String.IsNullOrEmpty(publicKey))
            {
                logger.Log(TraceLevel.Info, "IsServerGenuine(2): exit => no: PublicKey differ; " + publicKey);
                lastErrorCode = SslReturnCode.PublicKeyNotEqual;
                return false;
            }

            logger.Log(TraceLevel.Info, "IsServerGenuine(3): exit => yes; " + publicKey);
            return true;
        }

        private void SetCallBackMethod()
        {
            // ServicePointManager's callback is a process-wide static setting, so it applies to
            // other ServicePointManager-based connections until CleanUpAfterCall clears it.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(LoadServerCertficate);
            logger.Log(TraceLevel.Info, "SetCallBackMethod(1): exit;");
        }

        private void CleanUpAfterCall()
        {
            ServicePointManager.ServerCertificateValidationCallback = null;
            CloseTcpClient();
            logger.Log(TraceLevel.Info, "CleanUpAfterCall(1): exit;");
        }

        private void WaitUnlilCallBackOrTimeOut()
        {
            logger.Log(TraceLevel.Info, "WaitUnlilCallBackOrTimeOut(1): enter;");
            int loopCount = 0;
            // 10 rounds of 50 ms, so the wait lasts at most about 500 ms.
            while (!isCallBackArrived && loopCount < 10)
            {
                Thread.Sleep(50);
                loopCount++;
                logger.Log(TraceLevel.Info, "WaitUnlilCallBackOrTimeOut(2): Loop = {0};", new object[] { loopCount });
            }

            if (!isCallBackArrived)
            {
                logger.Log(TraceLevel.Warning, "WaitUnlilCallBackOrTimeOut(3): TimeOut; exit = error;");
                lastErrorCode = SslReturnCode.CallBackTimeOut;
                return;
            }

            logger.Log(TraceLevel.Info, "WaitUnlilCallBackOrTimeOut(4): exit = success;");
        }

        /// <summary>
        /// Load the Server Certificate
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="cert"></param>
        /// <param name="chain"></param>
        /// <param name="sslPolicyErrors"></param>
        /// <returns></returns>
        private bool LoadServerCertficate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            logger.Log(TraceLevel.Info, "LoadServerCertficate(1): enter;");

            this.sslPolicyErrors = sslPolicyErrors;
            // Any policy error rejects the handshake, and the certificate is then not stored.
            if (this.sslPolicyErrors != SslPolicyErrors.None)
            {
                logger.Log(TraceLevel.Warning, "LoadServerCertficate(2): PolicyError = {0}; exit => error;", new object[] { sslPolicyErrors });
                isCallBackArrived = true;
                lastErrorCode = SslReturnCode.SslPolicyErrors;
                return false;
            }

            // New objects are built from the callback's certificate and chain context and kept in
            // fields for use after the callback returns.
            certX509 = new X509Certificate(cert);
            chainX509 = new X509Chain(chain.ChainContext);

            logger.Log(TraceLevel.Info, "LoadServerCertficate(3): exit => success;");
            isCallBackArrived = true;
            return true;
        }

        private bool SendAuthCall(Uri uri)
        {
            logger.Log(TraceLevel.Info, "SendAuthCall(1): enter;");

            try
            {
                isCallBackArrived = false;

                // Host resolution, connecting and the handshake all run synchronously, and any
                // exception from them lands in the catch block.
                tcpClient = new TcpClient(uri.Host, uri.Port);
                SslStream sslStream = new SslStream(tcpClient.GetStream(), false, new RemoteCertificateValidationCallback(LoadServerCertficate), null);
                // uri.Host is the name the server certificate is validated against.
                sslStream.AuthenticateAsClient(uri.Host);

                logger.Log(TraceLevel.Info, "SendAuthCall(2): exit => success;");
                return true;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, "SendAuthCall(3): exit => error;" + ex.ToString());
                CloseTcpClient();
                lastErrorCode = SslReturnCode.ExceptionBySendAuthCall;
                return false;

            }
        }

        /// <summary>
        /// Safe to call before any connection was opened, since a null client is skipped.
        /// </summary>
        private void CloseTcpClient()
        {
            if (tcpClient == null)
            {
                return;
            }

            tcpClient.Close();
        }

        /// <summary>
        ///  Text for Controll
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Diagnostic dump of the stored certificate, used by IsServerGenuine's verbose log.
            StringBuilder sb = new StringBuilder();

            if (certX509 == null)
            {
                return "no certificate available!";
            }

            sb.Append("Server X509Certificate => \n");
            sb.Append("Issuer                 :" + certX509.Issuer + " \n");
            sb.Append("Subject                :" + certX509.Subject + " \n");
            sb.Append("Fingerprint            :" + certX509.GetCertHashString() + " \n");
            sb.Append("EffectiveDate          :" + certX509.GetEffectiveDateString() + " \n");
            sb.Append("ExpirationDate         :" + certX509.GetExpirationDateString() + " \n");
            sb.Append("Format                 :" + certX509.GetFormat() + " \n");
            sb.Append("KeyAlgorithm           :" + certX509.GetKeyAlgorithm() + " \n");
            sb.Append("KeyAlgorithmParameters :" + certX509.GetKeyAlgorithmParametersString() + " \n");
            sb.Append("PublicKey              :" + certX509.GetPublicKeyString() + " \n");
            sb.Append("RawCertData            :" + certX509.GetRawCertDataString() + " \n");
            sb.Append("SerialNumber           :" + certX509.GetSerialNumberString() + " \n");

            return sb.ToString();
        }
        #endregion
    }
}
