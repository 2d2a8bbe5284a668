/*
 * Carries a device, and optionally a prioritisation direction, into a select-or-move request. Each
 * instance gets a fresh result object for the handler to fill in and the caller to read back.
 */
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.View.Device
{
    internal class SelectOrMoveSelectedDeviceArguments : ISelectOrMoveSelectedDeviceArguments
    {
        public IGuiDevice Device { get; private set; }
        public PriorizationDirection Direction { get; private set; }
        public ISelectOrMoveSelectedDeviceResult Result { get; private set; }

        /// <summary>
        /// Without a direction argument, Direction keeps the enum's default value.
        /// </summary>
        internal SelectOrMoveSelectedDeviceArguments(IGuiDevice device)
        {
            Device = device;
            Result = new SelectOrMoveSelectedDeviceResult();
        }

        internal SelectOrMoveSelectedDeviceArguments(IGuiDevice device, PriorizationDirection direction)
        {
            Device = device;
            Direction = direction;
            Result = new SelectOrMoveSelectedDeviceResult();
        }
    }
}
