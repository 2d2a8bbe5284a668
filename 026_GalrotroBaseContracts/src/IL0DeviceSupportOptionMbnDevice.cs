namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// An device support option by mbn device avaibility
    /// </summary>
    public interface IL0DeviceSupportOptionMbnDevice : IL0DeviceSupportOptionPrecondition
    {
        /// <summary>
        /// Is supported the device an official mbn device?
        /// </summary>
        bool Content { get; }
    }
}
