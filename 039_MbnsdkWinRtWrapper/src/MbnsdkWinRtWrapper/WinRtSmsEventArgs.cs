/*
 * Carries an SMS notification: the event type, the device id and, optionally, the message it
 * concerns. The two constructors differ only in whether a WinRtSmsText is supplied. When none is
 * supplied, Msg is null, and ToString prints it as "NULL".
 */
using System;
using System.Text;

namespace MbnsdkWinRtWrapper
{
public class WinRtSmsEventArgs: EventArgs
{
    public WinRtSmsEventArgs(WinRtSmsEventType myEvent, string deviceId)
    {
        this.Event = myEvent;
        this.DeviceId = deviceId;
        this.Msg = null;
    }

    /// <summary>
    /// Nothing checks msg here, so Msg can still be null.
    /// </summary>
    public WinRtSmsEventArgs(WinRtSmsEventType myEvent, WinRtSmsText msg, string deviceId)
    {
        this.Event = myEvent;
        this.Msg = msg;
        this.DeviceId = deviceId;
    }

    public WinRtSmsEventType Event { get; private set; }

    public WinRtSmsText Msg { get; private set; }

    public String DeviceId {get; private set; }

    public override String ToString()
    {
        StringBuilder msg = new StringBuilder();
        msg.Append("EventType=");
        msg.Append(this.Event);
        msg.Append(";Msg=");
        msg.Append(this.Msg == null ? "NULL" : this.Msg.ToString());
        msg.Append(";DeviceId=");
        msg.Append(this.DeviceId);
        return msg.ToString();
    }
}
}
