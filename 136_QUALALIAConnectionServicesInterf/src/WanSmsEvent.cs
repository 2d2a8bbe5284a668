/*
 * SMS event kinds passed to SmsEvent and TraceFilterSmsEvt; Error is zero and Ready is the highest
 * at 9.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum WanSmsEvent
    {
        PollDone = 8,
        PollStarted = 7,
        WriteDone = 6,
        WriteStarted = 5,
        ReadDone = 4,
        ReadStarted = 3,
        New = 1,
        Ready = 9,
        Status = 2,
        Error = 0,
    }
}
