namespace MbnHelper
{
    /// <summary>
    /// Manages event data logging
    /// </summary>
    internal class mbbDevServicesEvent
    {
        /// <summary>
        /// Data related to event
        /// </summary>
        private static string eventData;

        /// <summary>
        /// Obselete function now. Use DevServCall.GetEvnetData
        /// </summary>
        /// <returns></returns>
        internal static string GetEventData()
        {
            // The read and reset are not locked, so an AddEventData that lands between them is
            // lost. Null is returned when nothing was ever added.
            string eventData = string.Empty;
            eventData = mbbDevServicesEvent.eventData;
            mbbDevServicesEvent.eventData = string.Empty;
            return eventData;
        }

        /// <summary>
        /// Adds new event to the end of event list
        /// </summary>
        /// <param name="newEvent"> New event</param>
        internal static void AddEventData(string newEvent)
        {
            // Events are joined with ';', for example "a" then "b" gives "a;b".
            if (string.IsNullOrEmpty(eventData))
            {
                eventData = newEvent;
            }
            else
            {
                eventData = eventData + ";" + newEvent;
            }
        }
    }
}
