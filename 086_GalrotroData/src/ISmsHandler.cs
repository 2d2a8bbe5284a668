/*
 * Contract for sending, listing, deleting and marking SMS messages; single messages are addressed
 * by Guid, and ReadInbox filters by arrival time and read status.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
    [ComVisible(false)]
    public interface ISmsHandler
    {
        void SendSms(Guid id, String to, String message, DateTime time, SendSmsMode outbox);
        SmsData ReadSmsData();
        void RemoveSmsMessages(RemoveSmsOption remove);
        ReadOnlyCollection<SMS> ReadInbox(DateTime arrivedAfter, SmsReadStatus read);
        void DeleteSms(Guid id);
        void SmsIsRead(Guid id, bool isRead);
    }
}
