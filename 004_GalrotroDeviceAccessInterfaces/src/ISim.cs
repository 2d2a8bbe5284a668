/*
 * Describes SIM state: settable ICCID, home op id, IMSI and MSISDN, read-only remaining PIN and
 * PUK attempts, and whether a PIN is required.
 */
namespace Galrotro.DeviceAccess.Interfaces
{
   internal interface ISim
   {
      string IccId { get; set; }
      string HomeOpId { get; set; }
      string Imsi { get; set; }
      string Msisdn { get; set; }
      int PinAttemptsRemaining { get; }
      int PukAttemptsRemaining { get; }
      bool RequiresPin { get; }
   }
}
