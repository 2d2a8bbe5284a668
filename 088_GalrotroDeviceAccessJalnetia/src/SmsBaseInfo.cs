using System;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Jalnetia
{
    /// <summary>
    /// What PduDecoder reads from a received PDU: sender, time stamp, text, message class, and for
    /// a part of a concatenated message its cluster, part number and part count.
    /// </summary>
    internal struct SmsBaseInfo
    {
        internal string SourceNumber;
        internal DateTime ReceivedDate;
        internal string ServiceCenterNumber;
        internal string Text;
        internal L1SmsMessageClass MessageClass;
        internal SmsGenericType Type;
        internal int EmsTotalParts;
        internal int EmsCurrentPart;
        internal string EmsClusterId;
    }
}
