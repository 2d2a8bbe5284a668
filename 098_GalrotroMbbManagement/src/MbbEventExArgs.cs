namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Request id and status of a completed asynchronous device call, as the COM notification gave
    /// them.
    /// </summary>
    internal class MbbEventExArgs : IMbbEventExArgs
    {
        public MbbEventExArgs(uint requestId, int status)
        {
            this.RequestId = requestId;
            this.Status = status;
        }

        public uint RequestId { get; private set; }
        public int Status { get; private set; }
    }
}
