/*
 * Runs the steps for adding a WAN device, and wraps single modem operations as Request objects.
 * AddDeviceDialog keeps the adding state in the DeviceManager and the IsNew flags on the profile's
 * WAN entries. Watch starts adding, and Selected records the chosen type. Search probes in a loop
 * until a device shows up or the user cancels. Then either Completed or the cancel cleanup puts
 * the state back to NotAdding. Each Request subclass stores its inputs in fields, calls through in
 * Execute, and keeps any result in a field that its properties expose once Execute has run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.DataAccessor;
using Galrotro.WwanWrapper;
using Galrotro.WwanWrapper.Data;
using Galrotro.Platform;
using Galrotro.Base.Factory;
using Galrotro.Base.Contracts;
using Galrotro.Vpn;
using Galrotro.SettingsManager;
using Galrotro.ReportingManager;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Obridex
{
    /// <summary>
    /// Keeps two flags that link the UI thread and the probing loop: cancelled is set by Cancelled
    /// and read by Search, and waiting is true only while Search is looping.
    /// </summary>
    internal sealed class AddDeviceDialog
    {
        internal AddDeviceDialog()
        {
            cancelled = false;
            selectedDeviceType = DeviceType.None;
        }

        /// <summary>
        /// Predicate for Cancel: matches every WAN entry still flagged new, so none of the entries
        /// found during an abandoned add are kept.
        /// </summary>
        private bool FilterNew( WanDevice daDev )
        {
            return daDev.IsNew;
        }

        /// <summary>
        /// Matches new entries of a type other than the chosen one. With a chosen type of Obridex,
        /// a new entry of any other type matches and is removed. With DeviceType.None nothing
        /// matches, so every new entry stays.
        /// </summary>
        private bool FilterNotSelected( WanDevice daDev )
        {
            return daDev.IsNew &&
                selectedDeviceType != DeviceType.None &&
                daDev.Type != selectedDeviceType;
        }

        /// <summary>
        /// Clears IsNew on the profile's existing WAN entries before probing starts.
        /// </summary>
        internal void Watch()
        {
            using(new Tracer())
            {
                DM.AddingWanDevice = AddingState.Adding;
                MisaliaSettings.Profile.Wans.SetIsNew(false);
            }
        }

        /// <summary>
        /// Must run before Search for the choice to count, because Search reads selectedDeviceType
        /// to pick the probe method and FilterNotSelected reads it to prune entries.
        /// </summary>
        internal void Selected( ConnectivityType ct, DeviceType dt )
        {
            using(new Tracer())
            {
                LG.Log(TraceLevel.Info, "ConnectivityType=" + ct.ToString() + "; DeviceType=" + dt.ToString());
                selectedDeviceType = dt;
            }
        }

        /// <summary>
        /// Blocks the calling thread until probing finds a device or the user cancels. It returns
        /// true on success and false after running the cancel cleanup itself.
        /// </summary>
        internal bool Search()
        {
            using(new Tracer())
            {
                waiting = true;

                ProbeMethod p;
                // Only a Obridex choice or no choice asks for the complete probe. Any other type
                // skips unsupported new devices.
                if(selectedDeviceType == DeviceType.Obridex || selectedDeviceType == DeviceType.None)
                {
                    p = ProbeMethod.Complete;
                }
                else
                {
                    p = ProbeMethod.ExcludeUnsupportedNewDevices;
                }

                // Enters the adding state only when it is not already set, so a Watch call made
                // earlier is not repeated.
                if(DM.AddingWanDevice == AddingState.NotAdding)
                {
                    this.Watch();
                }

                // Probes, then stops on KnownDeviceInserted, NewDeviceNotConfirmed or a cancel;
                // otherwise it sleeps 3 seconds and probes again. A cancel set during the sleep
                // takes effect when the loop condition is next checked.
                do
                {
                    if(cancelled)
                    {
                        break;
                    }
                    DM.DetectAndProbeDevices(p, selectedDeviceType);
                    if(DM.AddingWanDevice == AddingState.KnownDeviceInserted ||
                        DM.AddingWanDevice == AddingState.NewDeviceNotConfirmed ||
                        cancelled)
                    {
                        break;
                    }
                    Thread.Sleep(3 * 1000);
                }
                while(!cancelled);

                // Once waiting is false, a later Cancelled call no longer relies on this method
                // and queues the cleanup through the synchronizer instead.
                waiting = false;

                // A cancel seen by the loop is cleaned up here on this thread, which matches
                // Cancelled returning true while waiting.
                if(cancelled)
                {
                    Cancel();
                    return false;
                }

                // On success, keeps only new entries of the chosen type (or all of them if no type
                // was chosen), then reports the insertion event.
                MisaliaSettings.Profile.Wans.Remove(FilterNotSelected);
                RM.AddWanEventType(EventType.NetworkDeviceInserted);
                return true;
            }
        }

        /// <summary>
        /// Does nothing when not adding. Because it ends by setting NotAdding, any later call
        /// returns at once. The new entries must be removed before IsNew is cleared; the other
        /// order would leave FilterNew nothing to match.
        /// </summary>
        private void Cancel()
        {
            if(DM.AddingWanDevice == AddingState.NotAdding)
            {
                return;
            }

            using(new Tracer())
            {
                MisaliaSettings.Profile.Wans.Remove(FilterNew);
                DM.AddingWanDevice = AddingState.NotAdding;
                MisaliaSettings.Profile.Wans.SetIsNew(false);
                DM.EstablishCurrentDevice(null);
                RM.AddWanEventType(EventType.AddNetworkDeviceCancelled);
            }
        }

        /// <summary>
        /// Returns true when Search is looping and will run Cancel itself. Otherwise it asks the
        /// Synchronizer to run Cancel through CancelSyncEventArgs and returns false.
        /// </summary>
        internal bool Cancelled()
        {
            using(new Tracer())
            {
                cancelled = true;

                if(!waiting)
                {
                    SY.RequestSync(this, new CancelSyncEventArgs());
                }

                return waiting; /* if it is waiting, Cancel will done in Search */
            }
        }

        /// <summary>
        /// NetworkAvailable is checked before NoService, so when both callback bits are set only
        /// the available state is reported. A new device still waiting for confirmation is marked
        /// confirmed before the adding state is reset to NotAdding.
        /// </summary>
        internal void Completed()
        {
            using(new Tracer())
            {
                if((DM.Callbacks & CallbackState.NetworkAvailable)
                        != CallbackState.NotSet)
                {
                    RM.SetWanConState(ResourceManager.ExtState.NetworkAvailable);
                }
                else if((DM.Callbacks & CallbackState.NoService) != CallbackState.NotSet)
                {
                    RM.WanConState = State.NoSuitableNetwork;
                }
                if(DM.AddingWanDevice == AddingState.NewDeviceNotConfirmed)
                {
                    DM.AddingWanDevice = AddingState.NewDeviceConfirmed;
                }
                DM.EstablishCurrentDevice(null);
                MisaliaSettings.Profile.Wans.SetIsNew(false);
                DM.AddingWanDevice = AddingState.NotAdding;
            }
        }

        /// <summary>
        /// Execute casts sender to AddDeviceDialog, so the sender passed to RequestSync must be the
        /// dialog itself, as Cancelled does with this.
        /// </summary>
        private class CancelSyncEventArgs : SyncEventArgs
        {
            public override void Execute( object sender )
            {
                AddDeviceDialog uds = (AddDeviceDialog)sender;
                uds.Cancel();
            }
        }

        private static ObraTo CS { get { return ObraTo.CS; } }
        private static Synchronizer SY { get { return ObraTo.SY; } }
        private static DeviceManager DM { get { return ObraTo.DM; } }
        private static SessionManager SM { get { return ObraTo.SM; } }
        private static ResourceManager RM { get { return ObraTo.RM; } }
        private static Logger LG { get { return ObraTo.logger; } }

        /// <summary>
        /// Set by Cancelled and never reset, so an instance cannot be searched again after a
        /// cancel.
        /// </summary>
        private bool cancelled;
        private bool waiting;
        // from GUI
        private DeviceType selectedDeviceType;
    }

    /// <summary>
    /// Replays a sync event on the request path by calling the stored event args with the stored
    /// sender. Only sender is serialized, because the args field is marked NonSerialized.
    /// </summary>
    [Serializable]
    internal sealed class M3SyncRequest : Request
    {
        internal M3SyncRequest() { }

        internal M3SyncRequest( object sender, ObraTo.ISyncRequestEventArgs syncRequestEventArgs, AsyncCallbackEx client, object state )
            : base(state, client)
        {
            this.sender = sender;
            this.syncRequestEventArgs = syncRequestEventArgs;
        }

        internal override void Execute(object state)
        {
            syncRequestEventArgs.Execute(sender);
        }

        private object sender;
        [NonSerialized()]
        private ObraTo.ISyncRequestEventArgs syncRequestEventArgs;
    }

    /// <summary>
    /// Sends one USSD command string through the given command object. It stores no result; the
    /// parameterless constructor leaves both fields null.
    /// </summary>
    [Serializable]
    internal sealed class SendUssdCommandRequest : Request
    {
        private readonly UssdCommandsOnPelsaTor ussdCommands;
        private readonly string command;

        public SendUssdCommandRequest() { }

        internal SendUssdCommandRequest(UssdCommandsOnPelsaTor ussdCommands, string command, AsyncCallbackEx client, object state)
            : base(state, client)
        {
            this.ussdCommands = ussdCommands;
            this.command = command;
        }

        internal override void Execute(object state)
        {
            ussdCommands.SendUssdCommand(command);
        }
    }

    /// <summary>
    /// Same shape as the USSD request, but the command goes out as an AT command.
    /// </summary>
    [Serializable]
    internal sealed class SendAtCommandRequest : Request
    {
        private readonly AtCommandsOnPelsaTor atCommands;
        private readonly string command;

        public SendAtCommandRequest() { }

        internal SendAtCommandRequest(AtCommandsOnPelsaTor atCommands, string command, AsyncCallbackEx client, object state)
            : base(state, client)
        {
            this.atCommands = atCommands;
            this.command = command;
        }

        internal override void Execute(object state)
        {
            atCommands.SendAtCommand(command);
        }
    }

    /// <summary>
    /// Removes SMS messages through SingleThreadActor.MIII. The setter lets the option be changed
    /// before Execute runs.
    /// </summary>
    [Serializable]
    internal sealed class RemoveSmsMessagesRequest : Request
    {
        private RemoveSmsOption removeOption;

        public RemoveSmsOption RemoveOption
        {
            get { return removeOption; }
            set { removeOption = value; }
        }

        public RemoveSmsMessagesRequest() { }

        internal RemoveSmsMessagesRequest(RemoveSmsOption removeOption, AsyncCallbackEx client, object state)
            : base(state, client)
        {
            this.removeOption = removeOption;
        }

        internal override void Execute(object state)
        {
            SingleThreadActor.MIII.RemoveSmsMessages(removeOption);
        }
    }

    /// <summary>
    /// Removes contacts chosen by the ContactsOption through SingleThreadActor.MIII.
    /// </summary>
    [Serializable]
    internal sealed class RemoveContactsRequest : Request
    {
        private ContactsOption contactsOption;

        public ContactsOption ContactsOption
        {
            get { return contactsOption; }
            set { contactsOption = value; }
        }

        public RemoveContactsRequest() { }

        internal RemoveContactsRequest(ContactsOption contactsOption, AsyncCallbackEx client, object state)
            : base(state, client)
        {
            this.contactsOption = contactsOption;
        }

        internal override void Execute(object state)
        {
            SingleThreadActor.MIII.RemoveContacts(contactsOption);
        }
    }

    /// <summary>
    /// Keeps a reference to the caller's list rather than a copy, so changes made to that list
    /// before Execute are what get saved.
    /// </summary>
    [Serializable]
    internal sealed class SaveContactsRequest : Request
    {
        private ContactsOption option;
        private List<PhonebookEntry> phonebookEntries;

        public SaveContactsRequest() { }

        internal SaveContactsRequest(ContactsOption option, List<PhonebookEntry> phonebookEntries, AsyncCallbackEx client, object state)
            : base(state, client)
        {
            this.option = option;
            this.phonebookEntries = phonebookEntries;
        }

        internal override void Execute(object state)
        {
            SingleThreadActor.MIII.SaveContacts(option, phonebookEntries);
        }

        public ContactsOption Option
        {
            get { return option; }
            set { option = value; }
        }

        public List<PhonebookEntry> PhonebookEntries
        {
            get { return phonebookEntries; }
            set { phonebookEntries = value; }
        }
    }

    /// <summary>
    /// ContactList stays null until Execute has run, so callers read it only after the request has
    /// completed.
    /// </summary>
    [Serializable]
    internal sealed class ReadContactsRequest : Request
    {
        private ContactsOption option;
        private List<PhonebookEntry> contactList;

        public ReadContactsRequest() { }

        internal ReadContactsRequest(ContactsOption option, AsyncCallbackEx client, object state)
            : base(state, client)
        {
            this.option = option;
        }

        internal override void Execute(object state)
        {
            contactList = SingleThreadActor.MIII.ReadContacts(option);
        }

        public ContactsOption Option
        {
            get { return option; }
            set { option = value; }
        }

        public List<PhonebookEntry> ContactList
        {
            get { return contactList; }
            set { contactList = value; }
        }
    }

    /// <summary>
    /// Same pattern as the contacts read: PhonebookData holds the result only after Execute.
    /// </summary>
    [Serializable]
    internal sealed class ReadPhonebookDataRequest : Request
    {
        private PhonebookData phonebookData;

        public ReadPhonebookDataRequest() { }

        internal ReadPhonebookDataRequest(AsyncCallbackEx client, object state)
            : base(state, client) { }

        internal override void Execute(object state)
        {
            phonebookData = SingleThreadActor.MIII.ReadPhonebookData();
        }

        public PhonebookData PhonebookData
        {
            get { return phonebookData; }
            set { phonebookData = value; }
        }
    }

    /// <summary>
    /// SmsData is filled by Execute and stays null before it.
    /// </summary>
    [Serializable]
    internal sealed class ReadSmsDataRequest : Request
    {
        private SmsData smsData;

        public ReadSmsDataRequest() { }

        internal ReadSmsDataRequest(AsyncCallbackEx client, object state)
            : base(state, client) { }

        internal override void Execute(object state)
        {
            smsData = SingleThreadActor.MIII.ReadSmsData();
        }

        public SmsData SmsData
        {
            get { return smsData; }
            set { smsData = value; }
        }
    }

    /// <summary>
    /// Passes id, recipient, text, time and send mode unchanged to SendSms. The constructor takes
    /// id first and to before message, so callers must keep that argument order.
    /// </summary>
    [Serializable]
    internal sealed class SendSMSRequest : Request
    {
        private string to;
        private string message;
        private Guid id;
        private DateTime time;
        private SendSmsMode outbox;

        public SendSMSRequest() { }

        internal SendSMSRequest(Guid id, string to, string message, DateTime time, SendSmsMode outbox, AsyncCallbackEx client, object state)
            : base(state, client)
        {
            this.id = id;
            this.time = time;
            this.to = to;
            this.message = message;
            this.outbox = outbox;
        }

        internal override void Execute(object state)
        {
            SingleThreadActor.MIII.SendSms(id, to, message, time, outbox);
        }

        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        public string To
        {
            get { return to; }
            set { to = value; }
        }

        public DateTime Time
        {
            get { return time; }
            set { time = value; }
        }

        public SendSmsMode Outbox
        {
            get { return outbox; }
            set { outbox = value; }
        }
    }

    /// <summary>
    /// Evaluates a message text; Info is null until Execute has stored the SmsInfo result.
    /// </summary>
    [Serializable]
    internal sealed class EvaluateSmsRequest : Request
    {
        private string message;
        private SmsInfo smsInfo;

        public EvaluateSmsRequest() { }

        internal EvaluateSmsRequest(string message, AsyncCallbackEx client, object state)
            : base(state, client)
        {
            this.message = message;
        }

        internal override void Execute(object state)
        {
            smsInfo = SingleThreadActor.MIII.EvaluateSms(message);
        }

        public SmsInfo Info
        {
            get { return smsInfo; }
            set { smsInfo = value; }
        }

        public string Message
        {
            get { return message; }
            set { message = value; }
        }
    }
}
