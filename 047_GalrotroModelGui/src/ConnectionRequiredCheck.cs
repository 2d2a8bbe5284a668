/*
 * Decides whether a network connection is present before an action or a program start. When there
 * is none, it can offer the user a manual connect through the preferred radio service from the
 * ServiceManager. Each check returns a TFU value: TFU.o and TFU.u give an immediate answer, while
 * TFU.n means a manual connect was started. In that case the answer arrives later through the
 * radio service's ConnectionOk and ConnectionNok events, which raise ConnectionEstablished or
 * ConnectionFailed, or start the remembered program. ServiceManager has to be assigned before a
 * check runs, because the connection checks and the radio event handlers all dereference it.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.LogEngine;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;

namespace Galrotro.Model.Gui
{
    internal sealed class ConnectionRequiredCheck : IConnectionRequiredCheckAdapter, IServiceManagerProviderAdapter, IConnectionRequiredCheckModel
    {
        #region Fields
        private readonly ICoreInstanceProvider coreInstanceProvider;
        private readonly IQualaliaProgramsHandler qualaliaProgramsHandler;
        private readonly IRunQuickStartSelection quickStartSelection;
        private readonly IL2CoreGuiSeparation coreGuiSeparation;
        private readonly IMessageLogicModel messageLogic;
        /// <summary>
        /// Set by CheckQualaliaProg so that StartWhenConnected can start this program once a
        /// pending manual connect succeeds. It is cleared after that start, and each later check
        /// replaces it.
        /// </summary>
        private IProgram program;
        #endregion

        #region Properties
        /// <summary>
        /// Assigned from outside through IServiceManagerProviderAdapter and readable only inside
        /// this class. The constructor leaves it unset.
        /// </summary>
        public IServiceManager ServiceManager { private get; set; }
        #endregion

        #region Evenhandling
        /// <summary>
        /// Carries true only when the synchronous check returned TFU.o. A manual connect that is
        /// still pending reports false here.
        /// </summary>
        public event Action<bool> ConnectionCheck;

        public event Action ConnectionFailed;

        public event Action ConnectionEstablished;
        #endregion

        #region Evenhandling

        #region Public Methods
        /// <summary>
        /// Turns the synchronous result into events. TFU.n raises nothing here, because
        /// ConnectionAvailable or ConnectionNotAvailable raises the event once the radio service
        /// reports back.
        /// </summary>
        public void EnsureConnectionAvailable()
        {
            var connectionAvailable = CheckConnectionPossible();
            switch (connectionAvailable)
            {
                case TFU.n: // CheckConnectionAvailable called
                    break;
                case TFU.u: // ConnectionNotAvailable
                    InvokeConnectionFailed();
                    break;
                case TFU.o: // ConnectionAvailable
                    InvokeConnectionEstablished();
                    break;
            }
        }
        #endregion
        #endregion

        #region Private Methods
        private void EnsureConnectivityCheckPossible(bool startProgram)
        {
            // With startProgram true, a pending connect ends in StartWhenConnected instead of
            // ConnectionAvailable, so success starts the remembered program rather than raising
            // ConnectionEstablished.
            var connectionAvailable = CheckConnectionPossible(startProgram);
            var handler = ConnectionCheck;
            handler?.Invoke(connectionAvailable == TFU.o);
        }

        /// <summary>
        /// Only QUALALIA-type shortcuts flagged StartAutomatically are started. Messages are suppressed
        /// so an autostart batch shows no dialogs.
        /// </summary>
        private void StartUserShortcutsWhenConnected(IList<IProgram> shortcuts)
        {
            foreach (var shortcut in shortcuts)
            {
                // The AutoStart test only requires that bit to be set in Options; any other option
                // bits are ignored.
                if (shortcut.ProgramType == L0ApplicationType.Qualalia && (shortcut.Options & IntegrationOptions.AutoStart) == IntegrationOptions.AutoStart)
                {
                    // Passing true skips the DisplayMessage calls only. The connect question in
                    // CheckConnectionAvailable is asked regardless of this flag.
                    StartTheProgram(shortcut, true);
                }
            }
        }

        /// <summary>
        /// Starts the program only when the check gives TFU.o. On TFU.n, the start is deferred to
        /// StartWhenConnected.
        /// </summary>
        public void StartProgram(IProgram pgm)
        {
            StartTheProgram(pgm, false);
        }

        private void StartTheProgram(IProgram pgm, bool supressMessage)
        {
            // On TFU.n the program is not started here; it is left to the ConnectionOk handler.
            var doStart = CheckQualaliaProg(pgm, supressMessage);
            if (doStart == TFU.o)
            {
                qualaliaProgramsHandler.InvokeStartProgram(pgm);
            }
        }

        /// <summary>
        /// Messages are never suppressed on this path, since supressMessage keeps its default of
        /// false.
        /// </summary>
        private TFU CheckConnectionPossible(bool startProgram = false)
        {
            var result = CheckConnectionAvailable(startProgram);
            return result;
        }

        /// <summary>
        /// Only asks whether a mobile network exists and never starts a connect, so it returns
        /// TFU.o or TFU.u and never TFU.n.
        /// </summary>
        private TFU CheckMobileAttachment(bool supressMessage = false)
        {
            using (var tracer = new Tracer())
            {
                var mobileNetworkAvailable = coreGuiSeparation.IsNetworkAvailable();
                if (!mobileNetworkAvailable)
                {
                    if(!supressMessage)
                    {
                        tracer.WriteTraceLine("No mobile network available");
                        DisplayMessage(MessageID.ConnectalvoZoNetworkNotAvailable);
                    }
                    return TFU.u;
                }
                return TFU.o;
            }
        }

        private void DisplayMessage(MessageID messageId)
        {
            messageLogic.DisplayMessage(messageId);
        }

        /// <summary>
        /// The checks run in a fixed order. A connected managed service gives TFU.o, and so does an
        /// OS-reported network when no quick start is detected. A missing preferred service, a
        /// service that is not an IRadioService, a state other than Connectable, or a declined
        /// question gives TFU.u. Otherwise a manual connect is started and TFU.n is returned. Any
        /// exception also gives TFU.u.
        /// </summary>
        private TFU CheckConnectionAvailable(bool startProgram = false, bool supressMessage = false)
        {
            using (var tracer = new Tracer())
            {
                try
                {
                    var alreadyConnectedService = ServiceManager.GetConnectedService();
                    if (alreadyConnectedService != null)
                    {
                        tracer.WriteTraceLine("Already connected: connected service =" + alreadyConnectedService.ServiceType);
                        return TFU.o; // ConnectionAvailable;
                    }
                    // A network reported by the OS counts as connected even though the
                    // ServiceManager does not control it. After a quick start has been detected,
                    // this shortcut is skipped and the preferred service decides.
                    if (NetworkInterface.GetIsNetworkAvailable() && !quickStartSelection.IsQuickStartDetected)
                    {
                        tracer.WriteTraceLine("Already connected but connection not controlled by ServiceManager");
                        return TFU.o; // ConnectionAvailable;
                    }
                    var service = ServiceManager.GetPreferredService();
                    if (service == null)
                    {
                        if(!supressMessage)
                        {
                            tracer.WriteTraceLine("No preferred service");
                            DisplayMessage(MessageID.ConnectServiceError);
                        }
                        return TFU.u;
                    }
                    var radioService = service as IRadioService;
                    tracer.WriteTraceLine("PreferredService = {0}", radioService);
                    if (radioService == null)
                    {
                        // A preferred service that is not an IRadioService returns TFU.u without
                        // any message, even when messages are allowed.
                        return TFU.u;
                    }

                    if (radioService.State != State.Connectable)
                    {
                        if(!supressMessage)
                        {
                            tracer.WriteTraceLine("Connection not possible: State = {0}", radioService.State);
                            DisplayMessage(MessageID.ConnectServiceError);
                        }
                        return TFU.u;
                    }
                    // This question is asked even when supressMessage is true.
                    var mayConnect = messageLogic.AskUser(MessageID.ConnectionRequest);
                    if (!mayConnect)
                    {
                        tracer.WriteTraceLine("User doesn´t want to connect");
                        return TFU.u;
                    }
                    // All three handlers are detached before reattaching, so each is attached at
                    // most once. The success handler chosen by startProgram also replaces the one
                    // chosen by an earlier call.
                    radioService.ConnectionOk -= StartWhenConnected;
                    radioService.ConnectionOk -= ConnectionAvailable;
                    radioService.ConnectionNok -= ConnectionNotAvailable;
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
                    // The notification menu is updated with whatever state the service reports
                    // right after DoManualConnect returns.
                    ServiceManager.UpdateNotificationMenu(radioService.State);
                    return TFU.n; // check not finished
                }
                catch (Exception e)
                {
                    tracer.WriteErrorLine(e);
                    return TFU.u;
                }
            }
        }

        private TFU CheckQualaliaProg(IProgram program, bool supressMessage = false)
        {
            using (var tracer = new Tracer())
            {
                // Stored before any early return, so even a refused or directly started program
                // stays remembered until the next call or a successful pending connect.
                this.program = program;
                var ok = TFU.o;
                var qualaliaProgram = program as IProgramEx;
                var prog = qualaliaProgram.QualaliaProgram;
                if (prog.Mode == L0StartModus.Never)
                {
                    tracer.WriteTraceLine("QualaliaProg not started: Name={0},Mode=never,CreateIn={1}", qualaliaProgram.Name, qualaliaProgram.CreateIn);
                    return TFU.u;
                }
                // Program types other than App and QUALALIA skip the connectivity reminder and always
                // start.
                if (prog.ProgramType != L0ApplicationType.App && prog.ProgramType != L0ApplicationType.Qualalia)
                {
                    return TFU.o;
                }
                switch (prog.ConnectivityReminder)
                {
                    case L0Reminder.MobileNetwork:
                        ok = CheckMobileAttachment(supressMessage);
                        break;
                    case L0Reminder.InternetAccessPoints:
                        // Passing startProgram true routes a successful pending connect to
                        // StartWhenConnected, which then starts the program stored above.
                        ok = CheckConnectionAvailable(true, supressMessage);
                        break;
                    // With no reminder configured, the program starts without any connection
                    // check.
                    case L0Reminder.None:
                        return TFU.o;
                    default:
                        return TFU.o;
                }

                return ok;
            }
        }

        /// <summary>
        /// Handles ConnectionOk after a connect started with startProgram true. It detaches itself
        /// and the failure handler, so a repeated event does nothing. It raises no
        /// ConnectionEstablished, and clearing program makes sure a second run cannot start the
        /// program again.
        /// </summary>
        private void StartWhenConnected()
        {
            var service = ServiceManager.GetPreferredService();
            var radioService = service as IRadioService;
            // ReSharper disable PossibleNullReferenceException
            radioService.ConnectionOk -= StartWhenConnected;
            radioService.ConnectionNok -= ConnectionNotAvailable;
            if(program != null)
            {
                qualaliaProgramsHandler.InvokeStartProgram(program);
                program = null;
            }
            // ReSharper restore PossibleNullReferenceException
        }

        /// <summary>
        /// ConnectionEstablished is raised before the handlers are detached, so subscribers see
        /// success even if the lookup below throws.
        /// </summary>
        private void ConnectionAvailable()
        {
            InvokeConnectionEstablished();
            var service = ServiceManager.GetPreferredService();
            var radioService = service as IRadioService;
            // ReSharper disable PossibleNullReferenceException
            radioService.ConnectionOk -= ConnectionAvailable;
            radioService.ConnectionNok -= ConnectionNotAvailable;
            // ReSharper restore PossibleNullReferenceException
        }

        /// <summary>
        /// Detaches both possible success handlers, because it cannot know which one was attached
        /// for this connect, and then raises ConnectionFailed.
        /// </summary>
        private void ConnectionNotAvailable()
        {
            var service = ServiceManager.GetPreferredService();
            var radioService = service as IRadioService;
            // ReSharper disable PossibleNullReferenceException
            radioService.ConnectionOk -= StartWhenConnected;
            radioService.ConnectionOk -= ConnectionAvailable;
            radioService.ConnectionNok -= ConnectionNotAvailable;
            // ReSharper restore PossibleNullReferenceException
            using (var tracer = new Tracer())
            {
                InvokeConnectionFailed();
                tracer.WriteTraceLine("connect failed/cancelled");
            }
        }

        private void InvokeConnectionFailed()
        {
            // Copying the event to a local before the null check keeps a concurrent unsubscribe
            // from leaving a null delegate between the test and the call.
            var handler = ConnectionFailed;
            handler?.Invoke();
        }

        private void InvokeConnectionEstablished()
        {
            var handler = ConnectionEstablished;
            handler?.Invoke();
        }
        #endregion

        #region CTOR
        /// <summary>
        /// The three core services are resolved once, here. ServiceManager is not part of
        /// construction and has to be assigned afterwards.
        /// </summary>
        internal ConnectionRequiredCheck(ICoreInstanceProvider coreInstanceProvider, IMessageLogicModel messageLogic)
        {
            this.messageLogic = messageLogic;
            this.coreInstanceProvider = coreInstanceProvider;
            qualaliaProgramsHandler = this.coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
            quickStartSelection = this.coreInstanceProvider.GetInstanceOf<IRunQuickStartSelection>();
            coreGuiSeparation = this.coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
        }
        #endregion
    }
}
