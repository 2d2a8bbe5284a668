/*
 * Bit flags for parts of the status display; UpAndDownlink equals Uplink ORed with Downlink (0x01
 * | 0x02 = 0x03).
 */
using System;

namespace Galrotro.Contracts.Common
{
    [Flags]
    public enum ConnectionStatusDisplay
    {
        Uplink = 0x01, 
        Downlink = 0x02,
        UpAndDownlink = 0x03, 
        Usage = 0x04,
        TimeConnected = 0x08
    }
}
