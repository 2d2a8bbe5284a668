/*
 * Carries an IMEI, a PUK and a new PIN as strings that only code in this assembly can set.
 */
using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.ServiceProcessCommunication
{
    internal class UnblockingPinInfo : IL0UnblockingPinInfo
    {
        // ----- from IL0UnblockingPinInfo -----

        public string Imei { get; internal set; }

        public string Puk { get; internal set; }

        public string NewPin { get; internal set; }
    }
}
