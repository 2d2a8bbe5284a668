/*
 * Fetches a server's TLS certificate by opening a TCP connection to the URI's host and port and
 * running a client handshake, then compares that certificate with an expected fingerprint and
 * public key. IsServerSecure drives the sequence. GetServerCertificate installs
 * LoadServerCertificate as the callback, SendAuthCall performs the handshake in which the callback
 * copies the certificate and sets isCallBackArrived, WaitUntilCallbackOrTimeout polls that flag,
 * and CleanUpAfterCall removes the callback and closes the socket. Each step reports failure
 * through the shared lastErrorCode field, which IsServerSecure returns.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;

using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

using Galrotro.LogEngine;


namespace Galrotro.Core.Internals.ServiceManager
{
  /// <summary>
  /// An instance keeps the certificate, socket, flag and error code of its latest check in fields,
  /// so calls on the same instance overwrite one another's results.
  /// </summary>
  internal class SslHelper
  {
    internal SslHelper()
    {
      certX509       = null;
      chainX509      = null;
      sslPolicyErrors= System.Net.Security.SslPolicyErrors.None;      
      tcpClient      = null;

      isCallBackArrived = false;
      lastErrorCode = SslReturnCode.Success;
    }
    
    // ---------- internal methods -----------------------------------
    internal X509Certificate GetServerCertificate( Uri uri)
    {
      // The callback is installed process-wide on ServicePointManager, so it also sees other HTTPS
      // requests in the process until CleanUpAfterCall clears it.
      SetCallbackMethod();

      if( ! SendAuthCall( uri ) )
        return null;
      
      // AuthenticateAsClient is synchronous, so the callback has normally already run; if the flag
      // is still false this waits at most 10 polls of 50 ms, about 500 ms.
      WaitUntilCallbackOrTimeout();
      CleanUpAfterCall();
      return certX509;
    }

    internal SslReturnCode IsServerSecure(Uri uri, string fingerPrint, string publicKey )
    {
      logger.Log( TraceLevel.Info, "IsServerSecure(1): enter;" );
      // Reset here because later steps assign lastErrorCode only on failure; on success it is
      // still Success when returned.
      lastErrorCode = SslReturnCode.Success;

      // A policy error makes the callback return false, so the handshake throws and SendAuthCall's
      // catch sets ExceptionBySendAuthCall last, overwriting SslPolicyErrors; that value is what
      // returns here.
      if( GetServerCertificate(uri) == null )
      {
        logger.Log( TraceLevel.Warning, "IsServerSecure(2): no; ServerCertificate not recaived; exit => error;" );
        return lastErrorCode;
      }

      if( IsServerGenuine( fingerPrint, publicKey ) == false )
      {
        logger.Log( TraceLevel.Warning, "IsServerSecure(3): no; ServerCertificate corrupt; exit => error;" );
        return lastErrorCode;
      }

      logger.Log( TraceLevel.Info, "IsServerSecure(4): yes; exit => success;" );

      return lastErrorCode;
    }

    // ---------- private methods -----------------------------------
    private bool IsServerGenuine(string fingerPrint, string publicKey )
    {
      logger.Log( TraceLevel.Info, "IsServerGenuine(1): enter;" );
      logger.Log( TraceLevel.Verbose, "IsServerGenuine(1): =>" + this.ToString() );

      // GetCertHashString gives the SHA-1 hash as uppercase hex, and GetPublicKeyString gives the
      // key as hex; != compares exactly and case-sensitively, so the expected strings must use the
      // same format.
      string certFinger = certX509.GetCertHashString();
      string key        = certX509.GetPublicKeyString();

      // A null or empty expected value turns off that check: with fingerPrint empty only the key
      // is compared, and with both empty any certificate that passed the handshake is accepted.
      if( certFinger != fingerPrint && !String.IsNullOrEmpty(fingerPrint) )
      { 
        logger.Log( TraceLevel.Info, "IsServerGenuine(2): exit => no: Fingerprint differ; " + fingerPrint);
        lastErrorCode = SslReturnCode.FingerprintNotEqual;
        return false;
      }

      if( key != publicKey && !String.IsNullOrEmpty(publicKey) )
      {
        logger.Log( TraceLevel.Info, "IsServerGenuine(2): exit => no: PublicKey differ; " + publicKey);
        lastErrorCode = SslReturnCode.PublicKeyNotEqual;
        return false;
      }

      logger.Log( TraceLevel.Info, "IsServerGenuine(3): exit => yes; " + publicKey );
      return true;
    }
    
    private void SetCallbackMethod()
    {
      System.Net.ServicePointManager.ServerCertificateValidationCallback = LoadServerCertificate;
      logger.Log( TraceLevel.Info, "SetCallbackMethod(1): exit;" );
    }

    private void CleanUpAfterCall()
    {
      // Clearing the global callback stops later HTTPS requests in the process from being routed
      // into LoadServerCertificate.
      System.Net.ServicePointManager.ServerCertificateValidationCallback = null;
      CloseTcpClient();
      logger.Log( TraceLevel.Info, "CleanUpAfterCall(1): exit;" );
    }

    private void WaitUntilCallbackOrTimeout()
    {
      logger.Log( TraceLevel.Info, "WaitUntilCallbackOrTimeout(1): enter;" );

      uint loopCount=0;
      uint maxLoops=10;

      // Exits as soon as the callback sets the flag, or after 10 sleeps of 50 ms.
      while( isCallBackArrived==false && loopCount < maxLoops )
      {
        Thread.Sleep( 50 );

        loopCount++;

        logger.Log( TraceLevel.Info, "WaitUntilCallbackOrTimeout(2): Loop = {0};", loopCount.ToString() );
      }

      if( isCallBackArrived == false )
      {
        logger.Log( TraceLevel.Warning, "WaitUntilCallbackOrTimeout(3): TimeOut; exit = error;" );
        // GetServerCertificate still returns certX509 after a timeout; only lastErrorCode records
        // it.
        lastErrorCode = SslReturnCode.CallBackTimeOut;
        return;
      }

      logger.Log( TraceLevel.Info, "WaitUntilCallbackOrTimeout(4): exit = success;" );
    }

    /// <summary>
    /// Runs during AuthenticateAsClient. Returning false on any policy error rejects the
    /// certificate and makes the handshake throw. The flag is set on both paths so the wait loop
    /// stops.
    /// </summary>
    private bool LoadServerCertificate(Object sender, 
                                       X509Certificate cert, 
                                       X509Chain chain,
                                       System.Net.Security.SslPolicyErrors policyCode)
    {
      logger.Log( TraceLevel.Info, "LoadServerCertificate(1): enter;" );

      sslPolicyErrors = policyCode; 

      if( sslPolicyErrors != System.Net.Security.SslPolicyErrors.None )
      {
        logger.Log( TraceLevel.Warning, "LoadServerCertificate(2): PolicyError = {0}; exit => error;", policyCode );
        isCallBackArrived = true;
        lastErrorCode     = SslReturnCode.SslPolicyErrors;

        return false;
      }

      // Copies the certificate and builds a chain from the handshake chain's context so that both
      // stay available in fields after the callback returns.
      certX509   = new X509Certificate( cert  );
      chainX509  = new X509Chain(chain.ChainContext);

      logger.Log( TraceLevel.Info, "LoadServerCertificate(3): exit => success;" );
      isCallBackArrived = true;
      return true;
    }


    private bool SendAuthCall(Uri uri)
    {
      logger.Log( TraceLevel.Info, "SendAuthCall(1): enter;" );

      try
      {
        isCallBackArrived = false;
        // The flag is reset before connecting so the wait loop reacts only to this handshake.
        // Resolution or connect failures land in the catch.
        tcpClient         = new TcpClient(uri.Host, uri.Port);

        // With leaveInnerStreamOpen set to false, closing sslStream also closes the network
        // stream; tcpClient itself is closed in CleanUpAfterCall or in the catch.
        SslStream sslStream =  new SslStream(  tcpClient.GetStream(), false, 
                                            new RemoteCertificateValidationCallback(LoadServerCertificate),
                                            null );

        // uri.Host is the name the certificate is matched against, so a mismatch reaches the
        // callback as a policy error.
        sslStream.AuthenticateAsClient( uri.Host );
        sslStream.Close();

        logger.Log( TraceLevel.Info, "SendAuthCall(2): exit => success;" );
        return true;
      }
      catch( Exception ex )
      {
        logger.Log( TraceLevel.Error, ex, "SendAuthCall(3): exit" );
        CloseTcpClient();
        lastErrorCode = SslReturnCode.ExceptionBySendAuthCall;
        return false;
      }
    }

    private void CloseTcpClient()
    {
      // tcpClient is null until the first SendAuthCall.
      if( tcpClient == null )
        return;

      tcpClient.Close();
    }

    // ---------- debugging helpers ---------------------------------
    public override string ToString()
    {
      // Used for the verbose log in IsServerGenuine.
      StringBuilder acc = new StringBuilder(800 );

      if( certX509 == null )
        return "no certificate available!";

      acc.AppendLine( "Server X509Certificate =>" );
      acc.Append( "Issuer                 :" ).AppendLine( certX509.Issuer );
      acc.Append( "Subject                :" ).AppendLine( certX509.Subject );
      acc.Append( "Fingerprint            :" ).AppendLine( certX509.GetCertHashString() );
      acc.Append( "EffectiveDate          :" ).AppendLine( certX509.GetEffectiveDateString() );
      acc.Append( "ExpirationDate         :" ).AppendLine( certX509.GetExpirationDateString() );
      acc.Append( "Format                 :" ).AppendLine( certX509.GetFormat() );
      acc.Append( "KeyAlgorithm           :" ).AppendLine( certX509.GetKeyAlgorithm() );
      acc.Append( "KeyAlgorithmParameters :" ).AppendLine( certX509.GetKeyAlgorithmParametersString() );
      acc.Append( "PublicKey              :" ).AppendLine( certX509.GetPublicKeyString() );
      acc.Append( "RawCertData            :" ).AppendLine( certX509.GetRawCertDataString() );
      acc.Append( "SerialNumber           :" ).AppendLine( certX509.GetSerialNumberString() );

      return acc.ToString();
    }

    private static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.UNITTEST, "*SSL*" );

    X509Certificate      certX509;
    X509Chain            chainX509;    
    SslPolicyErrors      sslPolicyErrors;    
    TcpClient            tcpClient;

    bool                 isCallBackArrived;
    SslReturnCode        lastErrorCode;
    
  };

}
