using Galrotro.Core.Contracts;

namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// Interface for required or provided values need by and from
    /// DevicesModel.SelectOrMoveSelectedDevice()
    /// </summary>

    public interface ISelectOrMoveSelectedDeviceArguments
    {
        /// <summary>
        /// Defines the device which should be moved (up/down)
        /// </summary>
        IGuiDevice Device { get; }

        /// <summary>
        /// Defines in which direction the device should be moved (up/down)
        /// </summary>
        PriorizationDirection Direction { get; }

        /// <summary>
        /// The dialog writes its outcome here, including the arrow button states.
        /// </summary>
        ISelectOrMoveSelectedDeviceResult Result { get; }
    }
}
