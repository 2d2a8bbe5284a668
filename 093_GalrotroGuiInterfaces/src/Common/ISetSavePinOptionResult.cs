/*
 * Outcome that holds the PIN options after the save-PIN choice.
 */
using Galrotro.Core.Contracts;
using Galrotro.Data;

namespace Galrotro.Gui.Interfaces.Common
{
    public interface ISetSavePinOptionResult
    {
        IL2MobileSimPinOptions PinOptions { get; set; }
    }
}
