/*
 * Filled by the PIN dialog with the PIN typed, whether to save it, and whether it was entered
 * rather than cancelled.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.Gui.Model.PinPuk
{
    internal class EnterOrTogglePinResult : IEnterOrTogglePinResult
    {
        public string EnteredPin { get; set; }
        public bool PinShouldBeSaved { get; set; }
        public bool PinWasEntered { get; set; }
        internal EnterOrTogglePinResult() { }
    }
}
