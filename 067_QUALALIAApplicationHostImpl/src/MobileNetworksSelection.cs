/*
 * Drives manual operator selection once available-network results arrive.
 * ShowViewAvailableMobilesWindow posts its work to the UI thread, finds the current network, then
 * loops: it shows the network list and asks whether to use the chosen bearer automatically or
 * exclusively, and passes the answer to the mobile core through SelectWan. Cancelling, or
 * re-picking the current network when its preference already matches, stops the query and
 * reselects the current network with the preference saved before the query. The
 * viewAvailableWindow field lets a repeated result only refresh an open window, and the service
 * manager's QueryAvailableNetworkInProgress flag is cleared when the query ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Contracts.Adapter;
using Galrotro.Core.Contracts;
using Galrotro.Core.CoreInstanceProvider;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Resources;
using Galrotro.View.SecondaryWindows;

namespace QUALALIA.ApplicationHost.Impl
{
	internal class MobileNetworksSelection
	{
        private readonly IGuiAdapter guiAdapter;
        private readonly IUiSynchronizationProvider synchProvider;
		private ServiceManager serviceManager;
		private readonly IL2MobileCore mobileCore;
		private readonly ICoreInstanceProvider coreInstanceProvider;
		private readonly SystrayNotification systrayNotification;
		/// <summary>
		/// Set while the dialog loop runs and cleared after it; while it is non-null, a repeated
		/// results callback only refreshes the list instead of opening a second window.
		/// </summary>
		private frmViewAvailableConnections viewAvailableWindow;
		private readonly Logger logger;

		/// <summary>
		/// When set, the next results callback skips the dialog and restores the network that was
		/// current.
		/// </summary>
		internal bool ViewAvailableMobilesIsCanceled { get; set; }

		internal MobileNetworksSelection(ServiceManager servicemanager, IGuiAdapter guiAdapter,
                                         SystrayNotification systrayNotification, IUiSynchronizationProvider synchProvider)
		{
            if (synchProvider == null)
            {
                throw new ArgumentNullException(nameof(synchProvider));
            }

			logger = LoggerProvider.GetKnownLogger(KnownLoggerType.UICore, "UIf");

			this.systrayNotification = systrayNotification;
			serviceManager = servicemanager;
            this.guiAdapter = guiAdapter;
            this.synchProvider = synchProvider;
			ViewAvailableMobilesIsCanceled = false;
			coreInstanceProvider = CoreInstanceProvider.Instance;
			// Resolved once here and used for every operator selection and for stopping the query.
			mobileCore = coreInstanceProvider.GetInstanceOf<IL2MobileCore>();
		}

		internal void RemoveViewAvailableWindow()
		{
			if (viewAvailableWindow == null)
			{
				return;
			}

			try
			{
				logger.Log(TraceLevel.Verbose, "RemoveViewAvailableWindow");
				viewAvailableWindow.Close();
				viewAvailableWindow.Dispose();
				// Cleared so the next results callback opens a new window rather than updating a
				// disposed one; if Close or Dispose throws, the error is logged and the field
				// stays set.
				viewAvailableWindow = null;
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		/// <summary>
		/// Selects directly by operator id, without the progress bar and trace that SelectWan adds.
		/// </summary>
		internal void ReselectWan(int opId, PreferredWanConnection ratPreference)
		{
			mobileCore.SelectOperatorManually(opId, ratPreference);
		}

		private void SelectWan(Network net, PreferredWanConnection ratPreference)
		{
			using (Tracer tracer = new Tracer())
			{
				// A null network means no current network was found, so automatic selection is
				// used and ratPreference is ignored.
				if (net == null)
				{
					tracer.WriteTraceLine("Set automatic operator selection");
					mobileCore.SelectOperatorAutomatically();
					return;
				}

				serviceManager.Progressbar.ShowProgressbar(ProgressbarType.Connect,
				                                           ServiceType.Wan,
				                                           net.Name);

				tracer.WriteTraceLine(net.OperatorID + ";" + net.Name + "; RatPref=" + ratPreference);

				mobileCore.SelectOperatorManually(net.OperatorID, ratPreference);
			}
		}

        internal void ShowViewAvailableMobilesWindow(IList<Network> networks)
		{
			// Runs later on the UI thread through synchProvider.Post, so the outer method returns
			// before any dialog appears; networks is captured from the caller.
			void UiNotification(object arg)
			{
				using (Tracer tracer = new Tracer())
				{
					try
					{
						this.serviceManager.Progressbar.RemoveProgressbar(ProgressbarType.Ussd);

						// A null or empty list shows an error with other dialogs hidden and ends
						// the query.
						if ((networks == null) || (networks.Count < 1))
						{
							DialogFormBase.SetInvisible();
							DisplayMessages.DisplayErrorMessage(Strings.ViewAvailableNoNetworks, false);
                            DialogFormBase.SetVisible();
							this.serviceManager.QueryAvailableNetworkInProgress = false;
							return;
						}

						Network currentNetwork = null;
						// Among networks marked Current, a later one replaces the kept one only if
						// its Bearer compares greater, so ties keep the first.
						foreach (Network iterNet in networks)
						{
							if (iterNet.Status == NetworkStatus.Current)
							{
								if ((currentNetwork == null) || (currentNetwork.Bearer < iterNet.Bearer))
								{
									currentNetwork = iterNet;
								}
							}
						}

						// A cancelled view stops the query and reselects the current network
						// (automatic if there is none) with the preference saved before the query.
						if (ViewAvailableMobilesIsCanceled)
						{
							mobileCore.StopQueryingAvailableNetworks();
							SelectWan(currentNetwork, serviceManager.DeviceManager.RatPreferenceBeforeQueryNetworks);
							this.serviceManager.QueryAvailableNetworkInProgress = false;
							return;
						}

						if (viewAvailableWindow != null)
						{
							// Window already displayed. Just update the
							// list of networks and that's it.
							viewAvailableWindow.UpdateData();
							return;
						}

						WanDevice device = mobileCore.CurrentDevice;
						if (device == null)
						{
							tracer.WriteErrorLine("{0}: no current device", "ShowViewAvailableMobilesWindow");
							this.serviceManager.QueryAvailableNetworkInProgress = false;
							return;
						}

						// Starting at YesToAll enters the loop once; the loop repeats only while
						// the question returns YesToAll, which reopens the list.
						DisplayMessages.YesNoCancel answer = DisplayMessages.YesNoCancel.YesToAll;

						systrayNotification.HideNotificationMenu();

						PreferredWanConnection supportedRatPreferences = device.SuppConnPrefs;
						tracer.WriteTraceLine("{0}: supportedRatPreferences={1}", "ShowViewAvailableMobilesWindow", supportedRatPreferences);

						while (answer == DisplayMessages.YesNoCancel.YesToAll)
						{
							// A new window is created on each pass; its selected Network and
							// BearerString are read after it closes.
							viewAvailableWindow = new frmViewAvailableConnections(networks);
							DialogResult res = viewAvailableWindow.ShowDialog(guiAdapter.MainForm);
							// Any result other than OK ends the selection and restores the current
							// network.
							if (res != DialogResult.OK)
							{
								tracer.WriteTraceLine("{0}: screen closed or cancelled.", "ShowViewAvailableMobilesWindow");
								BreakNetworkSelection(currentNetwork);
								break;
							}

							PreferredWanConnection wantedRatPreference;
							PreferredWanConnection automaticRatPreference;
							ConnectionType bearer = viewAvailableWindow.Network.Bearer;
							// The bearer maps to an exclusive preference and, through
							// GetAutomaticRatPreference, to the first supported preference in the
							// priority list from that bearer's entry onward.
							switch (bearer)
							{
								case ConnectionType.Umts:
									wantedRatPreference = PreferredWanConnection.UmtsOnly;
									automaticRatPreference =
										GetAutomaticRatPreference(supportedRatPreferences, PreferredWanConnection.UmtsFirst);
									break;
								case ConnectionType.Gprs:
									wantedRatPreference = PreferredWanConnection.GprsOnly;
									automaticRatPreference = GetAutomaticRatPreference(supportedRatPreferences, PreferredWanConnection.GprsFirst);
									break;
								case ConnectionType.Lte:
									wantedRatPreference = PreferredWanConnection.LteOnly;
									automaticRatPreference = GetAutomaticRatPreference(supportedRatPreferences, PreferredWanConnection.LteFirst);
									break;
								default:
									logger.Log(TraceLevel.Error, "{0}: no valid bearer ({1})",
									           "ShowViewAvailableMobilesWindow", bearer);
									// answer is still YesToAll here, so continue shows the list
									// again for another pick.
									continue;
							}

							// An unsupported exclusive preference is only traced; it is still
							// offered and used if the user chooses it.
							bool wantedRatPreferenceSupported = IsRatPreferenceSupported(supportedRatPreferences, wantedRatPreference);
                            if (!wantedRatPreferenceSupported)
							{
								tracer.WriteTraceLine("{0}: only -> {1} not supported!", "ShowViewAvailableMobilesWindow", wantedRatPreference);
							}


							bool automaticRatPreferenceSupported = true;
							// When the lookup yields Auto, ModemAll is used instead and its
							// support is traced.
							if (automaticRatPreference == PreferredWanConnection.Auto)
							{
								automaticRatPreference = PreferredWanConnection.ModemAll;
								automaticRatPreferenceSupported =
									IsRatPreferenceSupported(supportedRatPreferences, automaticRatPreference);
								if (!automaticRatPreferenceSupported)
								{
									tracer.WriteTraceLine("{0}: auto -> {1} not supported!", "ShowViewAvailableMobilesWindow",
									                      automaticRatPreference);
								}
							}

                          
							if (viewAvailableWindow.Network.Status == NetworkStatus.Current)
							{
								// bitAuto is always true, so the automatic preference is compared:
								// re-picking the current network whose device preference already
								// matches ends the selection without asking.
								bool bitAuto = true;
								PreferredWanConnection pref = bitAuto ? automaticRatPreference : wantedRatPreference;
								tracer.WriteTraceLine("{0}: Current or Home selected", "ShowViewAvailableMobilesWindow");
								if (device.PreferredConnection == pref)
								{
									tracer.WriteTraceLine("{0}: ... and already required preference -> break", "ShowViewAvailableMobilesWindow");
									BreakNetworkSelection(currentNetwork);
									break;
								}
							}

							// Yes selects with the automatic preference and No with the exclusive
							// one; Cancel leaves the loop without selecting, and YesToAll shows
							// the list again.
							answer = DisplayMessages.DisplayQuestion(string.Format(Strings.StrSelectBearerPref, viewAvailableWindow.BearerString), Strings.ButtonAutomatic, string.Format(Strings.ButtonUseOnly, viewAvailableWindow.BearerString), Strings.ButtonCancel);
                            logger.Log(TraceLevel.Info, "{0}: Automatic? The answer was {1}",
							           "ShowViewAvailableMobilesWindow", answer);
							if (answer == DisplayMessages.YesNoCancel.No)
							{
								SelectWan(viewAvailableWindow.Network, wantedRatPreference);
							}
                            else if (answer == DisplayMessages.YesNoCancel.Yes)
                            {
								SelectWan(viewAvailableWindow.Network, automaticRatPreference);
							}
						}

						// Normal end: the query is over, the main form is re-enabled and the last
						// window is disposed.
						serviceManager.QueryAvailableNetworkInProgress = false;
						guiAdapter.MainForm.Enabled = true;
						if (viewAvailableWindow != null)
						{
							viewAvailableWindow.Dispose();
							viewAvailableWindow = null;
						}
					}
					catch (Exception ex)
					{
						// On an error the same flags are reset, and the tray menu hidden earlier
						// is shown again.
						tracer.WriteErrorLine(ex);
						serviceManager.QueryAvailableNetworkInProgress = false;
						guiAdapter.MainForm.Enabled = true;
						systrayNotification.ShowNotificationMenu();
					}
					finally
					{
                        // Runs on every path, including the early returns above.
                        this.serviceManager.DeviceManager.ShowAvailableNetworks = false;
					}
				}
			}

            synchProvider.Post(UiNotification);
		}

        /// <summary>
        /// Stops the query, reselects the current network (automatic if null) with the pre-query
        /// preference, and shows the tray menu again.
        /// </summary>
        private void BreakNetworkSelection(Network currentNetwork)
        {
            mobileCore.StopQueryingAvailableNetworks();
            SelectWan(currentNetwork, serviceManager.DeviceManager.RatPreferenceBeforeQueryNetworks);
            systrayNotification.ShowNotificationMenu();
        }

        /// <summary>
        /// Scans the priority list from startingRatPreference onward and returns the first
        /// supported entry; entries before the start are never tried. Example: starting at
        /// UmtsFirst with only GprsFirst supported, UmtsFirst and LteFirst both fail and 0 is
        /// returned. A start not in the list also gives 0.
        /// </summary>
        private PreferredWanConnection GetAutomaticRatPreference(PreferredWanConnection supportedRatPreferences, PreferredWanConnection startingRatPreference)
        {
            bool found = false;
            int size = RatPreferencePriorityList.Length;

            for (int i = 0; i < size; i++)
            {
                PreferredWanConnection step = RatPreferencePriorityList[i];
                
                if (!found)
                {
                    if (step != startingRatPreference)
                    {
                        continue;
                    }

                    found = true;
                }

                bool supported = IsRatPreferenceSupported(supportedRatPreferences, step);
                if (supported)
                {
                    return step;
                }
            }

            // none of supported? to be defensive:
            return 0;
        }

        private bool IsRatPreferenceSupported(PreferredWanConnection supportedRatPreferences, PreferredWanConnection wantedRatPreference)
        {
            // Supported when the two flag sets share at least one bit.
            bool supported = ((supportedRatPreferences & wantedRatPreference) != 0);
            return supported;
        }

        /// <summary>
        /// The order sets the fallback for GetAutomaticRatPreference, which only tries the starting
        /// entry and those after it.
        /// </summary>
        private static readonly PreferredWanConnection[] RatPreferencePriorityList = new[]
            {
                PreferredWanConnection.GprsFirst, 
                PreferredWanConnection.UmtsFirst, 
                PreferredWanConnection.LteFirst,
            }; 
	}
}
