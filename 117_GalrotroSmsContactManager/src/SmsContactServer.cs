using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;
using EnvironmentData = Galrotro.Platform.EnvironmentData;

namespace Galrotro.SmsContactManager
{
    /// <summary>
    /// The main program's side of the SMS store: an instance opens the user's database (a copy
    /// of the empty template) and looks up the orders (new sms) for the notification; the static
    /// members store incoming sms and the send states of outgoing ones.
    /// An sms's State is the order: New for a notification, Sending, ReplyTo and View for the
    /// SMS application.
    /// </summary>
    public sealed class SmsContactServer : IDisposable
    {
        /// <summary> Name of the user's database in the user profile directory </summary>
        private const string DatabaseName = "GalrotroMobileBroadband.mdb";

        /// <summary>
        /// Opens the user's database; the first start copies it from the template database.
        /// Orders left over from an earlier run are reset.
        /// </summary>
        public SmsContactServer()
        {
            IFileSystemData fileSystem = EnvironmentData.GetInstance().FileSystem;
            string fileName = fileSystem.UserProfileDirectory + DatabaseName;
            if (!File.Exists(fileName))
            {
                DatabaseFunctions.Logger.Log(TraceLevel.Info, "SmsContactServer: copy " + fileSystem.TemplateDatabase + " to " + fileName);
                File.Copy(fileSystem.TemplateDatabase, fileName);
            }
            DatabaseFunctions.OpenConnection(fileName);
            DatabaseFunctions.ResetServerSmsState();
            SmsContactAccessor.ListContact = new ContactList();
        }

        /// <summary> Closes the database </summary>
        public void Dispose()
        {
            SmsContactAccessor.ListContact = null;
            DatabaseFunctions.CloseConnection();
        }

        #region Orders for the main program
        /// <summary> True if an sms waits for its notification </summary>
        public bool HasOrders()
        {
            return DatabaseFunctions.GetNumberOfServerSmsOrders() > 0;
        }

        /// <summary>
        /// Takes the newest sms waiting for its notification and resets its order;
        /// null if none waits.
        /// </summary>
        public Sms ServerLookup()
        {
            List<Sms> orders = DatabaseFunctions.ReadServerSmsOrders();
            if (orders.Count == 0)
            {
                return null;
            }
            Sms sms = orders[0];
            DatabaseFunctions.UpdateSmsState(sms.Id, SmsState.None, sms.Info);
            sms.State = SmsState.None;
            return sms;
        }

        /// <summary> Number of unread sms in a folder </summary>
        /// <param name="folderName">Folder name, for example "Inbox"</param>
        public int GetNumberOfUnreadSMSes(string folderName)
        {
            return DatabaseFunctions.GetNumberOfUnreadSMSes(folderName);
        }

        /// <summary>
        /// Returns the display name of the contact with this phone number, or the phone number
        /// itself (Sms.UnknownContact for an unknown sender) when no contact has it.
        /// </summary>
        /// <param name="phone">Phone number</param>
        public string GetNameOfPhone(string phone)
        {
            return DatabaseFunctions.GetNameOfPhone(phone);
        }
        #endregion

        #region Orders for the SMS application
        /// <summary> Orders the SMS application to reply to this sms </summary>
        /// <param name="id">Sms identifier</param>
        public void ReplyTo(Guid id)
        {
            Sms sms = DatabaseFunctions.ReadSms(id);
            DatabaseFunctions.UpdateSmsState(id, SmsState.ReplyTo, sms.Info);
        }

        /// <summary> Orders the SMS application to show this sms </summary>
        /// <param name="id">Sms identifier</param>
        public void View(Guid id)
        {
            Sms sms = DatabaseFunctions.ReadSms(id);
            DatabaseFunctions.UpdateSmsState(id, SmsState.View, sms.Info);
        }
        #endregion

        #region Incoming sms
        /// <summary> Stores a received sms, unread, in the Inbox, with the order New </summary>
        /// <param name="id">Unique identifier</param>
        /// <param name="fromTo">Sender</param>
        /// <param name="message">Contents</param>
        /// <param name="timeCreated">Time stamp of the service centre</param>
        /// <param name="replyTo">Reply address</param>
        /// <param name="info">Extra information</param>
        public static void NewSms(Guid id, string fromTo, string message, DateTime timeCreated, string replyTo, string info)
        {
            Sms sms = new Sms();
            sms.Id = id;
            sms.FromTo = fromTo;
            sms.Message = message;
            sms.TimeCreated = timeCreated;
            sms.Folder = SmsFolder.Inbox.ToString();
            sms.IsRead = false;
            sms.State = SmsState.New;
            sms.ReplyTo = replyTo;
            sms.Info = info;
            Store.Add(sms);
        }

        /// <summary> Returns the sms of the Inbox that arrived after a time, read, unread or all </summary>
        /// <param name="arrivedAfter">Only sms created after this time</param>
        /// <param name="read">Which sms by their read status</param>
        public static ReadOnlyCollection<SMS> ReadInbox(DateTime arrivedAfter, SmsReadStatus read)
        {
            List<SMS> result = new List<SMS>();
            foreach (Sms sms in Store.FolderList(SmsFolder.Inbox))
            {
                if (sms.TimeCreated <= arrivedAfter
                    || (read == SmsReadStatus.NotRead && sms.IsRead)
                    || (read == SmsReadStatus.Read && !sms.IsRead))
                {
                    continue;
                }
                result.Add(new SMS(sms.Id, sms.FromTo, sms.Message, sms.Folder, sms.IsRead, sms.TimeCreated));
            }
            return result.AsReadOnly();
        }

        /// <summary> Moves an sms to Deleted; one already there is removed for good </summary>
        /// <param name="id">Sms identifier</param>
        public static void Delete(Guid id)
        {
            Store.Remove(id);
        }
        #endregion

        #region Outgoing sms
        /// <summary> Stores an sms </summary>
        /// <param name="sms">Sms with its folder and state</param>
        public static void InsertSms(Sms sms)
        {
            Store.Add(sms);
        }

        /// <summary> Marks an sms as being sent </summary>
        /// <param name="id">Sms identifier</param>
        public static void SetSendingState(Guid id)
        {
            DatabaseFunctions.UpdateSmsState(id, SmsState.Sending, string.Empty);
        }

        /// <summary> Moves a sent sms to Sent </summary>
        /// <param name="id">Sms identifier</param>
        public static void SentOk(Guid id)
        {
            DatabaseFunctions.SmsSentOk(id);
        }

        /// <summary> Marks an sms whose sending failed, with the error </summary>
        /// <param name="id">Sms identifier</param>
        /// <param name="error">Error information</param>
        public static void SentError(Guid id, string error)
        {
            DatabaseFunctions.UpdateSmsState(id, SmsState.SendCompletedWithError, error);
        }
        #endregion

        private static readonly SmsList smsList = new SmsList();

        /// <summary>
        /// The store's sms list. Mono has no OleDb, the store's (Jet) access: a command it half-builds
        /// ends the process when finalized, so there the store fails before DatabaseFunctions is
        /// reached, as a store that can't be opened fails (the main program does not open it either).
        /// </summary>
        private static SmsList Store
        {
            get
            {
                if (Type.GetType("Mono.Runtime") != null)
                    throw new NotSupportedException("OleDb is not implemented: no SMS store");
                return smsList;
            }
        }
    }
}
