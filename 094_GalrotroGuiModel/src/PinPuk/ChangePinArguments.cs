/*
 * Carries the owner form and the remaining PIN attempts into the change-PIN dialog, plus a fresh
 * ChangePinResult that the dialog fills and PinPukLogicModel reads afterwards.
 */
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.PinPuk
{
    internal class ChangePinArguments : IChangePinArguments
    {
        public Form Owner { get; private set; }
        public int RemainingPinAttempts { get; private set; }
        public IChangePinResult Result { get; private set; }

        internal ChangePinArguments(Form owner, int remainingPinAttempts)
        {
            Owner = owner;
            RemainingPinAttempts = remainingPinAttempts;
            Result = new ChangePinResult();
        }
    }
}
