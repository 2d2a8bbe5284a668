/*
 * Decides whether a program shortcut may be started, based on its connectivity reminder setting.
 * CheckQualaliaProg stores the program in the shortcut field, then starts it at once, refuses it
 * when no mobile network exists, or, for CONNECT, checks network availability and may offer a
 * manual connection. When a manual connect is begun, the radio service's ConnectionOk event later
 * calls StartWhenConnected, which starts the stored shortcut. ConnectionNotAvailable removes the
 * handlers on failure. The shortcut field is the state shared between the synchronous check and
 * that later callback.
 */
using System.Net.NetworkInformation;
using Galrotro.Base.Contracts;
using Galrotro.CommonDialogs;
using Galrotro.Contracts.Adapter;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl
{
    internal class ConnectionRequiredTester
    {
        private readonly IServiceManager serviceManager;
        private readonly IQualaliaProgramsHandler qualaliaProgramsHandler;
        /// <summary>
        /// Program awaiting start: set by CheckQualaliaProg and cleared by StartProgram, so a late
        /// ConnectionOk callback starts it at most once.
        /// </summary>
        private IProgram shortcut;

        public ConnectionRequiredTester(IServiceManager serviceManager, IQualaliaProgramsHandler qualaliaProgramsHandler)
        {
            this.serviceManager = serviceManager;
            this.qualaliaProgramsHandler = qualaliaProgramsHandler;
        }

        /// <summary>
        /// Runs when a manual connect begun with startProgram true succeeds: removes this handler
        /// and the failure handler from the current preferred service, then starts the stored
        /// shortcut.
        /// </summary>
        void StartWhenConnected( object sender, System.EventArgs e )
        {
            var service = serviceManager.GetPreferredService();
            var radioService = service as RadioService;
            radioService.ConnectionOk -= StartWhenConnected;
            radioService.ConnectionNok -= ConnectionNotAvailable;
            StartProgram();
        }

        /// <summary>
        /// Success handler for a manual connect begun without starting a program; it only removes
        /// the subscriptions.
        /// </summary>
        void ConnectionAvailable( object sender, System.EventArgs e )
        {
            var service = serviceManager.GetPreferredService();
            var radioService = service as RadioService;
            radioService.ConnectionOk -= ConnectionAvailable;
            radioService.ConnectionNok -= ConnectionNotAvailable;
        }

        /// <summary>
        /// Failure handler: removes both possible success handlers and itself, so whichever pairing
        /// was registered is cleared; the stored shortcut is left in place.
        /// </summary>
        void ConnectionNotAvailable( object sender, System.EventArgs e )
        {
            var service = serviceManager.GetPreferredService();
            var radioService = service as RadioService;
            radioService.ConnectionOk -= StartWhenConnected;
            radioService.ConnectionOk -= ConnectionAvailable;
            radioService.ConnectionNok -= ConnectionNotAvailable;
            using (var tracer = new Tracer())
            {
                tracer.WriteTraceLine("connect failed/cancelled");
            }
        }

        /// <summary>
        /// Returns whether Windows reports a network as available. When none is and the preferred
        /// service is an idle radio service, asks the user and may begin a manual connect; the
        /// result is still false then, and the outcome arrives later through the events.
        /// </summary>
        private bool CheckConnectionAvailable(bool startProgram)
        {
            using (var tracer = new Tracer())
            {
                bool isNetworkAvailable = NetworkInterface.GetIsNetworkAvailable();
                if (!isNetworkAvailable)
                {
                    var service = serviceManager.GetPreferredService();
                    var radioService = service as RadioService;
                    tracer.WriteTraceLine("PreferredService = {0}", radioService);

                    if (radioService == null)
                    {
                        tracer.WriteTraceLine("No preferred service");
                        DisplayMessages.DisplayMessage(MessageID.IDS_NO_INTERNET_CONNECTION_CHECK_NETWORK_MONITOR);
                    }
                    else
                    {
                        // A radio service that is not idle is not asked to connect; the check ends
                        // with an error message and returns false.
                        if (radioService.State != State.Idle)
                        {
                            tracer.WriteTraceLine("Connection not possible: State = {0}", radioService.State);
                            DisplayMessages.DisplayMessage(MessageID.IDS_NO_INTERNET_CONNECTION_CHECK_NETWORK_MONITOR);
                            return isNetworkAvailable;
                        }

                        bool connectToNetwork = DisplayMessages.AskUser(MessageID.IDS_DO_YOU_WANT_TO_CONNECT_TO_NETWORK_FIRST);
                        if (!connectToNetwork)
                        {
                            tracer.WriteTraceLine("User don´t want to connect");
                        }
                        else
                        {
                            // Old subscriptions are removed first so repeated checks never stack
                            // duplicate handlers; removing a handler that was never added has no
                            // effect.
                            radioService.ConnectionOk -= StartWhenConnected;
                            radioService.ConnectionOk -= ConnectionAvailable;
                            radioService.ConnectionNok -= ConnectionNotAvailable;

                            // StartWhenConnected also launches the stored shortcut, while
                            // ConnectionAvailable only cleans up.
                            if (startProgram)
                            {
                                radioService.ConnectionOk += StartWhenConnected;
                            }
                            else
                            {
                                radioService.ConnectionOk += ConnectionAvailable;
                            }
                            radioService.ConnectionNok += ConnectionNotAvailable;

                            tracer.WriteTraceLine("Start manual connect");
                            radioService.DoManualConnect();

                            // The menu is refreshed with the state read right after
                            // DoManualConnect returns.
                            serviceManager.UpdateNfMenu(radioService.State);
                        }
                    }
                }
                else
                {
                    tracer.WriteTraceLine("Already connected");
                }

                return isNetworkAvailable;
            }
        }

        /// <summary>
        /// Starts the pending shortcut through the programs handler and clears it; does nothing if
        /// no shortcut is pending or no handler was supplied.
        /// </summary>
        private void StartProgram()
        {
            if (shortcut != null && qualaliaProgramsHandler != null)
            {
                qualaliaProgramsHandler.InvokeStartProgram(new GenericEventArgs<IProgram>(shortcut));
                shortcut = null;
            }
        }

        /// <summary>
        /// Determines wether a program can be startid or not.
        /// </summary>
        public bool CheckQualaliaProg(IProgram program)
        {
            // Stored before the checks so that a connect begun below can start the program later
            // from StartWhenConnected.
            shortcut = program;
            // Precondition: the program must implement IProgramEx and carry a QualaliaProgram,
            // since neither is checked for null.
            var programEx = program as IProgramEx;
            var qualaliaProgram = programEx.QualaliaProgram;
            // Only ANWENDUNG and EXECUTABLE programs are subject to the reminder; any other type
            // is started directly.
            if (qualaliaProgram.ProgramType == ApplicationType.ANWENDUNG ||
                qualaliaProgram.ProgramType == ApplicationType.EXECUTABLE)
            {
                switch (qualaliaProgram.ConnectivityReminder)
                {
                    case Reminder.NO:
                        // start
                        break;
                    case Reminder.YES:
                        // YES requires mobile network attachment but offers no connect; without it
                        // the user sees an error and the start is refused.
                        bool networkAvailable = Utilities.IsNetworkAvailable(new Tracer());
                        if (!networkAvailable)
                        {
                            // disable program, no internet connection

                            DisplayMessages.DisplayMessage(MessageID.IDS_SMS_NO_NETWORK_AVAILABLE);
                            return false;
                        }
                        // start
                        break;
                    case Reminder.CONNECT:
                        // CONNECT passes only if a network is already available. Otherwise false
                        // is returned, and if the user accepted a manual connect the program
                        // starts later via StartWhenConnected.
                        if (!CheckConnectionAvailable(true))
                        {
                            return false;
                        }
                        break;
                }
            }

            // Reached for NO, for YES or CONNECT with a network, for any other reminder value, and
            // for other program types.
            StartProgram();
            return true;
        }
    }
}
