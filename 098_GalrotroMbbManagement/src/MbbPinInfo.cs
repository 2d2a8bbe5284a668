using System.Text;
using MbnApi;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// PIN state of a device as the last PIN notification reported it. The state stays
    /// PinStateUnknown until SetPINInfo is called.
    /// </summary>
    public class MbbPinInfo : IMbbPinInfo
    {
        public MbbPinInfo()
        {
            this.PinState = MbbPinState.PinStateUnknown;
            this.AttemptsRemaining = -1;
        }

        internal void SetPINInfo(MBN_PIN_INFO pinInfo)
        {
            // MBN_PIN_STATE none, enter and unblock map to NotRequired, Enabled and Blocked.
            this.PinState = (MbbPinState)pinInfo.pinState;
            this.PinType = (MbbPinType)pinInfo.pinType;
            // An unknown count comes as uint.MaxValue and is kept as -1.
            this.AttemptsRemaining = (int)pinInfo.attemptsRemaining;
        }

        public MbbPinState PinState { get; private set; }
        public MbbPinType PinType { get; private set; }
        public long AttemptsRemaining { get; private set; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("MbbPinInfo => ");
            sb.Append("PinState:"); sb.Append(this.PinState);
            sb.Append("; PinType:"); sb.Append(this.PinType);
            sb.Append("; AttemptsRemaining:"); sb.Append(this.AttemptsRemaining);
            return sb.ToString();
        }
    }
}
