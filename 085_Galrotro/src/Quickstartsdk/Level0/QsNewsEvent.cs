/*
 * Lists two event kinds: a new SMS and a USSD response.
 */
namespace Quickstartsdk.Level0
{
    internal enum QsNewsEvent
    {
        NewSmsArrived, UssdResponseArrived
    }
}
