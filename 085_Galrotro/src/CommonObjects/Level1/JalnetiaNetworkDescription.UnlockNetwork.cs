namespace CommonObjects.Level1
{
    using Galrotro.Jalnetia.Contracts;

    /// <summary>
    /// Unlocking a network: the SDK handling has no request for it, so it is answered as not
    /// supported by the device.
    /// </summary>
    internal partial class JalnetiaNetworkDescription
    {
        public void UnlockNetwork(string code, object state)
        {
            JalnetiaRequestResult result = new JalnetiaRequestResult(state, JalnetiaError.OperationNotSupportedByDevice);
            DelegateHandler.AsyncInvoke<IJalnetiaRequestResult>(onUnlockNetwork, result);
        }
    }
}
