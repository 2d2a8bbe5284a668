namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Request id and result status of a completed asynchronous device call; a status of 0 means
    /// success, any other value is an MbnError code.
    /// </summary>
    public interface IMbbEventExArgs
    {
        uint RequestId { get; }
        int Status { get; }
    }
}
