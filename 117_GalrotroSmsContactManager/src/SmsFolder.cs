namespace Galrotro.SmsContactManager
{
    /// <summary>
    /// Folder identities; User1 to User3 map to personal folder names.
    /// </summary>
    public enum SmsFolder { None, Inbox, Drafts, Outbox, Sent, Deleted, User1, User2, User3,

        // Names the application host uses
        InboxFolder = Inbox,
    }
}
