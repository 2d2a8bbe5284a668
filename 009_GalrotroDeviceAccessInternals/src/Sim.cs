/*
 * Holds a SIM's identity strings and attempt counters together with its list of mobile profiles.
 * AddProfile builds each profile around this Sim's defaultHolder, so a profile's IsDefault flag
 * goes through the holder that was built over the same profiles list. DefaultProfile reads its
 * answer back from that holder, and ToString prints the SIM fields followed by every profile.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Galrotro.DeviceAccess.Interfaces;
using Galrotro.Data;

namespace Galrotro.DeviceAccess.Internals
{
  /// <summary>
  /// Implementation of a Sim for Anysurfer v2.
  /// </summary>
  internal class Sim : ISim
  {
    private IList<IMobileProfile> profiles;
    private RadioBoolHolder<IMobileProfile> defaultHolder;
    public string IccId { get; set; }
    public string HomeOpId { get; set; }
    public string Imsi { get; set; }
    public string Msisdn { get; set; }

    public IEnumerable<IMobileProfile> Profiles { get { return this.profiles; } }

    /// <summary>
    /// Gets the remaining times the user can enter the pin
    /// </summary>
    public int PinAttemptsRemaining { get; internal set; }

    /// <summary>
    /// Gets the remaining times the user can enter the puk
    /// </summary>
    public int PukAttemptsRemaining { get; internal set; }

    /// <summary>
    /// Gets a value indicationg if the pin is required.
    /// </summary>
    public bool RequiresPin { get; internal set; }

    /// <summary>
    /// Gets the IProfile marked as default
    /// </summary>
    internal IProfile DefaultProfile { get { return defaultHolder.DefaultItem; } }

    #region C'tor and Add
    public Sim(string IccId, string HomeOpId, string IMSI, string Msisdn)
    {
      this.IccId = IccId;
      this.HomeOpId = HomeOpId;
      this.Imsi = IMSI;
      this.Msisdn = Msisdn;
      this.profiles = new List<IMobileProfile>();
      // The list must already exist here, because the holder is handed the profiles field by ref.
      this.defaultHolder = new RadioBoolHolder<IMobileProfile>(ref profiles);
      // Both counters start at -1 and change only through their internal setters.
      PinAttemptsRemaining = -1;
      PukAttemptsRemaining = -1;
    } 

    internal IMobileProfile AddProfile(string name, string apn, string homeOP)
    {
      // Passing the shared holder makes IsDefault on this profile use the holder instead of the
      // profile's own bool.
      MobileProfile p = new MobileProfile(defaultHolder);
      p.Name = name; p.APN = apn; p.HomeOP = homeOP;
      // The remaining fields are set to empty strings, so every string field of a new profile
      // starts non-null.
      p.DNS = string.Empty;
      p.DNS2 = string.Empty;
      p.IpAddress = string.Empty;
      p.Security = Security.None;
      p.Pass = string.Empty;
      p.User = string.Empty;
      p.WINS = string.Empty; p.WINS2 = string.Empty;
      this.Add(p); 
      return p;
    }

    private void Add(IMobileProfile profile)
    {
      // Anything that is not a MobileProfile is dropped without error. This check is what lets
      // ToString cast each list item to MobileProfile.
      MobileProfile p = profile as MobileProfile;
      if (p == null)
      { return; }
      profiles.Add(profile);
    } 

    #endregion

    #region Misc Overradables
    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("HomeOpId:");
      sb.Append(this.HomeOpId);
      sb.Append(";IccId:");
      sb.Append(this.IccId);
      sb.Append(";IMSI:");
      sb.Append(this.Imsi);
      sb.Append(";Msisdn:");
      sb.Append(this.Msisdn);
      sb.Append(";PukAttempsRemaining:");
      sb.Append(this.PukAttemptsRemaining);
      sb.Append(";PinAttempsRemaining:");
      sb.Append(this.PinAttemptsRemaining);
      sb.Append(";RequiresPin:");
      sb.Append(this.RequiresPin);
      // With no profiles the text ends in ";Profiles: none". Otherwise a line break follows, then
      // "Profiles:", and the first profile's text sits on that same line.
      if (profiles.Count == 0)
      { sb.Append(";Profiles: none"); }
      else
      {
        sb.AppendLine();
        sb.Append("Profiles:");
        foreach (MobileProfile profile in profiles)
        {
          sb.AppendLine(profile.ToString());
        }
      }
     
      return sb.ToString();
    } 
    #endregion
  }
}
