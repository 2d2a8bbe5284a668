/*
 * Polls an SMS contact server for newly arrived messages and shows a popup for each one. It also
 * shows a tray icon while unread inbox messages remain, and sends popup and tray clicks on to
 * starting the SMS application and replying to, viewing or deleting the message. SmsEventsLookup
 * is the entry point called from outside: it fetches an arrived message into arrivedSms.
 * ShowNotificationWindow then moves that message into lastNotificationSms, replaces any earlier
 * popup and queues a background SIM-capacity check. That check sets a flag, and the next
 * SmsEventsLookup call reads it to ask whether to clear the SIM; the removal itself runs on the
 * thread pool. Popup and tray state is guarded by one static lock, and the constructor must run
 * before lookups so that the server and tray exist.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.CommonDialogs;
using Galrotro.CommonDialogs.Notifications;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Resources;
using Galrotro.SmsContactManager;
using SmsNotification = Galrotro.CommonDialogs.Notifications.SmsNotification;

namespace QUALALIA.ApplicationHost.Impl
{
    /// <summary>
    /// class for SMS Reading and Notifying in the MobileBroadband Desktop Application
    /// </summary>
    internal class SmsHandler
    {

        /// <summary>
        /// Static, so every SmsHandler instance shares this lock; C# locks are re-entrant on one
        /// thread, which lets SmsEventsLookup call ShowNotificationWindow and
        /// DisposeNotificationWindow while already holding it.
        /// </summary>
        private static readonly object lockSmsNotification = new object();

        readonly Logger logger;

        /// <summary>
        /// Filled by SmsEventsLookup from the server and consumed by ShowNotificationWindow, which
        /// moves it into lastNotificationSms and nulls it here.
        /// </summary>
        private Sms arrivedSms = null;

        /// <summary>
        /// Written by the thread-pool capacity check and read, then reset, by the next
        /// SmsEventsLookup call, so one positive check leads to at most one prompt.
        /// </summary>
        bool askCheckNoSpaceOnSim = false;

        /// <summary>
        /// The message behind the current popup; DisposeNotificationWindow clears it, and the tray
        /// double-click tests it to choose between viewing a message and only opening the app.
        /// </summary>
        private Sms lastNotificationSms;
        private SmsSystrayNotification systrayNotification;
        private SmsContactServer server;
        private bool smsAllowed;
        private SmsNotification smsNotificationWindow;
        private readonly ISmsHandler smsCoreOverRemoting;
        private ISmsAppStarter smsAppStarter;
        private readonly PeriodicUpdater periodicUpdater;
        /// <summary>
        /// Milliseconds handed to the popup; the 7000 default is overwritten from the operator
        /// profile during construction.
        /// </summary>
        private int smsNotificationTimeout = 7000;

        /// <summary>
        /// The server is opened before the tray is built; if SMS is not allowed the tray stays null
        /// and every SmsEventsLookup call returns at once.
        /// </summary>
        internal SmsHandler(ISmsHandler smsCoreOverRemoting, ServiceManager serviceManager, PeriodicUpdater periodicUpdater, ISmsAppStarter smsAppStarter)
        {
            // Init instance variables
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Application);
            this.smsCoreOverRemoting = smsCoreOverRemoting;
            this.periodicUpdater = periodicUpdater;
            this.smsAppStarter = smsAppStarter;

            InitializeSmsContactServer();

            InitializeSystrayNotification();
        }

        #region Initializations and finalizations

        private void InitializeSmsContactServer()
        {
            // Read before the runtime check, so the timeout is set even when no server is opened.
            smsNotificationTimeout = OpcoSettings.Profile.SmsData.NotificationTime;
            
            // Mono has no OleDb, the SMS store's (Jet) access, and its half-built commands end the
            // process when finalized: under Mono the server is not opened and stays null.
            if (Type.GetType("Mono.Runtime") == null)
                server = new SmsContactServer();
        }

        /// <summary>
        /// After disposing, the field is set to null, so a second call does nothing; if Dispose
        /// throws, the exception is logged and the field keeps its reference.
        /// </summary>
        internal void CloseSmsContactServer()
        {
            try
            {
                if (server != null)
                {
                    server.Dispose();
                    server = null;
                }
            }
            catch (System.Exception exception)
            {
                logger.Log(TraceLevel.Error, exception, "CloseSmsContactServer");
            }
        }

        /// <summary>
        /// Prevents building the tray twice; it is set only when setup completes without an
        /// exception, so a failed attempt can run again.
        /// </summary>
        private bool isInitializeSmsHandlerCalled = false;
        private void InitializeSystrayNotification()
        {
            try
            {
                if (isInitializeSmsHandlerCalled)
                {
                    return;
                }

                // Get SMS settings
                smsAllowed = SmsSettings.SmsAllowed;

                // Init instance variables
                if (smsAllowed)
                {
                    // The icon starts hidden and only ShowNotificationWindow makes it visible; a
                    // double-click views the last notified message, while the menu item just opens
                    // the SMS app.
                    systrayNotification = new SmsSystrayNotification();

                    // Hide icon
                    systrayNotification.NotifyIconNewSMS.Visible = false;
                    systrayNotification.NotifyIconNewSMS.DoubleClick += new EventHandler(SmsNotifyIconNewSMS);
                    systrayNotification.ToolStripMenuItemopenSMSClient.Click += new EventHandler(SmsNotifyIconOpenSmsClient);
                }

                isInitializeSmsHandlerCalled = true;
            }
            catch (System.Exception exception)
            {
                logger.Log(TraceLevel.Error, exception, "InitializeSmsHandler");
            }
        }

        private bool isTerminateSmsHandlerCalled = false;
        /// <summary>
        /// Runs once: the flag is set before cleanup starts, so a cleanup that throws is not
        /// retried. Hiding the icon has its own empty catch, so the popup is still disposed if
        /// touching the icon fails.
        /// </summary>
        internal void TerminateSystrayNotification()
        {
            try
            {
                if (isTerminateSmsHandlerCalled)
                {
                    return;
                }

                isTerminateSmsHandlerCalled = true;

                // Close resources
                try
                {
                    if (systrayNotification.NotifyIconNewSMS != null)
                    {
                        systrayNotification.NotifyIconNewSMS.Visible = false;
                    }
                }

                catch { }

                // Disposes any open popup and clears lastNotificationSms before the tray object is
                // dropped.
                DisposeNotificationWindow();

                systrayNotification = null;
            }
            catch (System.Exception exception)
            {
                logger.Log(TraceLevel.Error, exception, "TerminateSmsHandler");
            }
        }

        #endregion

        #region Public



        /// <summary>
        /// Each call does up to three things in order: it shows a popup for a newly shipped
        /// message, hides the tray icon once the inbox has no unread messages, and asks the
        /// SIM-capacity question if an earlier background check flagged it.
        /// </summary>
        internal void SmsEventsLookup()
        {
            if (!smsAllowed || systrayNotification == null)
            {
                return;
            }

            lock (lockSmsNotification)
            {
                try
                {
                    // The server is null under Mono, so lookups end here and only the tray
                    // remains.
                    if (server == null)
                    {
                        return;
                    }

                    // Handle new SMS
                    bool hasOrders = server.HasOrders();

                    // ServerLookup is called only when HasOrders reports pending work; if it
                    // returns null, no popup is shown.
                    if (hasOrders)
                    {                                            
                        // If there is a new SMS shipped by SmsContactManager, then show the SMS notification window.
                        arrivedSms = server.ServerLookup();

                        if (arrivedSms != null)
                        {
                            ShowNotificationWindow();
                        }
                    }

                    // If the notification icon is shown, check whether there are still unread SMS messages
                    if (systrayNotification.NotifyIconNewSMS != null && systrayNotification.NotifyIconNewSMS.Visible)
                    {
                        // For example, with the icon visible and the inbox unread count at 0 after
                        // the user reads the message in the SMS app, the icon is hidden on this
                        // pass.
                        if (server.GetNumberOfUnreadSMSes(SmsFolder.InboxFolder.ToString()) == 0)
                        {
                            systrayNotification.NotifyIconNewSMS.Visible = false;
                            logger.Log(TraceLevel.Verbose, "notifyIconNewSMS.Visible = false");
                        }
                    }

                    // CheckNoSpaceOnSim
                    if (askCheckNoSpaceOnSim)
                    {
                        // Cleared before the modal question, so a "No" answer is not asked again
                        // until a new background check sets the flag.
                        askCheckNoSpaceOnSim = false;
                        // On "Yes", removal is queued to the thread pool rather than run inside
                        // this locked call.
                        if (DisplayMessages.AskUser(MessageID.SmsMessageBox_SimNoSpace))
                        {
                            AsyncRemoveSMSes();
                        }
                    }

                }
                catch (System.Exception exception)
                {
                    logger.Log(TraceLevel.Error, exception, "SmsEventsLookup");
                }
            }
        }

        #endregion

        #region SmsNotificationWindow handling

        private void ShowNotificationWindow()
        {
            lock (lockSmsNotification)
            {
                // Returns when nothing has arrived since the last popup was shown.
                if (arrivedSms == null)
                {
                    return;
                }
                Debug.WriteLine("smsNotificationTimeout = " + smsNotificationTimeout + " msec.");

                using (Tracer tracer = new Tracer(arrivedSms.ToString()))
                {
                    try
                    {
                        if (smsNotificationWindow != null)
                        {
                            DisposeNotificationWindow();
                        }

                        // Moving the message out of arrivedSms means a later call without a new
                        // lookup stops at the null check instead of showing the message twice.
                        lastNotificationSms = arrivedSms;
                        arrivedSms = null;

                        // A message whose Info is the Fatal marker gets no popup and leaves the
                        // tray icon as it was, but the capacity check below still runs.
                        if (lastNotificationSms.Info != L0SmsNotification.Fatal.ToString())
                        {
                            smsNotificationWindow = new SmsNotification();

                            string strFromTo = lastNotificationSms.FromTo;

                            // Verstecke die Buttons from der SMS Notification format LastRead
                            if (lastNotificationSms.Info == L0SmsNotification.InboxMemoryFullLastRead.ToString())
                            {
                                // No click handlers are attached in this branch; the removals in
                                // DisposeNotificationWindow then have nothing to remove.
                                smsNotificationWindow.HideButtons();
                            }
                            else
                            {
                                // Attach event handlers to the notification window buttons
                                smsNotificationWindow.OnReplyClicked += new EventHandler<EventArgs>(newSMS_ReplyClicked);
                                smsNotificationWindow.OnDeleteClicked += new EventHandler<EventArgs>(newSMS_DeleteClicked);
                                smsNotificationWindow.OnShowClicked += new EventHandler<EventArgs>(newSMS_ShowClicked);
                            }

                            // Maps the sender number to a contact name; the server's
                            // "*unknown-contact*" result is replaced with the localized text.
                            strFromTo = server.GetNameOfPhone(strFromTo);
                            if (strFromTo == "*unknown-contact*")
                            {
                                strFromTo = Strings.UnknownContact;
                            }

                            // Polling by the periodic updater is suspended while the popup is
                            // created and shown.
                            periodicUpdater.SuspendM3Poll();
                            Sms aSms = lastNotificationSms;
                            smsNotificationWindow.CreateNotificationWindow(aSms.Id, strFromTo,
                                     aSms.Message, aSms.TimeCreated.ToShortDateString(), aSms.TimeCreated.ToShortTimeString(), smsNotificationTimeout);
                            Thread.Sleep(33);
                            // Owned by DisplayMessages.MainHandle, which Splasher.Close sets to
                            // the main form.
                            smsNotificationWindow.Show(DisplayMessages.MainHandle);
                            periodicUpdater.ResumeM3Poll();

                            // The icon stays visible until SmsEventsLookup finds no unread inbox
                            // messages.
                            systrayNotification.NotifyIconNewSMS.Visible = true;
                        }

                        // Each handled message triggers a background read of the SIM capacity; its
                        // result only takes effect on the next SmsEventsLookup call.
                        AsyncCheckNoSpaceOnSim();
                    }
                    catch (System.Exception exception)
                    {
                        logger.Log(TraceLevel.Error, exception);
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribes the three button handlers before disposing, so the disposed window keeps no
        /// delegates into this object; removing a handler that was never added does nothing in C#.
        /// lastNotificationSms is cleared even when there is no window.
        /// </summary>
        private void DisposeNotificationWindow()
        {
            lock (lockSmsNotification)
            {
                try
                {
                    if (smsNotificationWindow != null)
                    {
                        smsNotificationWindow.OnReplyClicked -= new EventHandler<EventArgs>(newSMS_ReplyClicked);
                        smsNotificationWindow.OnDeleteClicked -= new EventHandler<EventArgs>(newSMS_DeleteClicked);
                        smsNotificationWindow.OnShowClicked -= new EventHandler<EventArgs>(newSMS_ShowClicked);

                        smsNotificationWindow.Dispose();
                        smsNotificationWindow = null;
                    }
                    lastNotificationSms = null;
                }
                catch (System.Exception exception)
                {
                    logger.Log(TraceLevel.Error, exception, "DisposeNotificationWindow");
                }
            }
        }

        /// <summary>
        /// Each button handler runs under the shared lock and disposes the popup in its finally
        /// block, whether the action succeeded, failed or found no popup.
        /// </summary>
        void newSMS_ReplyClicked(object source, EventArgs args)
        {
            lock (lockSmsNotification)
            {
                using (Tracer tracer = new Tracer())
                {
                    try
                    {
                        // start app and send SMS message with response
                        if (smsNotificationWindow != null)
                        {
                            smsAppStarter.StartSmsApplication();
                            // The reply targets the message id stored in the popup.
                            server.ReplyTo(smsNotificationWindow.Id);
                        }
                        else
                        {
                            // Exception, plausibility failed
                            tracer.WriteErrorLine("No Sms notification!");
                        }
                    }
                    catch (System.Exception exception)
                    {
                        logger.Log(TraceLevel.Error, exception);
                    }

                    finally
                    {
                        DisposeNotificationWindow();
                    }
                }
            }
        }

        void newSMS_DeleteClicked(object source, EventArgs args) 
        {
            lock (lockSmsNotification)
            {
                using (Tracer tracer = new Tracer())
                {
                    try
                    {
                        if (smsNotificationWindow != null)
                        {
                            // The delete goes through a static call and uses no server instance.
                            SmsContactServer.Delete(smsNotificationWindow.Id);
                        }
                        else
                        {
                            // Exception, plausibility failed
                            tracer.WriteErrorLine("No Sms notification!");
                        }
                    }
                    catch (System.Exception exception)
                    {
                        logger.Log(TraceLevel.Error, exception);
                    }

                    finally
                    {
                        DisposeNotificationWindow();
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as the reply handler, but asks the server to show the message instead of
        /// replying.
        /// </summary>
        void newSMS_ShowClicked(object source, EventArgs args)
        {
            lock (lockSmsNotification)
            {
                using (Tracer tracer = new Tracer())
                {
                    try
                    {
                        // start app and view SMS message
                        if (smsNotificationWindow != null)
                        {
                            smsAppStarter.StartSmsApplication();
                            server.View(smsNotificationWindow.Id);
                        }

                        else
                        {
                            // Exception, plausibility failed
                            tracer.WriteErrorLine("No Sms notification!");
                        }
                    }
                    catch (System.Exception exception)
                    {
                        logger.Log(TraceLevel.Error, exception);
                    }
                    finally
                    {
                        DisposeNotificationWindow();
                    }
                }
            }
        }

        #endregion

        #region private methodes

        /// <summary>
        /// On a tray double-click with a notified message, this opens the app and views the popup's
        /// message id; without one it only opens the app. Either way the popup is disposed, which
        /// also clears lastNotificationSms.
        /// </summary>
        void SmsNotifyIconNewSMS(object sender, EventArgs e)
        {
            lock (lockSmsNotification)
            {
                using (Tracer tracer = new Tracer())
                {
                    try
                    {
                        if (lastNotificationSms != null)
                        {
                            smsAppStarter.StartSmsApplication();

                            tracer.WriteTraceLine(lastNotificationSms.ToString());

                            server.View(smsNotificationWindow.Id);
                        }
                        else
                        {
                            tracer.WriteTraceLine("lastNotificationSMS is null!");

                            smsAppStarter.StartSmsApplication();
                        }
                    }
                    catch (System.Exception exception)
                    {
                        logger.Log(TraceLevel.Error, exception);
                    }
                    finally
                    {
                        DisposeNotificationWindow();
                    }
                }
            }
        }

        /// <summary>
        /// The context-menu entry only opens the SMS app and leaves the popup and
        /// lastNotificationSms as they are.
        /// </summary>
        void SmsNotifyIconOpenSmsClient(object sender, EventArgs e)
        {
            lock (lockSmsNotification)
            {
                using (Tracer tracer = new Tracer())
                {

                    try
                    {
                        smsAppStarter.StartSmsApplication();
                    }
                    catch (System.Exception exception)
                    {
                        logger.Log(TraceLevel.Error, exception);
                    }
                }
            }
        }

        private void AsyncRemoveSMSes()
        {
            ThreadPool.QueueUserWorkItem(RemoveSmsMessagesInThreadPool, null);
        }

        /// <summary>
        /// Clears SIM-stored messages through the remoting core with CompleteSimOnly, then reads
        /// the SMS data back only to trace it. The outer empty catch keeps any exception, including
        /// one from the tracer, from escaping a thread-pool thread, where an unhandled exception
        /// would end the process.
        /// </summary>
        private void RemoveSmsMessagesInThreadPool(object notUsed)
        {
            try
            {
                using (Tracer t = new Tracer())
                {
                    try
                    {
                        smsCoreOverRemoting.RemoveSmsMessages(RemoveSmsOption.CompleteSimOnly);

                        SmsData readSmsData = smsCoreOverRemoting.ReadSmsData();

                        t.WriteTraceLine(readSmsData);
                    }
                    catch (System.Exception exc)
                    {
                        t.WriteErrorLine(exc);
                    }
                }
            }
            catch
            { }
        }

        private void AsyncCheckNoSpaceOnSim()
        {
            ThreadPool.QueueUserWorkItem(CheckNoSpaceOnSimInThreadPool, null);
        }

        /// <summary>
        /// Flags the prompt only when the SIM reports ready, has fewer than 2 free slots and the
        /// slot count is valid. For example, Ok with FreeSmsCapacity 1 and FreeSlotsInvalid false
        /// sets the flag, while capacity 2 clears it; any exception also clears it.
        /// </summary>
        private void CheckNoSpaceOnSimInThreadPool(object notUsed)
        {
            try
            {
                using (Tracer t = new Tracer())
                {
                    try
                    {
                        Thread.Sleep(123);
                        SmsData readSmsData = smsCoreOverRemoting.ReadSmsData();

                        t.WriteTraceLine(readSmsData);

                        if (readSmsData.IsReady == InfoMode.Ok
                                    && readSmsData.FreeSmsCapacity < 2
                                    && !readSmsData.FreeSlotsInvalid)
                        {
                            t.WriteTraceLine("Ask user!");

                            askCheckNoSpaceOnSim = true;
                            return;
                        }

                        askCheckNoSpaceOnSim = false;
                    }
                    catch (System.Exception exc)
                    {
                        t.WriteErrorLine(exc);

                        askCheckNoSpaceOnSim = false;
                    }

                }
            }
            catch
            { }

        }

        #endregion
    }

}
