using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Xml;

namespace Galrotro.Platform
{
  /// <summary>
  /// The WISPr portion of authentication data.
  /// </summary>
  [Serializable]
  [ComVisible(false)]
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class WISPrData : WlanAuth
  {
    /// <summary>
    /// The user's login.
    /// </summary>
    [XmlAttribute("Login")]
    public string Login { get; set; }

    /// <summary>
    /// The data of the server's certificate.
    /// </summary>
    [XmlElement("ServerCertificate", typeof(ServerCertificateData))]
    public ServerCertificateData ServerCertificate { get; set; }
    #region Constructors

    /// <summary>
    /// UI data binding requires a default constructor.
    /// Creates a new instance of the WISPrData class with an empty string value
    /// for all properties.
    /// </summary>
    public WISPrData() : this(string.Empty, string.Empty, string.Empty) { }
    /// <summary>
    /// Creates a new instance of the WISPrData class with the specified login,
    /// fingerprint and public key properties.
    /// </summary>
    /// <param name="login">The user's login.</param>
    /// <param name="fingerprint">The server certificate's fingerprint.</param>
    /// <param name="publicKey">The server certificate's public key.</param>
    public WISPrData(string login, string fingerprint, string publicKey)
      : base(WlanAuthentication.WISPr)
    {
      Login = login;
      // Always creates a certificate object, even from the default constructor, where fingerprint
      // and public key are both empty strings, so it has a value before any editing.
      ServerCertificate = new ServerCertificateData(fingerprint, publicKey);
    }
    #endregion
    
    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>
    /// A string that represents the current object.
    /// </returns>
    public override string ToString()
    {
      // The certificate is only non-null right after construction, since its setter is public and
      // accepts null, so the summary falls back to the login alone. Both forms end with a line
      // break.
      if (ServerCertificate != null)
        return "Login=" + Login + ";Cert=" + ServerCertificate + Environment.NewLine;
      else
        return "Login=" + Login + Environment.NewLine;
    }
  }
}
