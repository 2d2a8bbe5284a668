namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// Interface for returning values from
    /// DevicesModel.SelectOrMoveSelectedDevice()
    /// </summary>

    public interface ISelectOrMoveSelectedDeviceResult
    {
        /// <summary>
        /// Defines if the operation was successful or not
        /// </summary>
        bool Success { get; set; }

        /// <summary>
        /// Defines if UpArrowTool has to enabled or not
        /// </summary>
        bool UpArrowShouldBeEnabled { get; set; }

        /// <summary>
        /// Defines if DownArrowTool has to enabled or not
        /// </summary>
        bool DownArrowShouldBeEnabled { get; set; }
    }
}
