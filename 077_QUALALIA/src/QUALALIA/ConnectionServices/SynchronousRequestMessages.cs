namespace QUALALIA.ConnectionServices
{
    using System;
    using System.Collections.Generic;

    using Galrotro.Data;
    using Galrotro.DataAccessor;

    /// <summary>
    /// ReadContactsRequest class.
    /// </summary>
    [Serializable]
    public sealed class ReadContactsRequest : Request
    {
        /// <summary>
        /// ContactsOption - defines the memory settings for contacts (sim, pc).
        /// </summary>
        private ContactsOption option;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadContactsRequest"/> class.
        /// </summary>
        public ReadContactsRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadContactsRequest"/> class.
        /// </summary>
        /// <param name="option">The option.</param>
        /// <param name="client">The callback client.</param>
        /// <param name="state">The call state.</param>
        internal ReadContactsRequest(ContactsOption option, AsyncCallbackEx client, object state)
            : base(state, client)
        {
            // The constructor only stores the option. The read happens later, when Execute runs on
            // the worker thread.
            this.option = option;
        }

        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <param name="state">The state.</param>
        internal override void Execute(object state)
        {
            // The result is kept on the request for the caller to read after completion, and it
            // stays null until Execute has run. The state argument is not used by any Execute in
            // this file.
            this.contactList = SingleThreadActor.MIII.ReadContacts(option);
        }

        #region Request parameters

        /// <summary>
        /// Gets or sets the option.
        /// </summary>
        /// <value>The option.</value>
        public ContactsOption Option
        {
            get
            {
                return this.option;
            }

            set
            {
                // Execute reads the field when it runs, so changing Option before then changes
                // which memory is read.
                this.option = value;
            }
        }

        /// <summary>
        /// List of Contacts (result of the call).
        /// </summary>
        private List<PhonebookEntry> contactList = null;

        /// <summary>
        /// Gets or sets the contact list.
        /// </summary>
        /// <value>The contact list.</value>
        public List<PhonebookEntry> ContactList
        {
            get
            {
                return this.contactList;
            }

            set
            {
                this.contactList = value;
            }
        }
        #endregion Request parameters
    }

    // End class - ReadContactsRequest

    /// <summary>
    /// SaveContactsRequest class.
    /// </summary>
    [Serializable]
    public sealed class SaveContactsRequest : Request
    {
        /// <summary>
        /// Memory settings for contacts (sim, pc).
        /// </summary>
        private ContactsOption option;

        /// <summary>
        /// List of contacts to be saved.
        /// </summary>
        private List<PhonebookEntry> phonebookEntries;

        /// <summary>
        /// Initializes a new instance of the <see cref="SaveContactsRequest"/> class.
        /// </summary>
        public SaveContactsRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SaveContactsRequest"/> class.
        /// </summary>
        /// <param name="option">The option.</param>
        /// <param name="phonebookEntries">The phonebook entries.</param>
        /// <param name="client">The callback client.</param>
        /// <param name="state">The call state.</param>
        internal SaveContactsRequest(ContactsOption option, List<PhonebookEntry> phonebookEntries, AsyncCallbackEx client, object state)
            : base(state, client)
        {
            this.option = option;
            // The list reference is stored, not copied. Changes the caller makes to the list
            // before Execute runs will be included in what is saved.
            this.phonebookEntries = phonebookEntries;
        }

        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <param name="state">The state.</param>
        internal override void Execute(object state)
        {
            // No result is stored, so completion only shows that the call returned.
            SingleThreadActor.MIII.SaveContacts(option, phonebookEntries);
        }

        #region Request parameters

        /// <summary>
        /// Gets or sets the option.
        /// </summary>
        /// <value>The option.</value>
        public ContactsOption Option
        {
            get
            {
                return this.option;
            }

            set
            {
                this.option = value;
            }
        }

        /// <summary>
        /// Gets or sets the phonebook entries.
        /// </summary>
        /// <value>The phonebook entries.</value>
        public List<PhonebookEntry> PhonebookEntries
        {
            get
            {
                return this.phonebookEntries;
            }

            set
            {
                this.phonebookEntries = value;
            }
        }
        #endregion Request parameters
    }

    // End class - SaveContactsRequest

    /// <summary>
    /// RemoveContactsRequest class.
    /// </summary>
    [Serializable]
    public sealed class RemoveContactsRequest : Request
    {
        /// <summary>
        /// Memory settings for contacts (sim, pc).
        /// </summary>
        private ContactsOption contactsOption;

        #region Request parameters

        /// <summary>
        /// Gets or sets the contacts option.
        /// </summary>
        /// <value>The contacts option.</value>
        public ContactsOption ContactsOption
        {
            get
            {
                return this.contactsOption;
            }

            set
            {
                this.contactsOption = value;
            }
        }
        #endregion Request parameters

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveContactsRequest"/> class.
        /// </summary>
        public RemoveContactsRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveContactsRequest"/> class.
        /// </summary>
        /// <param name="contactsOption">The contacts option.</param>
        /// <param name="client">The callback client.</param>
        /// <param name="state">The call state.</param>
        internal RemoveContactsRequest(ContactsOption contactsOption, AsyncCallbackEx client, object state)
            : base(state, client)
        {
            this.contactsOption = contactsOption;
        }

        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <param name="state">The state.</param>
        internal override void Execute(object state)
        {
            // Only the option is passed and there is no list of entries, so which contacts are
            // removed depends on the option alone.
            SingleThreadActor.MIII.RemoveContacts(contactsOption);
        }
    }

    // End class - RemoveContactsRequest

    /// <summary>
    /// RemoveSmsMessagesRequest class.
    /// </summary>
    [Serializable]
    public sealed class RemoveSmsMessagesRequest : Request
    {
        /// <summary>
        /// Defines which sms messages are removed.
        /// </summary>
        private RemoveSmsOption removeOption;

        #region Request parameters

        /// <summary>
        /// Gets or sets the remove option.
        /// </summary>
        /// <value>The remove option.</value>
        public RemoveSmsOption RemoveOption
        {
            get
            {
                return this.removeOption;
            }

            set
            {
                this.removeOption = value;
            }
        }
        #endregion Request parameters

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveSmsMessagesRequest"/> class.
        /// </summary>
        public RemoveSmsMessagesRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveSmsMessagesRequest"/> class.
        /// </summary>
        /// <param name="removeOption">Remove option</param>
        /// <param name="client">The client.</param>
        /// <param name="state">The state.</param>
        internal RemoveSmsMessagesRequest(RemoveSmsOption removeOption, AsyncCallbackEx client, object state)
            : base(state, client)
        {
            this.removeOption = removeOption;
        }

        /// <summary>
        /// Executes the specified state.
        /// </summary>
        /// <param name="state">The state.</param>
        internal override void Execute(object state)
        {
            // No result is stored. A caller cannot tell from this request how many messages were
            // removed.
            SingleThreadActor.MIII.RemoveSmsMessages(this.removeOption);
        }
    }

    // End class - RemoveSmsMessagesRequest

    /// <summary>
    /// SendUssdCommandRequest class.
    /// </summary>
    [Serializable]
    public sealed class SendUssdCommandRequest : Request
    {
        /// <summary>
        /// Type of ussd command.
        /// </summary>
        private USSD ussdType;

        /// <summary>
        /// Passed as extra parameter to some issd commands.
        /// </summary>
        private string param;

        /// <summary>
        /// Gets or sets the type of the ussd.
        /// </summary>
        /// <value>The type of the ussd.</value>
        public USSD UssdType
        {
            get
            {
                return ussdType;
            }

            set
            {
                ussdType = value;
            }
        }

        /// <summary>
        /// Gets or sets the param.
        /// </summary>
        /// <value>The param.</value>
        public string Param
        {
            get
            {
                return param;
            }

            set
            {
                param = value;
            }
        }

        /// <summary>
        /// Response code
        /// </summary>
        private bool rc;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is RC.
        /// </summary>
        /// <value><c>true</c> if this instance is RC; otherwise, <c>false</c>.</value>
        public bool RC
        {
            get
            {
                return this.rc;
            }

            set
            {
                this.rc = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SendUssdCommandRequest"/> class.
        /// </summary>
        public SendUssdCommandRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SendUssdCommandRequest"/> class.
        /// </summary>
        /// <param name="ussdType">Type of the ussd.</param>
        /// <param name="param">The param.</param>
        /// <param name="client">The callback client.</param>
        /// <param name="state">The call state.</param>
        internal SendUssdCommandRequest(USSD ussdType, string param, AsyncCallbackEx client, object state)
            : base(state, client)
        {
            this.ussdType = ussdType;
            // The parameter is passed on exactly as given, including null for USSD types that take
            // no extra parameter.
            this.param = param;
        }

        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <param name="state">The state.</param>
        internal override void Execute(object state)
        {
            // RC stays false until Execute has run, so reading it before completion looks the same
            // as a false result from the call.
            rc = SingleThreadActor.MIII.SendUssdCommand(ussdType, param);
        }
    }

    // End class - SendUssdCommandRequest

    /// <summary>
    /// SendATCommandRequest class.
    /// </summary>
    [Serializable]
    public sealed class SendATCommandRequest : Request
    {
        /// <summary>
        /// AT command to be sent.
        /// </summary>
        private string atCommand;

        /// <summary>
        /// Gets or sets the at command.
        /// </summary>
        /// <value>The at command.</value>
        public string AtCommand
        {
            get
            {
                return atCommand;
            }

            set
            {
                atCommand = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SendATCommandRequest"/> class.
        /// </summary>
        public SendATCommandRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SendATCommandRequest"/> class.
        /// </summary>
        /// <param name="atCommand">The at command.</param>
        /// <param name="client">The callback client.</param>
        /// <param name="state">The call state.</param>
        internal SendATCommandRequest(string atCommand, AsyncCallbackEx client, object state)
            : base(state, client)
        {
            // The command is passed on unchanged, and no response is kept on this request.
            this.atCommand = atCommand;
        }

        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <param name="state">The state.</param>
        internal override void Execute(object state)
        {
            SingleThreadActor.MIII.SendATCommand(atCommand);
        }
    }

    // End class - SendATCommandRequest

    /// <summary>
    /// Request message to be used in the SSI event framework i.e. the M3Sync functionality.
    /// </summary>
    [Serializable]
    internal sealed class M3SyncRequest : Request
    {
        /// <summary>
        /// The sender of the event.
        /// </summary>
        private object sender;

        /// <summary>
        /// This class is given to the event handlers of this class so that they can perform async work.
        /// </summary>
        [NonSerialized]
        private ObraTo.ISyncRequestEventArgs syncRequestEventArgs;

        /// <summary>
        /// Initializes a new instance of the <see cref="M3SyncRequest"/> class.
        /// </summary>
        internal M3SyncRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="M3SyncRequest"/> class.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="syncRequestEventArgs">The sync request event args.</param>
        /// <param name="client">The callback client.</param>
        /// <param name="state">The call state.</param>
        internal M3SyncRequest(object sender, ObraTo.ISyncRequestEventArgs syncRequestEventArgs, AsyncCallbackEx client, object state)
            : base(state, client)
        {
            this.sender = sender;
            // The event args are marked NonSerialized, so after a serialize and deserialize round
            // trip they are null. Execute would then throw a NullReferenceException. The sender is
            // serialized, so it must itself be serializable whenever the request is serialized.
            this.syncRequestEventArgs = syncRequestEventArgs;
        }

        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <param name="state">The state.</param>
        internal override void Execute(object state)
        {
            // The handler's work runs on the worker thread and receives the sender captured when
            // the request was built.
            syncRequestEventArgs.Execute(sender);
        }
    }

    // End class - M3SyncRequest
}
