/*
 * Carries the user's save-PIN choice to SavePinOptionShouldBeSet subscribers, with an empty result
 * object created up front for them to fill.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.View.SecondaryWindows
{
    internal class SetSavePinOptionArguments : ISetSavePinOptionArguments
    {
        public bool PinShouldBeSaved { get; private set; }
        public ISetSavePinOptionResult Result { get; private set; }

        internal SetSavePinOptionArguments(bool pinShouldBeSaved)
        {
            this.PinShouldBeSaved = pinShouldBeSaved;
            this.Result = new SetSavePinOptionResult();
        }
    }
}
