/*
 * Input for the change-PIN dialog: the owner form, the remaining attempts, and a Result object for
 * the answer.
 */
using System.Windows.Forms;

namespace Galrotro.Gui.Interfaces.Common
{
    public interface IChangePinArguments
    {
        Form Owner { get; }
        int RemainingPinAttempts { get; }

        IChangePinResult Result { get; }
    }
}
