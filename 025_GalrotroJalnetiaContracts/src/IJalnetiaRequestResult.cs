namespace Galrotro.Jalnetia.Contracts
{
    /// <summary>
    /// Outcome delivered to each completion event.
    /// </summary>
    public interface IJalnetiaRequestResult
    {
        //Properties


        /// <summary>
        /// Parameter of JalnetiaActions EventHandler
        /// </summary>
        object State { get; }

        /// <summary>
        /// None means success; check it before using any payload.
        /// </summary>
        JalnetiaError Error { get; }

        JalnetiaErrorDescription ErrorDescription { get; }
    }
}
