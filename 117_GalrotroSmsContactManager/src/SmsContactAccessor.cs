using System;

namespace Galrotro.SmsContactManager
{
    /// <summary>
    /// Static access to the SMS store for callers that do not hold the SmsContactServer; the
    /// store must have been opened by a SmsContactServer.
    /// </summary>
    public static class SmsContactAccessor
    {
        /// <summary> The contact list; null while no SmsContactServer has the store open </summary>
        public static ContactList ListContact
        {
            get { return listContact; }
            internal set { listContact = value; }
        }

        /// <summary> Reads the sms with this id; null if there is none </summary>
        /// <param name="id">Unique identifier</param>
        public static Sms ReadSms(Guid id)
        {
            return DatabaseFunctions.ReadSms(id);
        }

        /// <summary> Writes all fields of the sms to the store </summary>
        /// <param name="sms">Sms, found by its id</param>
        public static void UpdateSms(Sms sms)
        {
            DatabaseFunctions.UpdateSms(sms);
        }

        private static ContactList listContact;
    }
}
