/*
 * Worker thread that writes a contact list to the SIM or device memory chosen by option, with a
 * progress window shown from the start. Run optionally reads what the target already holds, passes
 * that and the caller's contacts to SynchroniseWithSim, checks the resulting count against
 * capacity with CheckTheLimits, and writes the result. The outcome goes to RC and Error and is
 * reported at the end through OnWorkerThreadTerminated, raised on the worker thread.
 */
using System;
using System.Threading;
using Galrotro.Platform;
using Galrotro.LogEngine;
using Galrotro.Data;
using Galrotro.Common;
using Galrotro.CommonDialogs.Notifications;
using Galrotro.SmsContactManager;
using Galrotro.DataAccessor;
using System.Collections.Generic;

namespace Galrotro.CommonDialogs
{
    public class ExportsContactsThread : BaseThread
    {
        public event EventHandler<WorkerThreadEventArgs> OnWorkerThreadTerminated;
        ContactsOption option;
        SmsContactClient smsClient;
        List<Contact> myContacts;
        bool add;

        public ContactsOption Option
        {
            get { return option; }
            set { option = value; }
        }

        public ExportsContactsThread(
            IConnectionServices iCS,
            ContactsOption option,
            SmsContactClient smsClient,
            List<Contact> myContacts,
            bool add,
            string title,
            string description)
            : base(iCS, true, title, description, true)
        {
            // Needs no null check because the base constructor was given true for showProgressbar,
            // so the window exists.
            ProgressMessage.UseTimer = true;

            this.option = option;
            this.smsClient = smsClient;
            this.myContacts = myContacts;
            this.add = add;
            CurrentThread = new System.Threading.Thread(new ThreadStart(Run));

            // Set Culture
            CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

            // As a background thread it does not keep the process running if the application exits
            // mid-export.
            CurrentThread.IsBackground = true;
            CurrentThread.Name = "EXPC";
        }

        private void Run()
        {
            WorkerThreadEventArgs eventArgs;

            Tracer myTracer = new Tracer(Name);
            try
            {
                RC = Returncode.Initialized;
                StartTime = DateTime.Now;
                List<Contact> contactsToCreate = new List<Contact>();
                // When add is false, an empty list stands for the target's current entries in
                // SynchroniseWithSim.
                if (add)
                {
                    ImportFromSimOrDevice(option, myTracer, contactsToCreate);
                    // Sync device contacts with existing contacts on Outlook by set all already aded contacts to sent = true
                    // Get only new contacts
                }
                // The third argument is false here, whereas SyncContactThread passes true; only
                // the returned list is counted and written.
                List<Contact> _contactsToCreate = smsClient.SynchroniseWithSim(contactsToCreate, myContacts, false);

                // check the limit
                int nbExport = _contactsToCreate.Count;
                // On false, CheckTheLimits has already set Error and RC to Exception, so returning
                // lets finally report that failure without writing anything.
                if (!CheckTheLimits(option, nbExport))
                {
                    return;
                }

                WriteContactsToDeviceOrSIM(myTracer, option, _contactsToCreate);

                RC = Returncode.Successful;
            }
            catch (ContactsException cM)
            {
                myTracer.WriteErrorLine(cM.ToString());
                Error = cM;
                RC = Returncode.Exception;
            }
            catch (OneParamException oM)
            {
                myTracer.WriteErrorLine(oM.ToString());
                Error = oM;
                RC = Returncode.Exception;
            }
            catch (Exception ex)
            {
                myTracer.WriteErrorLine(ex.ToString());
                QualaliaException exN = new QualaliaException(MessageID.contacts_commandfailed);
                Error = exN;
                RC = Returncode.Exception;
            }
            finally
            {
                // The window is closed before the handle is set and the event raised, unlike
                // SendSmsThread and SyncContactThread, which close it last.
                if (this.ProgressMessage != null)
                {
                    CloseProgressbar();
                }

                CurrentThreadHandle.Set();
                EndTime = DateTime.Now;
                myTracer.Dispose();

                // Handlers run on this worker thread, not the GUI thread.
                if (OnWorkerThreadTerminated != null)
                {
                    eventArgs = new WorkerThreadEventArgs(RC, Error, StartTime, EndTime);
                    OnWorkerThreadTerminated(this, eventArgs);
                }
            }
        }
    }
}
