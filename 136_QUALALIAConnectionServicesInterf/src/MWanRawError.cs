namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    /// <summary>
    /// A raw error report of the device interface, as passed to RawError.
    /// </summary>
    public sealed class MWanRawError
    {
    }
}
