using System;

namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// The values are bit flags and can be combined.
    /// </summary>
    [Flags]
    public enum ConnectionStatusDisplay
    {
        Uplink = 0x1,
        Downlink = 0x2,
        Usage = 0x4,
        TimeConnected = 0x8,
        /// <summary>
        /// 0x3 is Uplink | Downlink.
        /// </summary>
        UpAndDownlink = 0x3,

        // Names the GUI views use
        None = 0,
        UpStream = Uplink,
        Transfer = Usage,

        // Names the status model (105) uses
        Full = UpAndDownlink | Usage | TimeConnected,
        Indicators = 0x10,
        Status = 0x20,
    }
}
