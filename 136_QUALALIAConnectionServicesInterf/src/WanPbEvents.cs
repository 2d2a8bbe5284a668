/*
 * Phonebook event kinds: read and write start and done pairs at 0–3, then error and ready.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum WanPbEvents
    {
        WriteDone = 3,
        WriteStarted = 2,
        ReadDone = 1,
        ReadStarted = 0,
        Ready = 5,
        ErrorDetected = 4,
    }
}
