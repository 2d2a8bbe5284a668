/*
 * Snapshot of a profile SimCard exposed through IL2CoreSimInfo. The constructor copies the card's
 * identifiers, operator id, card type and own number once, folds its SimSecurity into one flag,
 * and takes the verified state from the caller.
 */
using Galrotro.Core.Contracts;
using Galrotro.Data;

namespace Galrotro.Core.Internals.MobileCore
{
  internal class CoreSimInfo : IL2CoreSimInfo
  {
    public string Imsi { get; private set; }

    public string IccId { get; private set; }

    public string HomeOperatorId { get; private set; }

    public bool SecurityIsUnknown { get; private set; }

    public TFU UltraCard { get; private set; }

    public string Msisdn { get; private set; }

    public bool Verified { get; private set; }

    internal CoreSimInfo(SimCard baseSim, bool verified)
    {
      this.Imsi = baseSim.IMSI;
      this.IccId = baseSim.IccId;
      this.HomeOperatorId = baseSim.HomeOpId;
      // True only for SimSecurityUnknown; every other security value gives false.
      this.SecurityIsUnknown = baseSim.SimSecurity == SimSecurity.SimSecurityUnknown;
      this.UltraCard = baseSim.UltraCard;
      this.Msisdn = baseSim.OwnNumber;
      // Comes from the caller, not from the card.
      this.Verified = verified;
    }
  }
}
