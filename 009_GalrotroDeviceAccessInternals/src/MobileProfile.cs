using System;
using System.Linq;
using System.Text;
using Galrotro.Data;
using Galrotro.DeviceAccess.Interfaces;

namespace Galrotro.DeviceAccess.Internals
{
  /// <summary>
  /// Implementaion of a Mobile Profile for Anysurfer v2.
  /// </summary>
  internal class MobileProfile : IMobileProfile
  {
   


    #region IMobileProfile Members
    /// <summary>
    /// Shared with every profile of the same Sim, so that making one profile default takes that
    /// state away from its siblings.
    /// </summary>
    private RadioBoolHolder<IMobileProfile> DefaultValueHolder { get; set; }
    public string APN { get; set; }

    public string DNS { get; set; }

    public string DNS2 { get; set; }

    public string HomeOP { get; set; }

    public string IpAddress { get; set; }

    public string Pass { get; set; }

    public Security Security { get; set; }

    public string User { get; set; }

    public string WINS { get; set; }

    public string WINS2 { get; set; }

    public string Name { get; set; }

    /// <summary>
    /// With a holder, the default state is owned by the holder and the private field is ignored.
    /// </summary>
    public bool IsDefault
    {
      get
      { 
        //if we don't have a valueholder, just return the value
        if (DefaultValueHolder == null)
        { return isDefault; }
        // Whether this profile is the holder's chosen item; setting another profile default turns
        // this to false without touching this instance.
        return DefaultValueHolder.GetValue(this);
      }
      set
      {
        if (DefaultValueHolder == null)
        { isDefault = value; }
        else
        {
          // Setting false through the holder does nothing, so a default is only moved by making
          // another profile default, never cleared.
          if (value)
          { DefaultValueHolder.SetValue(this); }
        }
      }
    }

    /// <summary>
    /// Only used when no holder was given to the constructor.
    /// </summary>
    private bool isDefault; 
    #endregion

    #region C'tor
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="defaultHolder">A valueholder to handle profile exclusiveness on IsDefault = true</param>
    internal MobileProfile(RadioBoolHolder<IMobileProfile> defaultHolder)
    { 
      DefaultValueHolder = defaultHolder;
    }
    #endregion

    #region Misc Overradables
    /// <summary>
    /// Writes the fields as text, with the password masked.
    /// </summary>
    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("Name:");
      sb.Append(this.Name);
      sb.Append(";APN:");
      sb.Append(this.APN);
      sb.Append(";HomeOP:");
      sb.Append(this.HomeOP);
      sb.Append(";IsDefault:");
      sb.Append(this.IsDefault.ToString());
      sb.Append(";Security:");
      sb.Append(this.Security.ToString());
      sb.Append(";User:");
      sb.Append(this.User);
      sb.Append(";Pass:");
      sb.Append(string.IsNullOrEmpty(this.Pass) ? string.Empty : "****");
      sb.Append(";DNS:");
      sb.Append(this.DNS);
      sb.Append(";DNS2:");
      sb.Append(this.DNS2);
      sb.Append(";IpAddress:");
      sb.Append(this.IpAddress);
      sb.Append(";WINS:");
      sb.Append(this.WINS);
      sb.Append(";WINS2:");
      sb.Append(this.WINS2);
      return sb.ToString();
    }

    /// <summary>
    /// Equals compares field values, so this hash is built from field values too.
    /// </summary>
    public override int GetHashCode()
    {
      return (this.Name ?? string.Empty).GetHashCode() ^ (this.APN ?? string.Empty).GetHashCode();
    }

    /// <summary>
    /// IsDefault is left out, so a default and a non-default profile with the same fields compare
    /// equal.
    /// </summary>
    public override bool Equals(object obj)
    {
      MobileProfile mo = obj as MobileProfile;
      if (mo == null)
      { return false; }
      bool ret=true;
      // Each field is compared with the static string Equals, so null fields compare without
      // throwing; profiles built by AddProfile start with empty strings.
      ret=ret && string.Equals(this.Name, mo.Name);
      ret=ret && string.Equals(this.APN, mo.APN);
      ret=ret && string.Equals(this.DNS, mo.DNS);
      ret=ret && string.Equals(this.DNS2, mo.DNS2);
      ret=ret && string.Equals(this.HomeOP, mo.HomeOP);
      ret=ret && string.Equals(this.IpAddress, mo.IpAddress);
      ret=ret && string.Equals(this.Pass, mo.Pass);
      ret=ret && this.Security.Equals(mo.Security);
      ret=ret && string.Equals(this.User, mo.User);
      ret=ret && string.Equals(this.WINS, mo.WINS);
      ret=ret && string.Equals(this.WINS2, mo.WINS2);
      return ret;
    }
    #endregion
  }
}
