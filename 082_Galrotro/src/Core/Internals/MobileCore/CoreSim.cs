/*
 * Holds identifier strings (IccId, Imsi, HomeOperatorId, Msisdn), a market segment and three
 * status values for a SIM as internal get/set properties, with no logic or validation of its own.
 */
using Galrotro.Data;
using Galrotro.Platform;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;

namespace Galrotro.Core.Internals.MobileCore
{
    class CoreSim
    {
        internal string IccId { get; set; }
        internal string Imsi { get; set; }
        internal string HomeOperatorId { get; set; }
        internal string Msisdn { get; set; }
        internal string MarketSegment { get; set; }
        internal bool SecurityIsUnknown { get; set; }
        internal TFU UltraCard { get; set; }
        internal bool Verified { get; set; }
    }
}
