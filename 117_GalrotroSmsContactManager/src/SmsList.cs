/*
 * Manages stored SMS messages by folder and keeps no message data in memory: every read, write,
 * count and listing goes through DatabaseFunctions. Folders are stored as plain strings.
 * GetFolderName turns an SmsFolder value into the stored name, using the enum name for the five
 * built-in folders and the userfolders names for User1 to User3. Removal works in two stages: a
 * message is first moved to Deleted, and only a later removal deletes it.
 */
using System;
using System.Collections.Generic;

using Galrotro.SmsContactManager;
using System.Data;

namespace Galrotro.SmsContactManager
{
    public sealed class SmsList
    {
        /// <summary>
        /// Holds the personal folder names behind SmsFolder.User1 to User3 in GetFolderName; the
        /// constructor starts it as a new list.
        /// </summary>
        private PersonalFolders userfolders;
        public PersonalFolders Userfolders
        {
            get { return userfolders; }
            set { userfolders = value; }
        }

        #region Public Methods
        public SmsList()
        {
            userfolders = new PersonalFolders();
        }

        public void Add(Sms sms)
        {
            DatabaseFunctions.InsertSms(sms);
        }

        /// <summary>
        /// A message not yet in Deleted is only moved there with its other fields kept; calling
        /// Remove again on the same id deletes the row.
        /// </summary>
        public void Remove(Guid id)
        {
            Sms sms = DatabaseFunctions.ReadSms(id);

            if (sms.Folder == SmsFolder.Deleted.ToString())
            {
                DatabaseFunctions.DeleteSms(id);
            }
            else
            {
                sms.Folder = SmsFolder.Deleted.ToString();
                DatabaseFunctions.UpdateSms(sms);
            }
        }

        public void ClearDeletedFolder()
        {
            DatabaseFunctions.ClearDeletedFolder();
        }

        /// <summary>
        /// The database call comes first, so if it throws, the old name stays in userfolders.
        /// </summary>
        public void RemovePersonalFolder(string oldFolderName, string newFolderName)
        {
            DatabaseFunctions.UpdateFolder(oldFolderName, newFolderName);
            this.userfolders.Remove(oldFolderName);
        }

        public void Update(Sms sms)
        {
            DatabaseFunctions.UpdateSms(sms);
        }

        public void SetIsRead(Guid id)
        {
            DatabaseFunctions.SetIsRead(id);
        }

        /// <summary>
        /// Reads the current message and rewrites only its folder, Info and State, so the moved
        /// message keeps no earlier info or state.
        /// </summary>
        public void MoveToFolder(Guid id, SmsFolder toFolder)
        {
            string toFolderName = GetFolderName(toFolder);

            Sms sms = ReadSms(id);

            sms.Folder = toFolderName;
            sms.Info = string.Empty;
            sms.State = SmsState.None;

            DatabaseFunctions.UpdateSms(sms);
        }

        /// <summary>
        /// Each id gets its own read and update, so an exception partway through leaves the earlier
        /// ids already moved.
        /// </summary>
        public void MoveToFolder(MoveSms moveSms)
        {
            foreach(Guid id in moveSms.IdList)
            {
                MoveToFolder(id, moveSms.Destination);
            }
        }
        #endregion

        #region Public indexer
        public Sms this[Guid id]
        {
            // Same lookup as ReadSms(id), with no folder check.
            get { return DatabaseFunctions.ReadSms(id); }
        }
        #endregion

        #region Get SMS Methods
        
        /// <summary>
        /// Reads the sms from database.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public Sms ReadSms(Guid id)
        {
            return DatabaseFunctions.ReadSms(id);
        }
        /// <summary>
        /// Read the specified SMS from the database, but with a folder-check.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="folder">The folder.</param>
        /// <returns></returns>
        /// <exception cref="FormatException">The SMS is not in the specified folder.</exception>
        public Sms ReadSms(Guid id, string folder)
        {
            Sms sms = ReadSms(id);

            // Uses an exact, case-sensitive string comparison against the stored folder name.
            if (sms.Folder == folder)
            {
                return sms;
            }
            else
            {
                throw new FormatException("Invalid Folder:" + sms.ToString() + "; Requested folder:" + folder);
            }
        }
        #endregion

        #region Get number of SMSes methods
        public int GetNumberOfSMSes(string folderName)
        {
            return DatabaseFunctions.GetNumberOfSMSes(folderName);
        }

        public int GetNumberOfSMSes(SmsFolder smsFolder)
        {
            // The enum is mapped to its stored name first, so None throws
            // ArgumentOutOfRangeException from GetFolderName before any database call.
            return GetNumberOfSMSes(GetFolderName(smsFolder));
        }

        public int GetNumberOfUnreadSMSes(SmsFolder smsFolder)
        {
            return DatabaseFunctions.GetNumberOfUnreadSMSes(GetFolderName(smsFolder));
        }
        #endregion

        #region ReadAllSMSes methods
        public DataTable ReadAllSMSes(string folderName)
        {
            return DatabaseFunctions.ReadAllSMSes(folderName);
        }
        #endregion

        #region FolderList methods
        public List<Sms> FolderList(SmsFolder smsFolder)
        {
            return DatabaseFunctions.FolderList(GetFolderName(smsFolder));
        }
        #endregion

        #region To string methods
        /// <summary>
        /// Concatenates the five built-in folders in fixed order, then personal folders only as far
        /// as userfolders holds names; with a count of 2, User1 and User2 are added and User3 is
        /// not.
        /// </summary>
        public override string ToString()
        {
            string result = String.Empty;

            result += ToString(SmsFolder.Inbox);
            result += ToString(SmsFolder.Drafts);
            result += ToString(SmsFolder.Outbox);
            result += ToString(SmsFolder.Sent);
            result += ToString(SmsFolder.Deleted);

            int count = userfolders.Count();
            if (count > 0)
            {
                result += ToString(SmsFolder.User1);
            }
            if (count > 1)
            {
                result += ToString(SmsFolder.User2);
            }
            if (count > 2)
            {
                result += ToString(SmsFolder.User3);
            }
            return result;
        }

        //Loads the requested SMSes folder from database into a string
        public string ToString(string folderName)
        {
            return DatabaseFunctions.SMSesToString(folderName);
        }

        public string ToString(SmsFolder smsFolder)
        {
            return this.ToString(GetFolderName(smsFolder));
        }
        #endregion

        #region Helping methods

        /// <summary>
        /// Built-in folders are stored under their enum names, so SmsFolder.Sent becomes "Sent".
        /// User1, User2 and User3 read userfolders at index 1, 2 and 3.
        /// </summary>
        private string GetFolderName(SmsFolder smsFolder)
        {
            string result;
            switch (smsFolder)
            {
                // SmsFolder.InboxFolder has the same value as Inbox, so it lands here too and also
                // maps to "Inbox".
                case SmsFolder.Inbox:
                case SmsFolder.Drafts:
                case SmsFolder.Outbox:
                case SmsFolder.Sent:
                case SmsFolder.Deleted:
                    result = smsFolder.ToString();
                    break;
                case SmsFolder.User1:
                    result = Userfolders[1];
                    break;
                case SmsFolder.User2:
                    result = Userfolders[2];
                    break;
                case SmsFolder.User3:
                    result = Userfolders[3];
                    break;
                // None and any value outside the enum's named members end here and throw.
                default:
                    throw new ArgumentOutOfRangeException("smsFolder", "Invalid folder: " + smsFolder.ToString());
            }
            return result;
        }
        #endregion
    }
}
