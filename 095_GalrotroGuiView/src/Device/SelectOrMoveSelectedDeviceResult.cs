/*
 * Mutable outcome of a select-or-move request: success, plus whether the up and down arrows should
 * be enabled.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.View.Device
{
    internal class SelectOrMoveSelectedDeviceResult : ISelectOrMoveSelectedDeviceResult
    {
        public bool Success { get; set; }
        public bool UpArrowShouldBeEnabled { get; set; }
        public bool DownArrowShouldBeEnabled { get; set; }
    }
}
