/*
 * Base for the contact and SMS worker threads: it keeps the connection services used to reach the
 * phone, can create and show a progress window, and offers helpers that read contacts from the SIM
 * or device, write contacts back, and check a write against the target's capacity. Closing the
 * progress window for any reason sets the inherited RC to Cancelled and EndLoop to true, which
 * subclasses poll to stop their work. CheckTheLimits reports failure through Error and RC instead
 * of throwing, so callers just return when it yields false.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Galrotro.Platform;
using Galrotro.Common;
using Galrotro.LogEngine;
using Galrotro.Data;
using Galrotro.CommonDialogs.Notifications;
using Galrotro.SmsContactManager;

namespace Galrotro.CommonDialogs
{
    /// <summary>
    /// Summary description for BaseThread.
    /// </summary>
    public class BaseThread : WorkerThread
    {
        readonly Logger logger;
        /// <summary>
        /// Every contact read, capacity query and save goes through this; subclasses also use it to
        /// send SMS.
        /// </summary>
        protected IConnectionServices iCS;
        /// <summary>
        /// Null when no progress bar was requested, and cleared again once a queued close has run,
        /// so each use checks it first.
        /// </summary>
        private ProgressMessage progressMessage;

        public ProgressMessage ProgressMessage
        {
            get { return progressMessage; }
        }

        public BaseThread(IConnectionServices iCS, bool showProgressbar, string title, string description, bool disableCancel)
        {
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Galrotro);
            this.iCS = iCS;
            // With showProgressbar false no window exists and ProgressMessage returns null;
            // subclasses that use it without a check pass true.
            if (showProgressbar)
            {
                //Create progress message
                progressMessage = ProgressMessage.Create(new ProgressBarCreationParams(title, description, String.Empty, 0, 100, 0, disableCancel));
                progressMessage.ProgressBarClosing += new Action<ProgressClosingReason>(ProgressbarIsClosing);
                // Show the progress message
                progressMessage.Show();
            }
        }

        /// <summary>
        /// The reason is ignored: automatic, user and application closes all end the work as
        /// Cancelled.
        /// </summary>
        void ProgressbarIsClosing(ProgressClosingReason reason)
        {
            RC = Returncode.Cancelled;
            EndLoop = true;
        }

        /// <summary>
        /// Post queues the close on the window's synchronization context and returns at once, so
        /// the window closes later on the GUI thread.
        /// </summary>
        public void CloseProgressbar()
        {
            System.Threading.SendOrPostCallback sendOrPostCallbackProgressbar = delegate (object param)
            {
                try
                {
                    // Rechecked inside the callback because an earlier queued close may already
                    // have cleared the field.
                    if (progressMessage != null)
                    {
                        progressMessage.Close();
                        progressMessage = null;
                    }
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Error, ex, "CloseProgressbar");
                }
            };

            if (progressMessage != null)
            {
                // Run on GUI thread
                try
                {
                    progressMessage.SyncContext.Post(sendOrPostCallbackProgressbar, null);
                }
                catch (Exception ex)
                {
                    // If queuing fails it is only logged, and the field keeps its window.
                    logger.Log(TraceLevel.Error, ex, "->CloseProgressbar");
                }
            }
        }

        /// <summary>
        /// Check the DeviceCapacity - the Sim Card can save
        /// </summary>
        /// <param name="option"></param>
        /// <param name="nbToExport"></param>
        /// <returns></returns>
        protected bool CheckTheLimits(ContactsOption option, int nbToExport)
        {
            int nbPlaceFree = 0;
            try
            {
                PhonebookData phonebookData = iCS.ReadPhonebookData();
                // trace
                logger.Log(TraceLevel.Info, "CheckTheLimits: " + phonebookData + Environment.NewLine + "nbExport=" + nbToExport);

                // InOut selects the SIM; every other option is checked as device memory.
                if (option == ContactsOption.InOut)
                {
                    /*
                    Sim card
                    */
                    if (phonebookData.IsReady == InfoMode.Ok && phonebookData.SupportsContactsOnSim)
                    {
                        // -1 is taken as no limit, so any export count passes.
                        if (phonebookData.FreeSimContactsCapacity == -1)
                        {
                            nbPlaceFree = Int32.MaxValue;
                        }
                        else
                        {
                            // The limit is free plus used, the total capacity: with 50 free and
                            // 150 used, 180 contacts pass and 250 fail.
                            nbPlaceFree = phonebookData.FreeSimContactsCapacity + phonebookData.NumberSimContactsUsed;
                        }
                    }
                    else
                    {
                        Error = new ContactsException("Export",
                            MessageID.contactsSimDeviceMemoryUse, nbPlaceFree, nbToExport);
                        logger.Log(TraceLevel.Error, Error);
                        RC = Returncode.Exception;
                        return false;
                    }
                }
                else
                {
                    /*
                    Device
                    */
                    if (phonebookData.IsReady == InfoMode.Ok && phonebookData.SupportsContactsOnDevice)
                    {
                        nbPlaceFree = phonebookData.FreeDeviceContactsCapacity + phonebookData.NumberDeviceContactsUsed;
                    }
                    else
                    {
                        Error = new ContactsException("Export",
                            MessageID.contactsSimDeviceMemoryUse, nbPlaceFree, nbToExport);
                        logger.Log(TraceLevel.Error, Error);
                        RC = Returncode.Exception;
                        return false;
                    }
                }
                // Equal counts pass; only a larger count fails, reported as insufficient memory.
                if (nbToExport > nbPlaceFree)
                {
                    Error = new ContactsException("Export",
                        MessageID.contactsSimDeviceMemoryInsufficient, nbPlaceFree, nbToExport);
                    logger.Log(TraceLevel.Error, Error);
                    RC = Returncode.Exception;
                    return false;
                }
                // trace
                logger.Log(TraceLevel.Info, ("CheckTheLimits: nbExp=" + nbToExport + ";nbAllowed=" + nbPlaceFree));
                return true;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "CheckTheLimits");
                // Any exception ends in the same memory-use error as an unready target, with
                // nbPlaceFree as far as it got before the throw.
                Error = new ContactsException("Export", MessageID.contactsSimDeviceMemoryUse, nbPlaceFree, nbToExport);
                logger.Log(TraceLevel.Error, Error);
                RC = Returncode.Exception;
                return false;
            }
        }


        /// <summary>
        /// Appends to the caller's list without clearing it, one Contact with a fresh Guid per
        /// entry read; the return value is the number read.
        /// </summary>
        protected int ImportFromSimOrDevice(ContactsOption option, Tracer myTracer, System.Collections.Generic.List<Contact> contactList)
        {
            var fromPhonebookList = iCS.ReadContacts(option);
            foreach (PhonebookEntry phonebookEntry in fromPhonebookList)
            {
                Contact outlookContact = new Contact(Guid.NewGuid(), phonebookEntry.Name, phonebookEntry.Phone);
                contactList.Add(outlookContact);
            }
            return fromPhonebookList.Count;
        }


        /// <summary>
        /// Keeps list order and saves all entries in one SaveContacts call, even when the list is
        /// empty.
        /// </summary>
        protected void WriteContactsToDeviceOrSIM(Tracer myTracer, ContactsOption option, System.Collections.Generic.List<Contact> contactList)
        {
            System.Collections.Generic.List<PhonebookEntry> phoneList = new System.Collections.Generic.List<PhonebookEntry>(contactList.Count);

            foreach (Contact outlookContact in contactList)
            {
                PhonebookEntry phonebookEntry = new PhonebookEntry(outlookContact.DisplayName, outlookContact.Phone);
                phoneList.Add(phonebookEntry);
            }
            iCS.SaveContacts(option, phoneList);
        }

    }
}
