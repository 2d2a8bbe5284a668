/*
 * Holds the old and new PIN typed in the change-PIN dialog; PinWasEntered false means the dialog
 * was cancelled.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.PinPuk
{
    internal class ChangePinResult : IChangePinResult
    {
        public string OldPin { get; set; }
        public string NewPin { get; set; }
        public bool PinWasEntered { get; set; }
        internal ChangePinResult() { }
    }
}
