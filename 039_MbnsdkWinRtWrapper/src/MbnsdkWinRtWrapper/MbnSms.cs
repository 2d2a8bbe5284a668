/*
 * Declares the enums that describe SMS message filters, stored-message status, device readiness,
 * event kinds, message class and text encoding.
 */
using Windows.Networking.NetworkOperators;
using Windows.UI.Core;
using Windows.UI.Xaml;

namespace MbnsdkWinRtWrapper
{
    public enum WinRtSmsMessageFilter
    {
        ALL = 0,
        INDEX = 1,
        NEW = 2,
        OLD = 3,
        SENT = 4,
        DRAFT = 5
    }

    public enum WinRtSmsStatus
    {
        NEW = 0,
        OLD = 1,
        DRAFT = 2,
        SENT = 3
    }

    public enum WinRtSmsDeviceStatus
    {
        Off = 0,
        Ready = 1,
        SimNotInserted = 2,
        BadSim = 3,
        DeviceFailure = 4,
        SubscriptionNotActivated = 5,
        DeviceLocked = 6,
        DeviceBlocked = 7,
        Unknown = 8
    };

    /// <summary>
    /// No explicit values, so SmsMessageReceived is 0 and SmsDeviceStatusChanged is 1; the event
    /// queue branches on exactly these two.
    /// </summary>
    public enum WinRtSmsEventType
    {
        SmsMessageReceived,
        SmsDeviceStatusChanged
    }

    /// <summary>
    /// None takes 0, so each class is shifted by one: Class0 is 1 and Class3 is 4.
    /// </summary>
    public enum WinRtSmsClass
    {
        None = 0,
        Class0 = 1,
        Class1 = 2,
        Class2 = 3,
        Class3 = 4
    }

    public enum WinRtSmsEncoding
    {
        Unknown = 0,
        Optimal = 1,
        SevenBitAscii =2,
        Unicode = 3,
        GsmSevenBit = 4,
        EightBit = 5,
        Latin= 6,
        Korean = 7,
        IA5 = 8,
        ShiftJis = 9,
        LatinHebrew=10
    }
}
