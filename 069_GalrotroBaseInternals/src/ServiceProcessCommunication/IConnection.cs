using System;

namespace Galrotro.Base.Internals.ServiceProcessCommunication
{
    /// <summary>
    /// Unknown = 0 is the default, so an uninitialised result never reads as Success.
    /// </summary>
    internal enum ChannelResult
    {
        Unknown = 0,
        Success = 1,
        MessageTooLong = 2,
        NoMessages = 3,

        /// <summary>
        /// The Information results belong to the conflict and device information calls, the others
        /// to message passing.
        /// </summary>
        InformationTooLong = 4,
        NoInformation = 5,
    }

    // we have two end points: reader and writer

    // the writer is typically the user app sending
    // commands to the service; the reader is the service;
    // the direction actually does not matter in this case;

    internal interface IReaderChannel : IDisposable
    {
        /// <summary>
        /// Signalled so the reader can wait for new messages instead of polling.
        /// </summary>
        System.Threading.EventWaitHandle SynchronizationHandle { get; }

        /// <summary>
        /// Returns NoMessages when nothing is queued; the out values are then not meaningful.
        /// </summary>
        ChannelResult ReadMessage(out long tickCount, out int senderId, out int messageId, out string message);

        ChannelResult WriteConflictInformation(string information);

        ChannelResult WriteDeviceInformation(string information);
    }

    internal interface IWriterChannel : IDisposable
    {
        /// <summary>
        /// MessageTooLong is returned when the message does not fit the channel.
        /// </summary>
        ChannelResult WriteMessage(int senderId, int messageId, string message);

        ChannelResult ReadConflictInformation(out string information);

        ChannelResult ReadDeviceInformation(out string information);
    }
}
