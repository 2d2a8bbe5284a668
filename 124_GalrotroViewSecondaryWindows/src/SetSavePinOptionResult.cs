/*
 * Holds the PIN options a save-PIN subscriber returns; null until set.
 */
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.View.SecondaryWindows
{
    internal class SetSavePinOptionResult : ISetSavePinOptionResult
    {
        public IL2MobileSimPinOptions PinOptions { get; set; }
    }
}
