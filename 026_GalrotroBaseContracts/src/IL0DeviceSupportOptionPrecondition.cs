namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// A precondition of a device support option
    /// </summary>
    public interface IL0DeviceSupportOptionPrecondition
    {
    }
}
