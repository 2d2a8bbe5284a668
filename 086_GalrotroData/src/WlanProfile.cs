using System.Xml.Serialization;

namespace Galrotro.Data
{
  /// <summary>
  /// Serializable and written as XML; the parameterless constructor is required by XmlSerializer,
  /// and every property it stores must stay public with a setter.
  /// </summary>
  [System.Serializable]
  [System.Runtime.InteropServices.ComVisible(false)]
  public sealed class WlanProfile
  {
    // XmlSerializer expects public class -> serializable properties

    /// <summary>
    /// gets or sets profile name
    /// </summary>
    [XmlAttribute("Name")]
    public string Name { get; set; }

    /// <summary>
    /// gets or sets the flag if this profile shall trigger VPN establish
    /// </summary>
    [XmlAttribute("AutoVPN")]
    public bool AutoVPN { get; set; }

    /// <summary>
    /// gets or sets a flag if this profile is preferred. if yes it will be connected automatically
    /// no -> no auto connect, only manual connct. user cannot select this item for "other networks"
    /// </summary>
    [XmlAttribute("Preferred")]
    public Data.NoYesLocked Preferred { get; set; }

    /// <summary>
    /// Gets and sets the authentication mechanism
    /// </summary>
    [XmlAttribute("Authentication")]
    public Data.WlanAuthentication Authentication { get; set; }

    /// <summary>
    /// gets or sets object instance holding WISPr data. created by default constructor automatically!
    /// </summary>
    [XmlElement("WISPr")]
    public WISPrData WISPr { get; set; }

    /// <summary>
    /// Defaults to an empty name, no VPN trigger, not preferred and no authentication, and still
    /// creates a WISPr instance through the chained constructor.
    /// </summary>
    public WlanProfile() : this(string.Empty, false, Data.NoYesLocked.No) {  }

    public WlanProfile(string name, bool autoVPN, Data.NoYesLocked preferred)
      : this(name, autoVPN, preferred, Data.WlanAuthentication.None) {  }

    public WlanProfile(string name, bool autoVPN, Data.NoYesLocked preferred, Data.WlanAuthentication authentication)
    {
      Name = name;
      AutoVPN = autoVPN;
      Preferred = preferred;
      Authentication = authentication;

      /* create default object instance for WISPr authentication data */
      WISPr = new WISPrData();
    } // ..ctor()

    /// <summary>
    /// Returns the authentication data that matches Authentication, and for WISPr it returns the
    /// stored instance itself; this only type-checks if WISPrData derives from WlanAuth.
    /// </summary>
    public WlanAuth ReadAuthentication()
    {
      switch (Authentication)
      {
        case WlanAuthentication.None: return new WlanAuth(WlanAuthentication.None);
        // Can return null if WISPr was set to null after construction, for example by a
        // deserialized document.
        case WlanAuthentication.WISPr: return WISPr;
        // Reached only by values outside the enum, such as an integer cast in code or read from
        // the XML.
        default: throw new System.ApplicationException("Invalid Authentication: " + ToString());
      } // ..switch
    } //..ReadAuthentication()

    /// <summary>
    /// returns profile representation as string. 
    /// </summary>
    /// <returns>string representation</returns>
    public override string ToString()
    {
      string readout = ">P" + nameof(WlanProfile) + "=" + Name + ";" + nameof(AutoVPN) + "=" + AutoVPN
        + ";" + nameof(Preferred) + "=" + Preferred
        + ";" + nameof(Authentication) + "=" + Authentication;

      // The null check is needed because WISPr is publicly settable and deserialization can leave
      // it null.
      if (Authentication == WlanAuthentication.WISPr && WISPr != null)
      {
        readout += "; WISPr: " + WISPr.ToString();
      } // .. if ..

      return readout;
    } // ..ToString()
  } // ..class
} // ..namespace
