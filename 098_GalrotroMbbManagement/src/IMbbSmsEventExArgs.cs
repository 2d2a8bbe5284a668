using System;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// The messages delivered with an SMS read or class 0 event.
    /// </summary>
    public interface IMbbSmsEventExArgs
    {
        /// <summary> The messages as the device delivered them. </summary>
        Array ReadMsgs { get; }

        /// <summary> True when further read events follow for the same request. </summary>
        bool MoreMsgs { get; }
    }
}
