/*
 * Holds one LAN profile's name and auto-VPN flag, serialized as XML attributes. The parameterless
 * constructor starts with an empty name and false.
 */
using System;
using System.Xml.Serialization;

using Galrotro.Base.Contracts;
using Galrotro.Common;
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
  [Serializable()]
  [ComVisible(false)]
  public class Profile : ILanEnvironmentProfile
  {
    [XmlAttribute(AttributeName = "Name")]
    public string Name { get; set; }

    [XmlAttribute(AttributeName = "AutoVPN")]
    public bool AutoVPN { get; set; }
    
    //------------------------------------------------------------
    public Profile() : this(string.Empty, false) 
      {
      }
    
    public Profile (string name, bool autoVPN)
      {
      // Null is rejected here, but an empty name is accepted.
      if (name == null)
	throw new ArgumentNullException("name");
      Name = name;
      AutoVPN = autoVPN;
      }

    public override string ToString()
      {
      return String.Concat(">Profile:Name=",Name,";AutoVPN=", AutoVPN);
      }
    }
	}
