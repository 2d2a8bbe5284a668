namespace RalnoRen
{
    /// <summary>
    /// Called by the status-check scheduler each time a check is due.
    /// </summary>
    internal interface IStatusCheckScheulderObserver
    {
        /// <summary>
        /// Executes MISALIA status check.
        /// </summary>
        void CheckStatus();
    }
}
