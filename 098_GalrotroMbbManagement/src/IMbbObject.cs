namespace Galrotro.MbbManagement
{
    /// <summary>
    /// State common to the objects read from a device: whether the last read succeeded and, if not,
    /// the error it gave.
    /// </summary>
    public interface IMbbObject
    {
        bool IsValid { get; }
        MbnError Error { get; }
    }
}
