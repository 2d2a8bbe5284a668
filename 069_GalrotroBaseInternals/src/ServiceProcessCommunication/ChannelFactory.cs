using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.ServiceProcessCommunication
{
    /// <summary>
    /// Contains methods to create and open inter-process communication channels. 
    /// </summary>
    internal static class ChannelFactory
    {
        /// <summary>
        /// Creates the new reader channel.
        /// </summary>
        /// <param name="win32Api">The win32Api object to use.</param>
        /// <param name="maxNumberOfSlots">The maximum number of slots.</param>
        /// <param name="maxLengthOfSlot">The maximum length of one slot.</param>
        /// <param name="maxLengthOfConflictInfo">The maximum length conflicting process information.</param>
        /// <param name="maxLengthOfDeviceInfo">The maximum length of device information.</param>
        /// <param name="channelName">The name of the channel.</param>
        /// <param name="channel">The channel created if the method succeeds; otherwise, null.</param>
        /// <returns>True in case of success; otherwise false.</returns>
        internal static bool CreateReaderChannel(IWin32Kernel32Dll win32Api, int maxNumberOfSlots, int maxLengthOfSlot, int maxLengthOfConflictInfo, int maxLengthOfDeviceInfo, string channelName, out IReaderChannel channel)
        {
            // A reader channel is created with the writer flag false and carries its own conflict
            // and device information lengths; only reader creation passes those two sizes through.
            channel = Channel.CreateChannel(win32Api, false, maxNumberOfSlots, maxLengthOfSlot, maxLengthOfConflictInfo, maxLengthOfDeviceInfo, channelName);
            return (channel != null);
        }

        /// <summary>
        /// Opens the existing reader channel.
        /// </summary>
        /// <param name="win32Api">The win32Api object to use.</param>
        /// <param name="channelName">The name of the channel.</param>
        /// <param name="channel">The channel opened if the method succeeds; otherwise, null.</param>
        /// <returns>True in case of success; otherwise false.</returns>
        internal static bool OpenReaderChannel(IWin32Kernel32Dll win32Api, string channelName, out IReaderChannel channel)
        {
            // Opening passes no sizes, so the slot layout of an opened channel comes from whatever
            // the creating process set up under this name.
            channel = Channel.OpenChannel(win32Api, false, channelName);
            return (channel != null);
        }

        /// <summary>
        /// Creates the new writer channel.
        /// </summary>
        /// <param name="win32Api">The win32Api object to use.</param>
        /// <param name="maxNumberOfSlots">The maximum number of slots.</param>
        /// <param name="maxLengthOfSlot">The maximum length of one slot.</param>
        /// <param name="channelName">The name of the channel.</param>
        /// <param name="channel">The channel created if the method succeeds; otherwise, null.</param>
        /// <returns>True in case of success; otherwise false.</returns>
        internal static bool CreateWriterChannel(IWin32Kernel32Dll win32Api, int maxNumberOfSlots, int maxLengthOfSlot, string channelName, out IWriterChannel channel)
        {
            // Writer channels pass zero for both the conflict and the device information length,
            // so only the message slot sizes matter for them.
            channel = Channel.CreateChannel(win32Api, true, maxNumberOfSlots, maxLengthOfSlot, 0, 0, channelName);
            return (channel != null);
        }

        /// <summary>
        /// Opens the existing writer channel.
        /// </summary>
        /// <param name="win32Api">The win32Api object to use.</param>
        /// <param name="channelName">The name of the channel.</param>
        /// <param name="channel">The channel opened if the method succeeds; otherwise, null.</param>
        /// <returns>True in case of success; otherwise false.</returns>
        internal static bool OpenWriterChannel(IWin32Kernel32Dll win32Api, string channelName, out IWriterChannel channel)
        {
            // The out value is null when opening fails, and the return value mirrors that null
            // check.
            channel = Channel.OpenChannel(win32Api, true, channelName);
            return (channel != null);
        }
    }
}
