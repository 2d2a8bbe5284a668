/*
 * Settable data of one dial-up profile: name, device, phone number and prefix, plus auto VPN and
 * locked flags.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.Contracts.Model
{
  public interface IDialUpProfile
  {
    string Name { get; set; }
    string Device { get; set; }
    bool IsAutoVpn { get; set; }
    string LocalPhoneNumber { get; set; }
    string PhonePrefix { get; set; }
    bool IsLockedEntry { get; set; }
  }
}
