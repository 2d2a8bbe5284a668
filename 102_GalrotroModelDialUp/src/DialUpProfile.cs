/*
 * Holds one dial-up entry's name, device, local number, prefix, auto-VPN and locked flags, built
 * by DialUpModel and handed out as IDialUpProfile.
 */
namespace Galrotro.Model.DialUp
{
  using Galrotro.Contracts.Model;

  internal sealed class DialUpProfile : IDialUpProfile
  {
    /// <summary>
    /// Stores values as given without checks; all properties stay settable.
    /// </summary>
    public DialUpProfile(string name, string phonePrefix, string localPhoneNumber, string device, bool isAutoVpn, bool isLockedEntry)
    {
      this.Name = name;
      this.Device = device;
      this.IsAutoVpn = isAutoVpn;
      this.LocalPhoneNumber = localPhoneNumber;
      this.PhonePrefix = phonePrefix;
      this.IsLockedEntry = isLockedEntry;
    }

    public string Name { get; set; }
    public string Device { get; set; }
    public bool IsAutoVpn { get; set; }
    public string LocalPhoneNumber { get; set; }
    public string PhonePrefix { get; set; }
    public bool IsLockedEntry { get; set; }
  }
}
