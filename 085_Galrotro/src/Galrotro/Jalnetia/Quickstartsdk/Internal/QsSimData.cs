/*
 * Carries one snapshot of SIM state from the SIM handler's GetSimData: identity strings, card and
 * PIN state, remaining PIN and PUK attempts, and whether a PIN is required. SimManager copies
 * these values into the Sim object it publishes.
 */
using Galrotro.Jalnetia.Contracts;

namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{
    public class QsSimData
    {
        public string          Imsi                   { get; set; }
        public string          Iccid                  { get; set; }
        public string          MSISDN                 { get; set; }
        public string          HomeOperatorID         { get; set; }
        public JalnetiaSimStatus   State                  { get; set; }
        public QsPinOperationalState     PinState               { get; set; }
        public int             PinAttemptsRemaining   { get; set; }
        public int             PukAttemptsRemaining   { get; set; }
        public bool            RequiresPin            { get; set; }
    }
}
