/*
 * Worker thread that collects contacts from one source, the SIM, the device memory or one of two
 * Outlook address books, into ContactList while a progress window is shown. Run picks the reader
 * from importType, then reports RC, Error and timing through OnWorkerThreadTerminated on the
 * worker thread. The list is only complete once that event has fired.
 */
using System;
using System.Threading;
using Galrotro.Platform;
using Galrotro.LogEngine;
using Galrotro.Data;
using Galrotro.Common;
using Galrotro.CommonDialogs.Notifications;
using Galrotro.SmsContactManager;
using System.Collections.Generic;

namespace Galrotro.CommonDialogs
{
    public class ImportContactsThread : BaseThread
    {
        public event EventHandler<WorkerThreadEventArgs> OnWorkerThreadTerminated;
        private List<Contact> contactList;
        private ExportImportType importType;

        private SmsContactClient smsClient;

        /// <summary>
        /// All contacts to process
        /// </summary>
        public List<Contact> ContactList
        {
            // Run replaces the field with a new list, so a reference taken before Run starts does
            // not see the imported contacts; read it after termination.
            get { return contactList; }
            set { contactList = value; }
        }

        public ImportContactsThread(
            IConnectionServices iCS,
            ref List<Contact> contactList,
            ExportImportType importType,
            SmsContactClient smsClient,
            string title,
            string description)
            : base(iCS, true, title, description, true)
        {
            this.importType = importType;
            this.smsClient = smsClient;
            // This empty list is discarded when Run starts, which assigns a new one.
            this.contactList = new List<Contact>();

            // Needs no null check; the base constructor was given true, so the window exists.
            ProgressMessage.UseTimer = true;

            CurrentThread = new System.Threading.Thread(new ThreadStart(Run));

            // Set Culture
            CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

            CurrentThread.IsBackground = true;
            CurrentThread.Name = "IMPC";
        }

        private void Run()
        {
            // Workerthread eventargs
            WorkerThreadEventArgs eventArgs;

            // The using block disposes the tracer only after finally, so it is still open when the
            // event is raised.
            using (Tracer myTracer = new Tracer(Name))
            {
                try
                {
                    // Start Thread
                    RC = Returncode.Initialized;
                    StartTime = DateTime.Now;


                    // Get number of contacts to import
                    contactList = new System.Collections.Generic.List<Contact>();
                    // FromSIM reads with InOut and FromDevice with InDevForInOut; an importType
                    // without a case leaves the list empty and still ends Successful.
                    switch (importType)
                    {
                        case ExportImportType.FromSIM:
                            ImportFromSimOrDevice(ContactsOption.InOut, myTracer, contactList);
                            break;
                        case ExportImportType.FromDevice:
                            ImportFromSimOrDevice(ContactsOption.InDevForInOut, myTracer, contactList);
                            break;
                        case ExportImportType.FromOutlook:
                            smsClient.ImportFromOutlook(contactList);
                            break;
                        case ExportImportType.FromOutlookExpress:
                            {
                                smsClient.ImportFromOutlookExpress(contactList);
                            }
                            break;
                    }

                    // End Thread
                    RC = Returncode.Successful;
                }
                catch (ContactsException exM)
                {
                    myTracer.WriteErrorLine(exM.ToString());
                    Error = exM;
                    RC = Returncode.Exception;
                }
                catch (Exception ex)
                {
                    // Other exceptions are replaced by a generic command-failed error; the
                    // original text only reaches the tracer.
                    myTracer.WriteErrorLine(ex.ToString());
                    QualaliaException exN = new QualaliaException(MessageID.contacts_commandfailed);
                    Error = exN;
                    RC = Returncode.Exception;
                }
                finally
                {
                    CurrentThreadHandle.Set();
                    EndTime = DateTime.Now;

                    if (OnWorkerThreadTerminated != null)
                    {
                        // Handlers run on the worker thread; when RC is Exception the list may
                        // hold only the entries appended before the failure.
                        eventArgs = new WorkerThreadEventArgs(RC, Error, StartTime, EndTime);
                        OnWorkerThreadTerminated(this, eventArgs);
                    }
                }
            }
        }
    }
}
