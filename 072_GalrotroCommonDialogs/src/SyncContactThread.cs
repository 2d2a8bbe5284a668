/*
 * Worker thread that brings the SIM phonebook in line with a caller's contact list. Run reads the
 * SIM contacts, lets SynchroniseWithSim work out which contacts to write, checks the count against
 * SIM capacity, and writes them to the SIM, moving an optional progress window through two steps
 * with their own descriptions. The outcome goes to RC and Error and is reported through
 * OnWorkerThreadTerminated on the worker thread, after which the window is closed.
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
    /// <summary>
    /// Summary description for SyncContactThread.
    /// </summary>
    public sealed class SyncContactThread : BaseThread
    {
        public event EventHandler<WorkerThreadEventArgs> OnWorkerThreadTerminated;
        SmsContactClient smsClient;
        bool showProgressbar;
        string mergeDescription, updateSimdescription;
        List<Contact> myContacts;

        public SyncContactThread(
            IConnectionServices iCS,
            bool showProgressbar,
            SmsContactClient smsClient,
            List<Contact> myContacts,
            string title,
            string description,
            string mergeDescription,
            string updateSimdescription
            )
            : base(iCS, showProgressbar, title, description, true)
        {
            this.showProgressbar = showProgressbar;
            this.smsClient = smsClient;
            this.myContacts = myContacts;
            this.mergeDescription = mergeDescription;
            this.updateSimdescription = updateSimdescription;

            CurrentThread = new System.Threading.Thread(new ThreadStart(Run));

            // Set Culture
            CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

            CurrentThread.IsBackground = true;
            CurrentThread.Name = "SYNC";
        }

        private void Run()
        {
            WorkerThreadEventArgs eventArgs;
            // Created outside any using block and disposed explicitly in finally.
            Tracer myTracer = new Tracer(Name);
            try
            {
                RC = Returncode.Initialized;
                StartTime = DateTime.Now;
                // Post-incremented, so the two updates set the bar to 0 and then 1.
                int currentProgress = 0;
                if (showProgressbar)
                {
                    // Unlike the other threads this is set in Run, and without a null check: it
                    // relies on the base having created the window because showProgressbar was
                    // true.
                    ProgressMessage.UseTimer = true;
                }

                // Read ContactsSim
                List<Contact> contactsSimList = new List<Contact>();
                // Always the SIM: InOut is used for reading, limit checking and writing.
                ImportFromSimOrDevice(ContactsOption.InOut, myTracer, contactsSimList);
                if (showProgressbar && this.ProgressMessage != null)
                {
                    this.ProgressMessage.SetCurrentValue(currentProgress++);
                    this.ProgressMessage.SetDescription(mergeDescription);
                }
                // Synchronise with Outlook contacts, only export differences to SIM
                List<Contact> _contactsToCreate = smsClient.SynchroniseWithSim(contactsSimList, myContacts, true);

                // Check limit
                int nbExport = _contactsToCreate.Count;
                // A false result has already set Error and RC to Exception; finally then reports
                // it and closes the window.
                if (!CheckTheLimits(ContactsOption.InOut, nbExport))
                {
                    return;
                }

                if (showProgressbar && this.ProgressMessage != null)
                {
                    // Second step; the earlier return skips it when the count does not fit.
                    this.ProgressMessage.SetCurrentValue(currentProgress++);
                    this.ProgressMessage.SetDescription(updateSimdescription);
                }
                // Write SimContacts
                WriteContactsToDeviceOrSIM(myTracer, ContactsOption.InOut, _contactsToCreate);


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
                CurrentThreadHandle.Set();
                EndTime = DateTime.Now;
                // Disposed before the event is raised, so handlers run after tracing for this run
                // has ended.
                myTracer.Dispose();
                if (OnWorkerThreadTerminated != null)
                {
                    eventArgs = new WorkerThreadEventArgs(RC, Error, StartTime, EndTime);
                    OnWorkerThreadTerminated(this, eventArgs);
                }
                // Progressbar
                if (showProgressbar && this.ProgressMessage != null)
                {
                    // Closed last, after handlers have run, as in SendSmsThread.
                    CloseProgressbar();
                }
            }
        }
    }
}
