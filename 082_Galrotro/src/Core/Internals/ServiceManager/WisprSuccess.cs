namespace Galrotro.Core.Internals.ServiceManager
{
    /// <summary>
    /// Provides details about a successful &lt;LOGINRESULTS&gt;.
    /// </summary>
    internal class WisprSuccess : WisprResult
    {
        /// <summary>
        /// Gets or sets the type of the success.
        /// </summary>
        public WisprSuccessType type;
        /// <summary>
        /// Gets or sets the logoff URL provided by the reply.
        /// </summary>
        public string url;
        /// <summary>
        /// For keepalive timeout success results the lenght between 2 keepalive requests can given.
        /// </summary>
        public int number;
    }
}
