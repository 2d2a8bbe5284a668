/*
 * Turns device, PIN, event and connection objects into bracketed key=value fragments for log
 * lines. A null argument yields "[NULL]" instead of throwing, so callers can log unchecked
 * objects.
 */
namespace MbnHelper
{
    /// <summary>
    /// This class converts some data structures to partial log strings.
    /// </summary>
    internal static class MbnConverter
    {
        internal static string ToString(MbbDevice device)
        {
            if (device == null)
            {
                return "[NULL]";
            }

            string str = string.Format("[DeviceId={0};State={1}]", device.DeviceId, device.State);
            return str;
        }

        internal static string ToString(MbbPinInfo pinInfo)
        {
            if (pinInfo == null)
            {
                return "[NULL]";
            }

            string str = string.Format("[AttemptsRemaining={0};PinState={1};PinType={2}]", pinInfo.AttemptsRemaining, pinInfo.PinState, pinInfo.PinType);
            return str;
        }

        internal static string ToString(MbbEventExArgs eventExArgs)
        {
            if (eventExArgs == null)
            {
                return "[NULL]";
            }

            // The status is cast through uint before becoming MbnError. If the value matches no
            // named MbnError member, string.Format prints its number instead of a name.
            var mbnErrorCode = (MbnError)(uint)eventExArgs.Status;
            string str = string.Format("[RequestId={0};Status={1}]", eventExArgs.RequestId, mbnErrorCode);
            return str;
        }

        internal static string ToString(MbbConnection connection)
        {
            if (connection == null)
            {
                return "[NULL]";
            }

            string str = string.Format("[ConnectionId={0};State={1};VoiceCallState={2}]", connection.ConnectionId, connection.State, connection.VoiceCallState);
            return str;
        }
    }
}
