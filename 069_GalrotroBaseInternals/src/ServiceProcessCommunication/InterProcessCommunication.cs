namespace Galrotro.Base.Internals.ServiceProcessCommunication
{
    /// <summary>
    /// Constains general inter-process communication constants and methods.
    /// </summary>
    internal static class InterProcessCommunication
    {
        /// <summary>
        /// The Global\ prefix places the named object in the global kernel namespace, so a service
        /// in session 0 and client processes in user sessions resolve the same name.
        /// </summary>
        private const string genericProcessChannelName = "Global\\MisaliaProcess{0}Channel";

        /// <summary>
        /// Gets the process channel name.
        /// </summary>
        /// <param name="processId">The process id.</param>
        /// <returns>The name of the channel used to communicate with the process with the specified process ID.</returns>
        internal static string GetProcessChannelName(int processId)
        {
            // Example: process id 1234 gives Global\MisaliaProcess1234Channel.
            return string.Format(genericProcessChannelName, processId.ToString());
        }
    }
}
