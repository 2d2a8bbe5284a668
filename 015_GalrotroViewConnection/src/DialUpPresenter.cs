/*
 * Lets the user manage and dial dial-up profiles: DialUpView is the add and edit form,
 * DialUpSelectionDialog lists profiles and starts or ends connections, and IDialUpModel stores the
 * entries. Data entered in the view is copied into the Dialup* properties by GetProperties, then
 * passed to the model. A success raises ProfileAdded, ProfileEdited or ProfileDeleted and updates
 * the selection dialog if one exists. Both windows are created lazily, once, and reused. Events
 * from the RAS handler and the progress bar close the progress bar and, when a connect finishes,
 * let the model start a VPN if needed.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Factory;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.LogEngine;
using Galrotro.View.Connection.DialUp;

namespace Galrotro.View.Connection
{
    /// <summary>
    /// Acts both as the presenter for the profile dialogs and as the connector that the selection
    /// dialog's connect, disconnect and VPN actions reach.
    /// </summary>
    internal class DialUpPresenter : IDialUpPresenter, IDialUpConnector
    {
        #region Fields

        private readonly IManagedToolTipLogicModel managedToolTip;
        /// <summary>
        /// Null until InitializeData runs; after that the same form serves both the add and the
        /// edit dialog.
        /// </summary>
        private DialUpView view;
        private readonly IDialUpModel model;
        private readonly IProgressbarAdapter progressbarAdapter;
        private readonly IDialUpUi dialUpUi;
        /// <summary>
        /// Built by the first ShowDialog call and kept. The RAS handlers and the Invoke* methods
        /// check it for null because they can run before that.
        /// </summary>
        private DialUpSelectionDialog availableDialUpConnections;

        private readonly IVpnHandler vpnHandler;
        private readonly ICoreInstanceProvider coreInstanceProvider;

        private readonly IMessageLogicModel messageLogic;

        #endregion

        #region Ctor

        /// <summary>
        /// The RAS events are subscribed before the selection dialog exists. That is why
        /// HandleChangingToDisconnect and HandleConnectionFinished tolerate a null dialog.
        /// </summary>
        internal DialUpPresenter(IManagedToolTipLogicModel managedToolTip, ICoreInstanceProvider coreInstanceProvider, IProgressbarAdapter progressbarAdapter, IDialUpModel model, IMessageLogicModel messageLogic)
        {
            this.messageLogic = messageLogic;
            this.managedToolTip = managedToolTip;

            // Init Ras API 
            RasApi = DeviceAccessFactory.GetInstanceOf<IL1DialUpHandler>();
            RasApi.ConnectionChangingToConnect += HandleChangingToConnect;
            RasApi.ConnectionChangingToDisconnect += HandleChangingToDisconnect;
            RasApi.ConnectionFinished += HandleConnectionFinished;

            this.model = model;
            this.coreInstanceProvider = coreInstanceProvider;
            // The VPN handler and the dial-up UI are resolved once here and reused for every
            // connect and disconnect.
            vpnHandler = coreInstanceProvider.GetInstanceOf<IVpnHandler>();
            this.progressbarAdapter = progressbarAdapter;
            dialUpUi = coreInstanceProvider.GetInstanceOf<IDialUpUi>();
        }

        #endregion

        #region Properties

        public IDialUpModel DialUpModel
        {
            get { return model; }
        }

        /// <summary>
        /// These six properties are written only by GetProperties and hold the values of the last
        /// add or edit submission. The Invoke* methods read DialupName and DialupDevice afterwards.
        /// </summary>
        public string DialupName
        {
            get;
            private set;
        }
        
        public string DialupDevice
        {
            get;
            private set;
        }
        
        public string DialupPhoneNumber
        {
            get;
            private set;
        }
        
        public string DialupPhoneAreaCode
        {
            get;
            private set;
        }
        
        public string DialupPhonePrefix
        {
            get;
            private set;
        }
        
        public string DialupCountryId
        {
            get;
            private set;
        }

        /// <summary>
        /// The same handler instance is passed to the selection dialog, so both share one RAS
        /// connection state.
        /// </summary>
        public IL1DialUpHandler RasApi
        {
            get;
            private set;
        }

        #endregion

        #region Events

        public event Action ProfileAdded;
        public event Action<string> ProfileEdited;
        public event Action<string> ProfileDeleted;

        #endregion

        #region Methods

        // public methods

        public void InitializeData()
        {
            // The guard keeps the view event handlers from being attached twice when several entry
            // points call this method.
            if (view == null)
            {
                view = new DialUpView(managedToolTip);
                view.NewItem += OnAddItem;
                view.EditItem += OnEditItem;
                view.Settings += OnSettings;
            }
        }

        /// <summary>
        /// Deletes without asking. SelectionDialogDeleteProfile is the path that asks for
        /// confirmation first.
        /// </summary>
        public void DeleteProfile(string entryName)
        {
            model.DeleteProfile(entryName);
            InvokeProfileDeleted(entryName);
        }

        /// <summary>
        /// Any exception is logged to the platform logger and swallowed, so the caller gets no sign
        /// that the dialog failed.
        /// </summary>
        public void DisplayAddDialog(Form owner)
        {
            try
            {
                InitializeData();
                view.InitProperties(model.Countries, model.GetRelevantRasDeviceNames());
                view.ShowDialog(owner);
            }
            catch (Exception exception)
            {
                Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Platform);
                logger.Log(TraceLevel.Error, exception);
            }
        }

        public void DisplayEditDialog(string entryName, Form owner)
        {
            try
            {
                InitializeData();

                var entry = model.GetEntry(entryName);
                string prefix = model.GetPrefix(entryName);
                // The locked flag is passed to UpdateProperties in its isDialup position.
                var isDialup = model.IsLockedEntry(entryName);

                var credentials = model.GetCredentials(entryName);

                view.InitProperties(model.Countries, model.GetRelevantRasDeviceNames());
                // CountryId is turned into a string because the view and CreateEntry/EditEntry
                // work with the country as text.
                view.UpdateProperties(entryName, entry.CountryId.ToString(), entry.LocalPhoneNumber, 
                entry.AreaCode, prefix, entry.DeviceName, isDialup, credentials);
                view.ShowDialog(owner);
            }
            catch (Exception exception)
            {
                var logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Platform);
                logger.Log(TraceLevel.Error, exception);
            }
        }

        private void SelectionDialogDeleteProfile(string name)
        {
            // Only a confirmed answer deletes; declining leaves the profile and the dialog
            // unchanged.
            if (messageLogic.AskUser(MessageID.DILIALUP_DELETE_PROFILE))
            {
                DeleteProfile(name);
            }
        }

        private void OnConnected(object sender, EventArgs e)
        {
            // The sender's ToString text is passed to the progress bar, apparently as its label.
            progressbarAdapter.ShowProgressbar(ProgressbarType.DialUp, ServiceType.DialUpConnect, sender.ToString());
        }

        private void OnDisconnected(object sender, EventArgs e)
        {
            progressbarAdapter.ShowProgressbar(ProgressbarType.DialUpDisconnect, ServiceType.DialUpConnect, sender.ToString());
        }

        private void OnFinished(object sender, EventArgs e)
        {
            progressbarAdapter.RemoveProgressbar();
        }

        // External called methods

        public DialogResult ShowDialog(Form owner)
        {
            // Subscribed only while this method runs and removed before it returns, so repeated
            // calls don't stack handlers.
            progressbarAdapter.ProgressBarWindowCanceled += OnRemovingProgressBar;
            // Stays OK when no profiles exist and the add dialog is shown instead.
            var result = DialogResult.OK;

            // All handlers are wired only when the dialog is created. Later calls reuse them
            // together with the dialog's existing profile list.
            if (availableDialUpConnections == null)
            {
                InitializeData();
                var dialUpProfiles = model.GetDialUpProfiles2();
                availableDialUpConnections = new DialUpSelectionDialog(dialUpProfiles, RasApi, coreInstanceProvider);
                availableDialUpConnections.OnConnect += OnConnected;
                availableDialUpConnections.OnDisconnect += OnDisconnected;
                availableDialUpConnections.OnFinished += OnFinished;
                availableDialUpConnections.EditProfile += value => DisplayEditDialog(value, availableDialUpConnections);
                availableDialUpConnections.CreateNewProfile += (sender, e) => DisplayAddDialog(availableDialUpConnections);
                availableDialUpConnections.DeleteProfile += value => SelectionDialogDeleteProfile(value);
                availableDialUpConnections.ConnectProfile += value => {
                    // The boolean result of the dial attempt becomes the dialog's IsConnected
                    // flag.
                    availableDialUpConnections.IsConnected = ConnectDialUp(value);
                };
                availableDialUpConnections.DisconnectProfile += value => RasApi.Disconnect(value);
                availableDialUpConnections.SetAutoVpn += value => model.SetAutoVpn(value.EntryName, value.AutoVpn);
            }

            // The count is taken again on every call. With zero profiles, the add dialog opens on
            // the given owner and the selection dialog is not shown.
            var profilesCount = model.GetDialUpProfiles().Count;
            if(profilesCount > 0)
                result = availableDialUpConnections.ShowDialog(owner);
            else
                DisplayAddDialog(owner);

            progressbarAdapter.ProgressBarWindowCanceled -= OnRemovingProgressBar;

            return result;
        }

        public void DisconnectVpnClient()
        {
            vpnHandler.DisconnectVpn();
        }

        /// <summary>
        /// Any existing VPN is dropped before the dial-up VPN connect is started.
        /// </summary>
        public void ConnectToVpnClient()
        {
            DisconnectVpnClient();
            vpnHandler.DialUpConnectVpn();
        }

        public bool ConnectDialUp(string entryName)
        {
            return dialUpUi.ConnectDialUp(entryName);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Must run before the model calls in OnAddItem and OnEditItem, because they pass these
        /// properties rather than reading the view directly.
        /// </summary>
        private void GetProperties()
        {
            DialupName = view.ProfileDialupName;
            DialupDevice = view.ProfileDeviceName;
            DialupPhoneNumber = view.ProfilePhoneNumber;
            DialupPhoneAreaCode = view.ProfileAreaCode;
            DialupPhonePrefix = view.ProfilePhonePrefix;
            DialupCountryId = view.ProfileCountryCode;
        }

        private void OnAddItem(object sender, EventArgs e)
        {
            GetProperties();

            var success = model.CreateEntry(DialupName, DialupCountryId, DialupPhoneNumber,
                                        DialupPhoneAreaCode, DialupPhonePrefix, DialupDevice, view.SaveCredentials,
                                        view.User, view.UserPassword, view.DomainName);

            // Three outcomes are possible. OK hides the view and announces the new profile.
            // RASBASE_DIVISION shows DIALUP_MODEM_ERROR1. Any other code shows the generic modem
            // error. In both error cases the view stays open for correction.
            if (success == Win32ApiResult.OK)
            {
                view.Hide();
                InvokeProfileAdded();
            }
            else if (success == Win32ApiResult.RASBASE_DIVISION)
            {
                DisplayMessage(MessageID.DIALUP_MODEM_ERROR1);
            }
            else
                DisplayMessage(MessageID.DIALUP_MODEM_ERROR);
        }

        private void DisplayMessage(MessageID messageId)
        {
            messageLogic.DisplayMessage(messageId);
        }

        private void OnEditItem(object sender, EventArgs e)
        {
            GetProperties();
            // No result is checked here; ProfileEdited follows the call directly.
            model.EditEntry(DialupName, DialupCountryId, DialupPhoneNumber,
                            DialupPhoneAreaCode, DialupPhonePrefix, DialupDevice, view.SaveCredentials,
                            view.User, view.UserPassword, view.DomainName);
            InvokeProfileEdited();
        }

        private void OnSettings(object sender, EventArgs e)
        {
            // The view is disabled while the device settings are edited. Afterwards it is
            // re-enabled and the device list is reloaded with the same device selected.
            view.Enabled = false;
            var selectedDevice = view.SelectedDevice;
            model.EditSettings(view.ProfileDialupName, selectedDevice);
            view.UpdateDevices(model.GetRelevantRasDeviceNames(), selectedDevice);
            view.Enabled = true;
        }
        
        /// <summary>
        /// Cancelling the progress window is handled like a finished connection, so a pending
        /// connect can still complete its VPN step.
        /// </summary>
        private void OnRemovingProgressBar(ProgressbarType type)
        {
            HandleConnectionFinished();
        }

        private void HandleChangingToConnect()
        {
            progressbarAdapter.RemoveProgressbar();
        }

        private void HandleChangingToDisconnect()
        {
            // Unlike the connect case, a disconnect also clears the dialog's connected flag.
            progressbarAdapter.RemoveProgressbar();
            if (availableDialUpConnections != null)
                availableDialUpConnections.IsConnected = false;
        }

        private void HandleConnectionFinished()
        {
            // Only acts while the selection dialog has a connect in progress. Finish events from
            // other sources are ignored.
            if (availableDialUpConnections == null || !availableDialUpConnections.IsConnectInProgress)
                return;

            // The model decides whether a VPN is needed for the entry, and its result is handed to
            // the dialog.
            var connected = model.ConnectToVpnIfRequired(availableDialUpConnections.DialUpEntry);
            availableDialUpConnections.OnConnectionFinished(connected);
        }

        private void InvokeProfileAdded()
        {
            // The delegate is copied to a local first, so it can't become null between the check
            // and the call.
            var action = ProfileAdded;
            if (action != null)
                action();

            if (availableDialUpConnections != null)
            {
                // DialupName comes from the submission that GetProperties just captured.
                var entry = model.GetDialUpProfile(DialupName);
                availableDialUpConnections.AddNewProfile(entry);
            }
        }

        private void InvokeProfileDeleted(string name)
        {
            var action = ProfileDeleted;
            if (action != null)
                action(name);

            if (availableDialUpConnections != null)
                availableDialUpConnections.RemoveProfile(name);
        }

        private void InvokeProfileEdited()
        {
            var action = ProfileEdited;
            if (action != null)
                action(DialupName);

            // Name and device are passed so that the dialog's row matches the edited entry.
            if (availableDialUpConnections != null)
                availableDialUpConnections.UpdateEditedProfile(DialupName, DialupDevice);
        }


        #endregion
    }
}
