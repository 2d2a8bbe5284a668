/*
 * Names the possible SMS states; None is value zero, the one MoveToFolder sets.
 */
namespace Galrotro.SmsContactManager
{
    public enum SmsState { None, New, ToSend, Sending, SendCompleted, SendCompletedWithError, ReplyTo, View, SaveContact }
}
