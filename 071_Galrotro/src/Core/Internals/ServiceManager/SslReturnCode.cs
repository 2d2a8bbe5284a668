namespace Galrotro.Core.Internals.ServiceManager
{
   // Return code for fingerprint checking or public key verification.
   internal enum SslReturnCode
   {
      /// <summary>
      /// Success is 0, the default value; every failure code is non-zero.
      /// </summary>
      Success,
      ExceptionBySendAuthCall,
      SslPolicyErrors,
      CallBackTimeOut,
      FingerprintNotEqual,
      PublicKeyNotEqual,
   }
}
