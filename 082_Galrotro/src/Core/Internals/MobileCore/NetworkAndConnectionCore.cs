/*
 * Tracks the mobile network and data connection for a parent MobileCore, and runs operator
 * selection and available-network queries against the device. Update takes change bits plus
 * device, network and connection snapshots. It writes the values into the shared
 * NetworkAndConnectionCoreVariables, queues reporting and customization notices on the thread
 * pool, recomputes permissions, and returns only the transition bits that actually changed. Each
 * query, selection and stop request moves onto the thread pool and checks and marks state under
 * parent.informationLock. It then calls the device outside the lock and rolls the marks back if
 * that call fails. Device completion callbacks clear those marks, and a one-shot timer ends a
 * network query that never reports back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using Galrotro.Mondrian;

namespace Galrotro.Core.Internals.MobileCore
{
	/// <summary>
	/// Apart from the query timer, the result list and one log flag, every value this class reads
	/// or writes lives in NetworkAndConnectionCoreVariables through its type name. Any other
	/// instance would therefore see and change the same state.
	/// </summary>
	internal class NetworkAndConnectionCore
	{
		/// <summary>
		/// Arguments are the direction word ("received" or "sent"), the negative value after
		/// subtracting the baseline, and the replacement "0".
		/// </summary>
		private const string MessageForDataCorrection = "NetworkAndConnectionCore: Current {0} bytes in mobile core must be corrected ({1} -> {2})!";

		/// <summary>
		/// Passed to Timer.Change as a due time in milliseconds, so a started network query is
		/// abandoned after three minutes.
		/// </summary>
		private const long TimeoutForQueryingAvailableNetworks = 3 * 60 * 1000;

		/// <summary>
		/// Milliseconds passed to Thread.Sleep, giving a five-second pause between switching the
		/// radio preference and starting the network query.
		/// </summary>
		private const int QualcommChipTimeout = 5 * 1000;

		/// <summary>
		/// Bytes. If the first positive download sample after activation is above this, the whole
		/// sample becomes the download baseline.
		/// </summary>
		private const long MaximumInitialConnectionDataDownload = 4 * 1000L;
		/// <summary>
		/// Bytes subtracted from an oversized first upload sample to form the upload baseline.
		/// </summary>
		private const long HalfMaximumInitialConnectionDataUpload = 5 * 1000L;
		/// <summary>
		/// Twice the half value, so 10000 bytes. Only first upload samples above this get a nonzero
		/// baseline.
		/// </summary>
		private const long MaximumInitialConnectionDataUpload = 2 * HalfMaximumInitialConnectionDataUpload;

		/// <summary>
		/// Either device bit means every device field may be new, so Update treats both identity
		/// and operator as changed.
		/// </summary>
		private const L1MobileDeviceAccessChange DeviceAddedOrRemoved = L1MobileDeviceAccessChange.DeviceAdded | L1MobileDeviceAccessChange.DeviceRemoved;
		private const L1MobileDeviceAccessChange DeviceIdentityChanged = L1MobileDeviceAccessChange.DeviceIdentityChanged;
		private const L1MobileDeviceAccessChange DeviceOperatorChanged = L1MobileDeviceAccessChange.DeviceOperatorChanged;

		/// <summary>
		/// Either network bit forces Update to re-read carrier, roaming, signal strength and
		/// location together.
		/// </summary>
		private const L1MobileDeviceAccessChange NetworkAddedOrRemoved = L1MobileDeviceAccessChange.NetworkAdded | L1MobileDeviceAccessChange.NetworkRemoved;
		private const L1MobileDeviceAccessChange NetworkCarrierChanged = L1MobileDeviceAccessChange.NetworkCarrierChanged;
		private const L1MobileDeviceAccessChange NetworkRoamingChanged = L1MobileDeviceAccessChange.NetworkRoamingChanged;
		private const L1MobileDeviceAccessChange NetworkSignalStrengthChanged = L1MobileDeviceAccessChange.NetworkSignalStrengthChanged;
		private const L1MobileDeviceAccessChange NetworkLocationChanged = L1MobileDeviceAccessChange.NetworkLocationChanged;
		/// <summary>
		/// Union of every network bit. Any of them in a change sets the ToBeRemovedNetwork
		/// transition in Update.
		/// </summary>
		private const L1MobileDeviceAccessChange ToBeRemovedNetworkChanged = NetworkAddedOrRemoved | NetworkCarrierChanged | NetworkRoamingChanged | NetworkSignalStrengthChanged | NetworkLocationChanged;

		/// <summary>
		/// Either connection bit forces Update to re-read both connection state and data counters.
		/// </summary>
		private const L1MobileDeviceAccessChange ConnectionAddedOrRemoved = L1MobileDeviceAccessChange.ConnectionAdded | L1MobileDeviceAccessChange.ConnectionRemoved;
		private const L1MobileDeviceAccessChange ConnectionDataChanged = L1MobileDeviceAccessChange.ConnectionDataChanged;
		private const L1MobileDeviceAccessChange ConnectionStateChanged = L1MobileDeviceAccessChange.ConnectionStateChanged;

		private readonly Logger logger;
		private readonly MobileCore parent;

		/// <summary>
		/// Cleared and refilled each time a query finishes. The same instance is passed to
		/// listeners and to the parent.
		/// </summary>
		private readonly List<Network> availableNetworks;

		/// <summary>
		/// Records whether the previous IsStartingQanAllowed call answered yes. Any refusal resets
		/// it to false.
		/// </summary>
		private bool oldIsStartingQanAllowed;

		/// <summary>
		/// Used as a one-shot. It is armed with Change(timeout, -1) when a query starts and
		/// disarmed with Timeout.Infinite when the query ends.
		/// </summary>
		private readonly Timer timerForQueryingAvailableNetworks;

		/// <summary>
		/// Scan order for GetMaxSupportedRatPreference. A scan starts at the requested entry and
		/// moves right only, so earlier entries are never picked. For example, a scan starting at
		/// UmtsOnly can only return UmtsOnly or GsmUmts.
		/// </summary>
		private static PreferredWanConnection[] RatPreferencePriorityList = new[] {
			PreferredWanConnection.GsmOnly,
			PreferredWanConnection.Lte,
			PreferredWanConnection.UmtsOnly,
			PreferredWanConnection.GsmUmts
		};
		/// <summary>
		/// Raised from OnQueryingAvailableNetworksFinished through the parent's delegate handler
		/// with the sorted, deduplicated list.
		/// </summary>
		internal event Action<IEnumerable<Network>> QueryingAvailableNetworksFinished;

		/// <summary>
		/// These properties read the shared variables directly. The write-only setters forward to
		/// the matching Set methods, so they touch the same state that Update and the thread-pool
		/// workers change.
		/// </summary>
		internal PreferredWanConnection SelectedRatPreference { get { return NetworkAndConnectionCoreVariables.originalSelectedRatPreference; } }

		internal bool AvailableNetworksAreBeingQueried { get { return NetworkAndConnectionCoreVariables.availableNetworksAreBeingQueried; } }

		internal bool QanPhase1IsBeingDone { set { NetworkAndConnectionCoreVariables.SetQanPhase1IsBeingDone(value); } }

		internal bool OperatorIsBeingSelectedManually { set { NetworkAndConnectionCoreVariables.SetOperatorIsBeingSelectedManually(value); } }

		internal int WantedPlmnForSom { set { NetworkAndConnectionCoreVariables.SetWantedPlmnForSom(value); } }
		internal PreferredWanConnection WantedRatPreferenceForSom { get { return NetworkAndConnectionCoreVariables.wantedRatPreferenceForSom; } set { NetworkAndConnectionCoreVariables.SetWantedRatPreferenceForSom(value); } }
		internal bool SomPhase1IsBeingDone { set { NetworkAndConnectionCoreVariables.SetSomPhase1IsBeingDone(value); } }
		internal bool SomPhase2IsBeingDone { set { NetworkAndConnectionCoreVariables.SetSomPhase2IsBeingDone(value); } }

		internal bool CurrentRatPreferenceIsBeingSet { set { NetworkAndConnectionCoreVariables.SetCurrentRatPreferenceIsBeingSet(value); } }

		internal PreferredWanConnection WantedRatPreferenceForScrp { set { NetworkAndConnectionCoreVariables.SetWantedRatPreferenceForScrp(value); } }

		internal bool NetworkExists { get { return NetworkAndConnectionCoreVariables.networkExists; } }
		internal bool NetworkIsBeingFaked { get { return NetworkAndConnectionCoreVariables.networkIsBeingFaked; } }
		internal ConnectionType NetworkRadioAccessTechnology { get { return NetworkAndConnectionCoreVariables.networkRadioAccessTechnology; } }
		internal int NetworkCarrierId { get { return NetworkAndConnectionCoreVariables.networkCarrierId; } }
		internal bool NetworkRoaming { get { return NetworkAndConnectionCoreVariables.networkRoaming; } }
		internal NetworkSwitchingType NetworkSwitchingInRoaming { get { return NetworkAndConnectionCoreVariables.networkSwitchingInRoaming; } }
		internal int NetworkSignalStrength { get { return NetworkAndConnectionCoreVariables.networkSignalStrength; } }
		internal bool NetworkSignalExists { get { return NetworkAndConnectionCoreVariables.networkSignalExists; } }
		internal string NetworkCellId { get { return NetworkAndConnectionCoreVariables.networkCellId; } }
		internal string NetworkLac { get { return NetworkAndConnectionCoreVariables.networkLac; } }
		internal string NetworkRncId { get { return NetworkAndConnectionCoreVariables.networkRncId; } }

		internal bool ConnectionExists { get { return NetworkAndConnectionCoreVariables.connectionExists; } }
		internal L1ConnectionState ConnectionState { get { return NetworkAndConnectionCoreVariables.connectionState; } }
		internal bool ConnectionIsEstablished { get { return NetworkAndConnectionCoreVariables.connectionIsEstablished; } }
		internal bool ConnectionIsBeingEstablished { get { return NetworkAndConnectionCoreVariables.connectionIsBeingEstablished; } }
		internal bool ConnectionIsActive { get { return NetworkAndConnectionCoreVariables.connectionIsActive; } }
		internal long ConnectionDataDownload { get { return NetworkAndConnectionCoreVariables.connectionDataDownload; } }
		internal long ConnectionDataUpload { get { return NetworkAndConnectionCoreVariables.connectionDataUpload; } }

		/// <summary>
		/// Re-reads only the fields the change bits point at. Each field is stored through a Set or
		/// Update call that reports whether the stored value differed, and only real differences
		/// add transition bits or trigger follow-up work. A null info argument means that part is
		/// absent, and its fields are stored as zero, false, empty or NoConnection. A result of 0
		/// means nothing visible changed.
		/// </summary>
		internal NetworkAndConnectionCoreTransition Update(L1MobileDeviceAccessChange change,
			IL1MobileDeviceInfo deviceInfo,
			IL1MobileNetworkInfo networkInfo,
			IL1MobileConnectionInfo connectionInfo,
			bool deviceIsActive,
			bool simIsAccessible,
			bool deviceExistsIsChanged,
			bool simIsAccessibleIsChanged)
		{
			// Tests the change against the full network mask. It only decides whether the
			// ToBeRemovedNetwork transition is set.
			bool deviceIsAddedOrRemoved = (change & ToBeRemovedNetworkChanged) != 0;
			NetworkAndConnectionCoreTransition transition = 0;
			bool deviceIdentityHasChanged = false;
			bool deviceOperatorHasChanged = false;
			// Adding or removing a device makes both device-derived groups stale, whatever other
			// bits are present.
			if ((change & DeviceAddedOrRemoved) != 0)
			{
				deviceIdentityHasChanged = true;
				deviceOperatorHasChanged = true;
			}
			else
			{
				deviceIdentityHasChanged = (change & DeviceIdentityChanged) != 0;
				deviceOperatorHasChanged = (change & DeviceOperatorChanged) != 0;
			}
			if (deviceIsAddedOrRemoved)
				transition |= NetworkAndConnectionCoreTransition.ToBeRemovedNetwork;

			bool networkCarrierHasChanged = false;
			bool networkRoamingHasChanged = false;
			bool networkSignalStrengthHasChanged = false;
			bool networkLocationHasChanged = false;
			// Network added or removed: every network field is re-read, even if its own bit is
			// absent.
			if ((change & NetworkAddedOrRemoved) != 0)
			{
				networkCarrierHasChanged = true;
				networkRoamingHasChanged = true;
				networkSignalStrengthHasChanged = true;
				networkLocationHasChanged = true;
			}
			else
			{
				networkCarrierHasChanged = (change & NetworkCarrierChanged) != 0;
				networkRoamingHasChanged = (change & NetworkRoamingChanged) != 0;
				networkSignalStrengthHasChanged = (change & NetworkSignalStrengthChanged) != 0;
				networkLocationHasChanged = (change & NetworkLocationChanged) != 0;
			}
			bool connectionDataHasChanged = false;
			bool connectionStateHasChanged = false;
			// Connection added or removed: both state and counters are re-read.
			if ((change & ConnectionAddedOrRemoved) != 0)
			{
				connectionDataHasChanged = true;
				connectionStateHasChanged = true;
			}
			else
			{
				connectionDataHasChanged = (change & ConnectionDataChanged) != 0;
				connectionStateHasChanged = (change & ConnectionStateChanged) != 0;
			}
			// These flags are only collected while values are stored. They are acted on after all
			// stores, so each permission is recomputed from the fully updated state.
			bool thereIsRatRelevantChange = false;
			bool thereIsRatOperationRelevantChange = false;
			bool thereIsQanManuallyRelevantChange = false;
			bool thereIsSomRelevantChange = false;
			bool thereIsScrpRelevantChange = false;
			bool thereIsSelectingOperatorAutomaticallyRelevantChange = false;
			bool thereIsSettingCurrentRatPreferenceRelevantChange = false;
			bool startingQanIsAllowedToBeChanged = false;
			bool queryingAvailableNetworksIsAllowedToBeChanged = false;
			bool selectingOperatorManuallyIsAllowedToBeChanged = false;
			bool selectingOperatorAutomaticallyIsAllowedToBeChanged = false;
			bool settingCurrentRatPreferenceIsAllowedToBeChanged = false;
			// Device inactive or SIM inaccessible marks the permission groups for recomputation.
			// Of these, the automatic-selection flag is read at the end, where it clears any
			// automatic selection still marked as running.
			if (!(deviceIsActive && simIsAccessible))
			{
				queryingAvailableNetworksIsAllowedToBeChanged = true;
				selectingOperatorManuallyIsAllowedToBeChanged = true;
				selectingOperatorAutomaticallyIsAllowedToBeChanged = true;
				settingCurrentRatPreferenceIsAllowedToBeChanged = true;
			}
			// A change in whether the device exists forces the corrected supported preferences to
			// be pushed to the parent's sdkAndDeviceCore later in this method.
			if (deviceExistsIsChanged)
			{
				thereIsScrpRelevantChange = true;
			}
			// Only the move into an accessible SIM (changed and now true) triggers pushing the
			// corrected selected preference. Losing SIM access does not.
			if (simIsAccessible)
			{
				if (simIsAccessibleIsChanged)
				{
					thereIsSomRelevantChange = true;
				}
			}

			// With no device info, supported and selected preferences store as 0 and the mode as
			// not automatic, so removing the device clears them.
			bool deviceInfoIsNotNull = deviceInfo != null;
			if (deviceIdentityHasChanged)
			{
				PreferredWanConnection supportedRatPreferences = deviceInfoIsNotNull ? deviceInfo.SupportedRadioAccessPreferences : 0;
				// The Set call returns true only when the stored value differs. That return is the
				// only thing that marks the preference data as needing correction.
				bool originalSupportedRatPreferencesHaveChanged = NetworkAndConnectionCoreVariables.SetOriginalSupportedRatPreferences(supportedRatPreferences);
				if (originalSupportedRatPreferencesHaveChanged)
				{
					thereIsRatRelevantChange = true;
				}
			}
			if (deviceOperatorHasChanged)
			{
				PreferredWanConnection selectedRatPreference = deviceInfoIsNotNull ? deviceInfo.SelectedRadioAccessPreference : 0;
				// Automatic only when device info exists and reports
				// L1OperatorSelectionMode.Automatic. Null device info counts as manual.
				bool operatorSelectionModeIsAutomatic = deviceInfoIsNotNull ? deviceInfo.OperatorSelectionMode == L1OperatorSelectionMode.Automatic : false;

				bool originalSelectedRatPreferenceHasChanged = NetworkAndConnectionCoreVariables.SetOriginalSelectedRatPreference(selectedRatPreference);
				if (originalSelectedRatPreferenceHasChanged)
				{
					thereIsRatRelevantChange = true;
				}

				bool originalOperatorSelectionModeHasChanged = NetworkAndConnectionCoreVariables.SetOperatorSelectionModeIsAutomatic(operatorSelectionModeIsAutomatic);
				if (originalOperatorSelectionModeHasChanged)
				{
					thereIsSelectingOperatorAutomaticallyRelevantChange = true;
				}
			}

			bool networkInfoIsNotNull = networkInfo != null;
			bool connectionInfoIsNotNull = connectionInfo != null;

			bool networkExistsValue;
			bool networkIsBeingFakedValue;
			// A connection without network info counts as an existing but faked network. Only
			// signal strength is re-read, and it reads as 0 because networkInfo is null. Carrier,
			// roaming and location keep their previous stored values.
			if (!networkInfoIsNotNull && connectionInfoIsNotNull)
			{
				networkExistsValue = true;
				networkIsBeingFakedValue = true;
				networkCarrierHasChanged = false;
				networkRoamingHasChanged = false;
				networkSignalStrengthHasChanged = true;
				networkLocationHasChanged = false;
			}
			else
			{
				networkExistsValue = networkInfoIsNotNull;
				networkIsBeingFakedValue = false;
			}
			// A flip in network existence is both a visible transition and a reason to recompute
			// the starting-query permission further down.
			bool networkExistsHasChanged = NetworkAndConnectionCoreVariables.SetNetworkExists(networkExistsValue);
			if (networkExistsHasChanged)
			{
				transition |= NetworkAndConnectionCoreTransition.NetworkExists;
				startingQanIsAllowedToBeChanged = true;
			}
			NetworkAndConnectionCoreVariables.SetNetworkIsBeingFaked(networkIsBeingFakedValue);

			// Fallback timestamp, used when the info object that would carry its own change ticks
			// is null.
			long utcCurrentTimeInTicks = TickProvider.GetTickCount();
			long utcTimeInTicks;
			if (networkCarrierHasChanged)
			{
				// The carrier ID is stored without notice. Only a change in radio access
				// technology is reported, with the network's CarrierChangeTicks or the current
				// tick.
				int networkCarrierIdValue = networkInfoIsNotNull ? networkInfo.CarrierId : 0;
				ConnectionType networkRadioAccessTechnologyValue = networkInfoIsNotNull ? networkInfo.RadioAccessTechnology : default(ConnectionType);

				NetworkAndConnectionCoreVariables.SetNetworkCarrierId(networkCarrierIdValue);
				bool networkRadioAccessTechnologyHasChanged = NetworkAndConnectionCoreVariables.SetNetworkRadioAccessTechnology(networkRadioAccessTechnologyValue);
				if (networkRadioAccessTechnologyHasChanged)
				{
					utcTimeInTicks = networkInfoIsNotNull ? networkInfo.CarrierChangeTicks : utcCurrentTimeInTicks;
					NotifyReportingAboutBearerChange(NetworkAndConnectionCoreVariables.networkRadioAccessTechnology, utcTimeInTicks);
				}
			}

			if (networkRoamingHasChanged)
			{
				bool networkRoamingValue = networkInfoIsNotNull ? networkInfo.Roaming : false;
				bool networkRoamingValueHasChanged = NetworkAndConnectionCoreVariables.SetNetworkRoaming(networkRoamingValue);
				if (networkRoamingValueHasChanged)
				{
					utcTimeInTicks = networkInfoIsNotNull ? networkInfo.RoamingChangeTicks : utcCurrentTimeInTicks;
					NotifyReportingAboutRoamingChange(NetworkAndConnectionCoreVariables.networkRoaming, utcTimeInTicks);
				}

				// networkInfo is dereferenced only when roaming is true, and roaming can only be
				// true when networkInfo is non-null. Without roaming, switching is stored as
				// SwitchingNotPossible.
				var networkSwitchingInRoamingValue = networkRoamingValue ? networkInfo.SwitchingInRoaming : NetworkSwitchingType.SwitchingNotPossible;
				NetworkAndConnectionCoreVariables.SetNetworkSwitchingInRoaming(networkSwitchingInRoamingValue);
			}

			if (networkSignalStrengthHasChanged)
			{
				int networkSignalStrengthValue = networkInfoIsNotNull ? networkInfo.SignalStrength : 0;
				bool networkSignalStrengthValueHasChanged = NetworkAndConnectionCoreVariables.SetNetworkSignalStrength(networkSignalStrengthValue);
				if (networkSignalStrengthValueHasChanged)
				{
					transition |= NetworkAndConnectionCoreTransition.NetworkSignalStrength;

					// The signal-exists flag is derived from strength, so it is recomputed only
					// when the strength value actually changes.
					NetworkAndConnectionCoreVariables.UpdateNetworkSignalExists();
				}
			}

			if (networkLocationHasChanged)
			{
				// With no network info all three location strings become empty, which stores and
				// reports a cleared location.
				string networkCellIdValue = networkInfoIsNotNull ? networkInfo.CellId.Trim() : string.Empty;
				string networkLacValue = networkInfoIsNotNull ? networkInfo.Lac.Trim() : string.Empty;
				string networkRncIdValue = networkInfoIsNotNull ? networkInfo.RncId.Trim() : string.Empty;
				// Cell ID and LAC changes set this flag and lead to one reporting call carrying
				// both values. An RNC ID change alone only notifies customization.
				bool atLeastOneLocationHasChanged = false;
				bool networkCellIdHasChanged = NetworkAndConnectionCoreVariables.SetNetworkCellId(networkCellIdValue);
				if (networkCellIdHasChanged)
				{
					atLeastOneLocationHasChanged = true;
					// The type codes 0, 1 and 2 select cell ID, LAC or RNC ID in
					// NotifyCustomizationAboutLocationChangeInThreadPool.
					NotifyCustomizationAboutLocationChange(NetworkAndConnectionCoreVariables.networkCellId, 0);
				}
				bool networkLacHasChanged = NetworkAndConnectionCoreVariables.SetNetworkLac(networkLacValue);
				if (networkLacHasChanged)
				{
					atLeastOneLocationHasChanged = true;
					NotifyCustomizationAboutLocationChange(NetworkAndConnectionCoreVariables.networkLac, 1);
				}
				bool networkRncIdHasChanged = NetworkAndConnectionCoreVariables.SetNetworkRncId(networkRncIdValue);
				if (networkRncIdHasChanged)
				{
					NotifyCustomizationAboutLocationChange(NetworkAndConnectionCoreVariables.networkRncId, 2);
				}
				if (atLeastOneLocationHasChanged)
				{
					utcTimeInTicks = networkInfoIsNotNull ? networkInfo.LocationChangeTicks : utcCurrentTimeInTicks;
					NotifyReportingAboutLocationChange(NetworkAndConnectionCoreVariables.networkCellId, NetworkAndConnectionCoreVariables.networkLac, utcTimeInTicks);
				}
			}

			// Connection existence is stored on every call, whatever bits are set, because it
			// depends only on whether connectionInfo is null.
			NetworkAndConnectionCoreVariables.SetConnectionExists(connectionInfoIsNotNull);
			if (connectionStateHasChanged)
			{
				// A missing connection is stored as NoConnection, which then drives the derived
				// connection flags below.
				L1ConnectionState connectionStateValue = connectionInfoIsNotNull ? connectionInfo.State : L1ConnectionState.NoConnection;
				bool connectionStateValueHasChanged = NetworkAndConnectionCoreVariables.SetConnectionState(connectionStateValue);
				if (connectionStateValueHasChanged)
				{
					transition |= NetworkAndConnectionCoreTransition.ConnectionState;

					// ATTENTION: deliberately state-change information resetting outside of NetworkAndConnectionCoreVariables.ResetConnectionData()
					long connectionDataDownloadValue = 0;
					long connectionDataUploadValue = 0;
					// After any state change the counters restart: both baselines are reset to 0.
					// The baseline is captured again only if the new state is
					// PdpContextIsActivated, from the first positive sample in that state.
					bool waitingForPositiveConnectionDataSampleValue = NetworkAndConnectionCoreVariables.connectionState == L1ConnectionState.PdpContextIsActivated;
					NetworkAndConnectionCoreVariables.SetInitialConnectionDataDownload(connectionDataDownloadValue);
					NetworkAndConnectionCoreVariables.SetInitialConnectionDataUpload(connectionDataUploadValue);
					NetworkAndConnectionCoreVariables.SetWaitingForPositiveConnectionDataSample(waitingForPositiveConnectionDataSampleValue);

					// The four derived connection flags are recomputed from the new state, and
					// each that flips adds its own transition bit.
					bool connectionIsEstablishedHasChanged = NetworkAndConnectionCoreVariables.UpdateConnectionIsEstablished();
					if (connectionIsEstablishedHasChanged)
					{
						transition |= NetworkAndConnectionCoreTransition.ConnectionIsEstablished;
					}

					bool connectionIsBeingEstablishedHasChanged = NetworkAndConnectionCoreVariables.UpdateConnectionIsBeingEstablished();
					if (connectionIsBeingEstablishedHasChanged)
					{
						transition |= NetworkAndConnectionCoreTransition.ConnectionIsBeingEstablished;
					}

					bool connectionIsBeingBrokenHasChanged = NetworkAndConnectionCoreVariables.UpdateConnectionIsBeingBroken();
					if (connectionIsBeingBrokenHasChanged)
					{
						transition |= NetworkAndConnectionCoreTransition.ConnectionIsBeingBroken;
					}

					bool connectionIsActiveHasChanged = NetworkAndConnectionCoreVariables.UpdateConnectionIsActive();
					if (connectionIsActiveHasChanged)
					{
						transition |= NetworkAndConnectionCoreTransition.ConnectionIsActive;

						// A change in whether the connection is active affects four permission
						// groups, which are recomputed after all values are stored.
						thereIsQanManuallyRelevantChange = true;
						thereIsRatOperationRelevantChange = true;
						thereIsSelectingOperatorAutomaticallyRelevantChange = true;
						thereIsSettingCurrentRatPreferenceRelevantChange = true;
					}
				}
			}

			if (connectionDataHasChanged)
			{
				// Counters count only while a PDP context is activated. In any other state the
				// sample is 0, and with baselines reset to 0 the stored counters become 0.
				bool connectionStateIsActivated = NetworkAndConnectionCoreVariables.connectionState == L1ConnectionState.PdpContextIsActivated;
				long connectionDataDownloadValue = connectionInfoIsNotNull && connectionStateIsActivated ? connectionInfo.DataDownload : 0;
				long connectionDataUploadValue = connectionInfoIsNotNull && connectionStateIsActivated ? connectionInfo.DataUpload : 0;
				// Baseline capture runs once per activation, on the first sample where either
				// counter is positive. Samples within the limits (download up to 4000, upload up
				// to 10000) get a baseline of 0 and count in full. The waiting flag is cleared in
				// every case.
				if (NetworkAndConnectionCoreVariables.waitingForPositiveConnectionDataSample && (connectionDataDownloadValue > 0 || connectionDataUploadValue > 0))
				{
					bool waitingNow = false;
					long initialConnectionDataDownloadValue = 0;
					long initialConnectionDataUploadValue = 0;

					// Oversized first download: the whole sample becomes the baseline. For
					// example, a first sample of 5000 is stored as 0, and a later 7000 as 2000.
					if (connectionDataDownloadValue > MaximumInitialConnectionDataDownload)
					{
						initialConnectionDataDownloadValue = connectionDataDownloadValue;
						logger.Log(TraceLevel.Warning,
									"{0}: SDK delivers very large value ({1} bytes) for initial download, bigger than maximum ({2} bytes) - we consider {1} bytes as initial value.",
									new object[]
										{
											"NetworkAndConnectionCore.Update",
											connectionDataDownloadValue.ToString(),
											MaximumInitialConnectionDataDownload.ToString()
										});
					}
					// Oversized first upload: the baseline is the sample minus 5000. For example,
					// a first sample of 12000 gives a baseline of 7000 and is stored as 5000; a
					// later 12500 is stored as 5500.
					if (connectionDataUploadValue > MaximumInitialConnectionDataUpload)
					{
						initialConnectionDataUploadValue = connectionDataUploadValue - HalfMaximumInitialConnectionDataUpload;
						logger.Log(TraceLevel.Warning,
									"{0}: SDK delivers very large value ({1} bytes) for initial upload, bigger than maximum ({2} bytes) - we consider {3} bytes as initial value.",
									new object[]
										{
											"NetworkAndConnectionCore.Update",
											connectionDataUploadValue.ToString(),
											MaximumInitialConnectionDataUpload.ToString(),
											initialConnectionDataUploadValue.ToString()
										});
					}

					NetworkAndConnectionCoreVariables.SetInitialConnectionDataDownload(initialConnectionDataDownloadValue);
					NetworkAndConnectionCoreVariables.SetInitialConnectionDataUpload(initialConnectionDataUploadValue);

					NetworkAndConnectionCoreVariables.SetWaitingForPositiveConnectionDataSample(waitingNow);
				}
				// Stored counters are relative to the baseline. A sample below the baseline, such
				// as 3000 against a baseline of 5000, gives -2000, which is logged and clamped to
				// 0.
				connectionDataDownloadValue -= NetworkAndConnectionCoreVariables.initialConnectionDataDownload;
				if (connectionDataDownloadValue < 0)
				{
					logger.Log(TraceLevel.Warning, MessageForDataCorrection, new object[] { "received", connectionDataDownloadValue.ToString(), "0" });
					connectionDataDownloadValue = 0;
				}
				connectionDataUploadValue -= NetworkAndConnectionCoreVariables.initialConnectionDataUpload;
				if (connectionDataUploadValue < 0)
				{
					logger.Log(TraceLevel.Warning, MessageForDataCorrection, new object[] { "sent", connectionDataUploadValue.ToString(), "0" });
					connectionDataUploadValue = 0;
				}

				// If either counter changes, one transition is set and one reporting call carries
				// both counters with the connection's DataChangeTicks or the current tick.
				bool atLeastOneConnectionDataHasChanged = false;
				bool connectionDataDownloadHasChanged = NetworkAndConnectionCoreVariables.SetConnectionDataDownload(connectionDataDownloadValue);
				if (connectionDataDownloadHasChanged)
				{
					atLeastOneConnectionDataHasChanged = true;
				}
				bool connectionDataUploadHasChanged = NetworkAndConnectionCoreVariables.SetConnectionDataUpload(connectionDataUploadValue);
				if (connectionDataUploadHasChanged)
				{
					atLeastOneConnectionDataHasChanged = true;
				}
				if (atLeastOneConnectionDataHasChanged)
				{
					transition |= NetworkAndConnectionCoreTransition.ConnectionData;

					utcTimeInTicks = connectionInfoIsNotNull ? connectionInfo.DataChangeTicks : utcCurrentTimeInTicks;
					NotifyReportingAboutThroughputChange(NetworkAndConnectionCoreVariables.connectionDataDownload, NetworkAndConnectionCoreVariables.connectionDataUpload, utcTimeInTicks);
				}
			}

			// Correction runs only after the original supported or selected preferences changed. A
			// corrected supported set forces the push to the parent's sdkAndDeviceCore below.
			if (thereIsRatRelevantChange)
			{
				bool supportedRatPreferencesHaveBeenCorrected;
				bool selectedRatPreferenceHasBeenCorrected;
				NetworkAndConnectionCoreVariables.UpdateCorrectedRatPreferences(out supportedRatPreferencesHaveBeenCorrected, out selectedRatPreferenceHasBeenCorrected);
				if (supportedRatPreferencesHaveBeenCorrected)
				{
					thereIsScrpRelevantChange = true;
				}
				if (selectedRatPreferenceHasBeenCorrected)
				{
					settingCurrentRatPreferenceIsAllowedToBeChanged = true;
				}
			}
			// The push happens only while device info is present. A true return from the parent's
			// sdkAndDeviceCore is only logged here.
			if (thereIsScrpRelevantChange)
			{
				if (deviceInfoIsNotNull)
				{
					var deviceAlreadyCorrectedSupportedRatPreferences = parent.sdkAndDeviceCore.UpdateSupportedRatPreferences(NetworkAndConnectionCoreVariables.correctedSupportedRatPreferences);

					if (deviceAlreadyCorrectedSupportedRatPreferences)
					{
						logger.Log(TraceLevel.Info, "{0}: notify GUI about SupportedRatPreferencesChanged", new object[] { "NetworkAndConnectionCore.Update" });
					}
				}
			}

			// Sends the corrected selected preference to the parent's sdkAndDeviceCore. A nonzero
			// applied value is logged as the preference the SDK is asked to set.
			if (thereIsSomRelevantChange)
			{
				PreferredWanConnection appliedPreferredWanConnectionValue;
				parent.sdkAndDeviceCore.UpdateSelectedRatPreference(NetworkAndConnectionCoreVariables.correctedSelectedRatPreference, false, out appliedPreferredWanConnectionValue);
				if (appliedPreferredWanConnectionValue != 0)
				{
					logger.Log(TraceLevel.Info, "{0}: call SDK to set {1} as SelectedRatPreference", new object[] { "NetworkAndConnectionCore.Update", appliedPreferredWanConnectionValue.ToString() });
				}
			}

			// Each Update call in these four blocks recomputes one permission from the shared
			// state and returns whether it changed.
			if (thereIsRatOperationRelevantChange)
			{
				bool queryingAvailableNetworksIsAllowedToBeChangedNeutralWithoutSdk = NetworkAndConnectionCoreVariables.UpdateQueryingAvailableNetworksIsAllowed();
				if (queryingAvailableNetworksIsAllowedToBeChangedNeutralWithoutSdk)
				{
					// Querying permission and starting permission move together.
					startingQanIsAllowedToBeChanged = true;
					queryingAvailableNetworksIsAllowedToBeChanged = true;
				}
			}
			if (thereIsQanManuallyRelevantChange)
			{
				bool selectingOperatorManuallyIsAllowedToBeChangedNeutralWithoutSdk = NetworkAndConnectionCoreVariables.UpdateSelectingOperatorManuallyIsAllowed();
				if (selectingOperatorManuallyIsAllowedToBeChangedNeutralWithoutSdk)
				{
					selectingOperatorManuallyIsAllowedToBeChanged = true;
				}
			}
			if (thereIsSelectingOperatorAutomaticallyRelevantChange)
			{
				bool selectingOperatorAutomaticallyIsAllowedToBeChangedNeutralWithoutSdk = NetworkAndConnectionCoreVariables.UpdateSelectingOperatorAutomaticallyIsAllowed();
				if (selectingOperatorAutomaticallyIsAllowedToBeChangedNeutralWithoutSdk)
				{
					selectingOperatorAutomaticallyIsAllowedToBeChanged = true;
				}
			}
			if (thereIsSettingCurrentRatPreferenceRelevantChange)
			{
				bool settingCurrentRatPreferenceIsAllowedToBeChangedNeutralWithoutSdk = NetworkAndConnectionCoreVariables.UpdateSettingCurrentRatPreferenceIsAllowed();
				if (settingCurrentRatPreferenceIsAllowedToBeChangedNeutralWithoutSdk)
				{
					settingCurrentRatPreferenceIsAllowedToBeChanged = true;
				}
			}

			// The starting permission is recomputed when network existence or query permission
			// changed. The transition bit is added only if its value actually flips.
			if (startingQanIsAllowedToBeChanged)
			{
				bool startingQanIsAllowedHasChanged = NetworkAndConnectionCoreVariables.UpdateStartingQanIsAllowed();
				if (startingQanIsAllowedHasChanged)
				{
					transition |= NetworkAndConnectionCoreTransition.StartingQanIsAllowed;
				}
			}

			// Clearing the running-automatic mark returns true only if a selection was marked as
			// running. The outcome is then logged from the automatic mode stored earlier in this
			// call.
			if (selectingOperatorAutomaticallyIsAllowedToBeChanged)
			{
				bool haveDoneSelectingOperatorAutomatically = NetworkAndConnectionCoreVariables.SetOperatorIsBeingSelectedAutomatically(false);
				if (haveDoneSelectingOperatorAutomatically)
				{
					TraceLevel traceLevel = TraceLevel.Info;
					logger.Log(traceLevel, "{0}: operator is selected automatically with {1}.", new object[] { "NetworkAndConnectionCore.Update", NetworkAndConnectionCoreVariables.operatorSelectionModeIsAutomatic ? "success" : "failure" });
				}
			}

			return transition;
		}

		/// <summary>
		/// Each notification wrapper queues a pool work item with the values captured at this
		/// moment, so Update does not wait on receivers. The matching InThreadPool method logs any
		/// exception, because one escaping a pool work item would end the process.
		/// </summary>
		private void NotifyReportingAboutBearerChange(ConnectionType bearer, long bearerTicks)
		{
			ThreadPool.QueueUserWorkItem(param0 => NotifyReportingAboutBearerChangeInThreadPool(bearer, bearerTicks));
		}
		/// <summary>
		/// Runs on a pool thread. Notices queued separately may reach ReportingNotifier in any
		/// order relative to each other.
		/// </summary>
		private void NotifyReportingAboutBearerChangeInThreadPool(ConnectionType bearer, long bearerTicks)
		{
			try
			{
				ReportingNotifier.NotifyReportingAboutBearerChange(bearer, bearerTicks);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		private void NotifyReportingAboutRoamingChange(bool roaming, long roamingTicks)
		{
			ThreadPool.QueueUserWorkItem(param0 => NotifyReportingAboutRoamingChangeInThreadPool(roaming, roamingTicks));
		}
		/// <summary>
		/// Receives the stored roaming value and the network's RoamingChangeTicks, or the current
		/// tick when network info was missing.
		/// </summary>
		private void NotifyReportingAboutRoamingChangeInThreadPool(bool roaming, long roamingTicks)
		{
			try
			{
				ReportingNotifier.NotifyReportingAboutRoamingChange(roaming, roamingTicks);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		private void NotifyCustomizationAboutLocationChange(string locationChange, int locationChangeType)
		{
			ThreadPool.QueueUserWorkItem(param0 => NotifyCustomizationAboutLocationChangeInThreadPool(locationChange, locationChangeType));
		}
		/// <summary>
		/// Any type code other than 0 or 1 is treated as an RNC ID change.
		/// </summary>
		private void NotifyCustomizationAboutLocationChangeInThreadPool(string locationChange, int locationChangeType)
		{
			try
			{
				switch (locationChangeType)
				{
					case 0:
						Publisher.NotifyCustomizationAboutCellIdChange(locationChange);
						break;
					case 1:
						Publisher.NotifyCustomizationAboutLacChange(locationChange);
						break;
					default:
						Publisher.NotifyCustomizationAboutRncIdChange(locationChange);
						break;
				}
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}
		private void NotifyReportingAboutLocationChange(string cellId, string lac, long locationTicks)
		{
			ThreadPool.QueueUserWorkItem(param0 => NotifyReportingAboutLocationChangeInThreadPool(cellId, lac, locationTicks));
		}
		/// <summary>
		/// Receives cell ID and LAC together, so a change to either reports both current values.
		/// </summary>
		private void NotifyReportingAboutLocationChangeInThreadPool(string cellId, string lac, long locationTicks)
		{
			try
			{
				ReportingNotifier.NotifyReportingAboutLocationChange(cellId, lac, locationTicks);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		private void NotifyReportingAboutThroughputChange(long download, long upload, long throughputTicks)
		{
			ThreadPool.QueueUserWorkItem(param0 => NotifyReportingAboutThroughputChangeInThreadPool(download, upload, throughputTicks));
		}
		/// <summary>
		/// Receives the baseline-adjusted download and upload counters, never raw SDK values.
		/// </summary>
		private void NotifyReportingAboutThroughputChangeInThreadPool(long download, long upload, long throughputTicks)
		{
			try
			{
				ReportingNotifier.NotifyReportingAboutThroughputChange(download, upload, throughputTicks);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		/// <summary>
		/// Yes only when starting is permitted and no query is already running. The out flag
		/// separates the busy case from a plain refusal. Every refusal is logged as a warning and
		/// resets oldIsStartingQanAllowed.
		/// </summary>
		internal bool IsStartingQanAllowed(out bool availableNetworksAreAlreadyBeingQueried)
		{
			availableNetworksAreAlreadyBeingQueried = false;
			bool result = false;
			string stringToLog;
			if (NetworkAndConnectionCoreVariables.startingQanIsAllowed)
			{
				stringToLog = "basically allowed";
				if (NetworkAndConnectionCoreVariables.availableNetworksAreBeingQueried)
				{
					availableNetworksAreAlreadyBeingQueried = true;
					stringToLog += ", but querying available networks is already being done";
				}
				else
				{
					result = true;
				}
			}
			else
			{
				stringToLog = "not allowed";
			}
			if (!result)
			{
				const TraceLevel traceLevel = TraceLevel.Warning;
				logger.Log(traceLevel, "{0}: {1}", new object[] { "NetworkAndConnectionCore.IsStartingQanAllowed", stringToLog });
				oldIsStartingQanAllowed = false;
				return false;
			}
			else
			{
				// Both branches log the same line. The only difference is setting the remembered
				// flag after a refusal.
				if (!oldIsStartingQanAllowed)
				{
					const TraceLevel traceLevel = TraceLevel.Info;
					logger.Log(traceLevel, "{0}: YES", new object[] { "NetworkAndConnectionCore.IsStartingQanAllowed" });
					oldIsStartingQanAllowed = true;
				}
				else
				{
					logger.Log(TraceLevel.Info, "{0}: YES", new object[] { "NetworkAndConnectionCore.IsStartingQanAllowed" });
				}
				return true;
			}
		}
		/// <summary>
		/// Same pattern for manual selection. The out flag is true when permission exists but a
		/// manual selection is already marked as running.
		/// </summary>
		internal bool IsSelectingOperatorManuallyAllowed(out bool operatorIsAlreadyBeingSelectedManually)
		{
			operatorIsAlreadyBeingSelectedManually = false;
			bool result = false;
			string stringToLog;
			if (NetworkAndConnectionCoreVariables.selectingOperatorManuallyIsAllowed)
			{
				stringToLog = "basically allowed";
				if (NetworkAndConnectionCoreVariables.operatorIsBeingSelectedManually)
				{
					operatorIsAlreadyBeingSelectedManually = true;
					stringToLog += ", but selecting operator manually is already being done";
				}
				else
				{
					result = true;
				}
			}
			else
			{
				stringToLog = "not allowed";
			}
			if (!result)
			{
				const TraceLevel traceLevel = TraceLevel.Warning;
				logger.Log(traceLevel, "{0}: {1}", new object[] { "NetworkAndConnectionCore.IsSelectingOperatorManuallyAllowed", stringToLog });
				return false;
			}
			else
			{
				logger.Log(TraceLevel.Info, "{0}: YES", new object[] { "NetworkAndConnectionCore.IsSelectingOperatorManuallyAllowed" });
				return true;
			}
		}
		/// <summary>
		/// An automatic selection already running is refused like a missing permission, with no out
		/// flag to tell them apart.
		/// </summary>
		internal bool IsSelectingOperatorAutomaticallyAllowed()
		{
			var result = false;
			string stringToLog;
			if (NetworkAndConnectionCoreVariables.selectingOperatorAutomaticallyIsAllowed)
			{
				stringToLog = "basically allowed";
				if (NetworkAndConnectionCoreVariables.operatorIsBeingSelectedAutomatically)
				{
					stringToLog += ", but selecting operator automatically is already being done";
				}
				else
				{
					result = true;
				}
			}
			else
			{
				stringToLog = "not allowed";
			}
			if (!result)
			{
				const TraceLevel traceLevel = TraceLevel.Warning;
				logger.Log(traceLevel, "{0}: {1}", new object[] { "NetworkAndConnectionCore.IsSelectingOperatorAutomaticallyAllowed", stringToLog });
				return false;
			}
			else
			{
				logger.Log(TraceLevel.Info, "{0}: YES", new object[] { "NetworkAndConnectionCore.IsSelectingOperatorAutomaticallyAllowed" });
				return true;
			}
		}
		/// <summary>
		/// Only the permission is checked. There is no in-progress state for setting the
		/// preference.
		/// </summary>
		internal bool IsSettingCurrentRatPreferenceAllowed()
		{
			bool result = false;
			string stringToLog;
			if (NetworkAndConnectionCoreVariables.settingCurrentRatPreferenceIsAllowed)
			{
				stringToLog = "basically allowed";
				result = true;
			}
			else
			{
				stringToLog = "not allowed";
			}
			if (!result)
			{
				const TraceLevel traceLevel = TraceLevel.Warning;
				logger.Log(traceLevel, "{0}: {1}", new object[] { "NetworkAndConnectionCore.IsSettingCurrentRatPreferenceAllowed", stringToLog });
				return false;
			}
			else
			{
				logger.Log(TraceLevel.Info, "{0}: YES", new object[] { "NetworkAndConnectionCore.IsSettingCurrentRatPreferenceAllowed" });
				return true;
			}
		}

		/// <summary>
		/// Returns at once. The permission check and device calls happen in
		/// QueryAvailableNetworksInThreadPool.
		/// </summary>
		internal void QueryAvailableNetworks()
		{
			ThreadPool.QueueUserWorkItem(param0 => QueryAvailableNetworksInThreadPool());
		}
		/// <summary>
		/// Runs in up to three phases. Phase 1 switches the device to the wanted radio preference,
		/// phase 2 waits, and phase 3 queries. If the device already has the wanted preference, the
		/// method goes straight to phase 3.
		/// </summary>
		private void QueryAvailableNetworksInThreadPool()
		{
			TraceLevel traceLevel = TraceLevel.Info;
			logger.Log(traceLevel, "NetworkAndConnectionCore.QueryAvailableNetworksInThreadPool");

			try
			{
				bool IsStartingQanAllowedNow;
				bool availableNetworksAreAlreadyBeingQueried;

				bool deferredOperationRequest = false;
				PreferredWanConnection wantedRatPreferenceForQanPhase1 = 0;

				// The check and the busy mark are made under one lock, so of two concurrent
				// requests only one can start. The other sees availableNetworksAreBeingQueried and
				// is refused.
				lock (parent.informationLock)
				{
					IsStartingQanAllowedNow = parent.IsStartingQanAllowed(out availableNetworksAreAlreadyBeingQueried);
					if (!IsStartingQanAllowedNow)
					{
						return;
					}

					bool availableNetworksAreBeingQueriedHasChanged = NetworkAndConnectionCoreVariables.SetAvailableNetworksAreBeingQueried(true);
					if (availableNetworksAreBeingQueriedHasChanged)
					{
						parent.TriggerInfoChanged(L2MobileCoreChange.StartingQanAllowedChanged);
					}

					long timeoutForQueryingAvailableNetworks = TimeoutForQueryingAvailableNetworks;
					// Armed before any device call with a 180000 ms due time and period -1, so a
					// query whose completion never arrives still ends.
					timerForQueryingAvailableNetworks.Change(timeoutForQueryingAvailableNetworks, -1);
					logger.Log(TraceLevel.Info, "{0}: timerForQueryingAvailableNetworks is started and ends in {1} milliseconds.", new object[] { "NetworkAndConnectionCore.QueryAvailableNetworksInThreadPool", timeoutForQueryingAvailableNetworks.ToString() });

					var originalSupportedRatPreferencesValue = NetworkAndConnectionCoreVariables.originalSupportedRatPreferences;
					// The scan starts at Lte. For example, a device supporting UmtsOnly but not
					// Lte gets UmtsOnly. A device supporting none of Lte, UmtsOnly or GsmUmts gets
					// 0, which falls back to Lte.
					wantedRatPreferenceForQanPhase1 = GetMaxSupportedRatPreference(originalSupportedRatPreferencesValue, PreferredWanConnection.Lte);
					if (wantedRatPreferenceForQanPhase1 == 0)
					{
						wantedRatPreferenceForQanPhase1 = PreferredWanConnection.Lte;
					}
					// If the current selection differs, only phase 1 is started here. The query
					// itself continues once OnSelectingRatPreferenceFinished sees phase 1 running.
					if (NetworkAndConnectionCoreVariables.originalSelectedRatPreference != wantedRatPreferenceForQanPhase1)
					{
						NetworkAndConnectionCoreVariables.SetQanPhase1IsBeingDone(true);
						NetworkAndConnectionCoreVariables.SetWantedRatPreferenceForQanPhase1(wantedRatPreferenceForQanPhase1);
						deferredOperationRequest = true;
					}
					else
					{
						NetworkAndConnectionCoreVariables.SetQanPhase3IsBeingDone(true);
					}
				}

				// Device calls run after the lock is released, so the device is never called while
				// informationLock is held.
				if (deferredOperationRequest)
				{
					// If the preference switch fails, the phase-1 marks and the busy flag are
					// undone and the timer is disarmed under the lock. The change notice is raised
					// outside the lock, and only if the flag actually flipped.
					if (!parent.mobileDeviceAccess.SetSelectedRadioAccessPreference(wantedRatPreferenceForQanPhase1))
					{
						bool availableNetworksAreBeingQueriedHasChanged;
						lock (parent.informationLock)
						{
							NetworkAndConnectionCoreVariables.SetQanPhase1IsBeingDone(false);
							NetworkAndConnectionCoreVariables.SetWantedRatPreferenceForQanPhase1(0);
							availableNetworksAreBeingQueriedHasChanged = NetworkAndConnectionCoreVariables.SetAvailableNetworksAreBeingQueried(false);
							timerForQueryingAvailableNetworks.Change(Timeout.Infinite, Timeout.Infinite);
						}
						if (availableNetworksAreBeingQueriedHasChanged)
						{
							parent.TriggerInfoChanged(L2MobileCoreChange.StartingQanAllowedChanged);
						}
					}
				}
				else
				{
					// Phase 3 directly. The timer keeps running until the finish callback or a
					// stop request disarms it, or until it expires.
					parent.mobileDeviceAccess.QueryAvailableNetworks();
				}
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}
		/// <summary>
		/// Timer callback on a pool thread. It clears the busy flag and all query phases and
		/// records AvailableNetworksCannotBeQueried. It does not cancel anything on the device.
		/// </summary>
		private void TimeoutForQueryingAvailableNetworksIsReached(object ignored)
		{
			bool availableNetworksAreBeingQueriedHasChanged;

			try
			{
				logger.Log(TraceLevel.Info, "{0}: timerForQueryingAvailableNetworks is finished after timeout is reached.", new object[] { "NetworkAndConnectionCore.TimeoutForQueryingAvailableNetworksIsReached" });

				lock (parent.informationLock)
				{
					availableNetworksAreBeingQueriedHasChanged = NetworkAndConnectionCoreVariables.SetAvailableNetworksAreBeingQueried(false);
					NetworkAndConnectionCoreVariables.SetQanPhase1IsBeingDone(false);
					NetworkAndConnectionCoreVariables.SetWantedRatPreferenceForQanPhase1(0);
					NetworkAndConnectionCoreVariables.SetQanPhase3IsBeingDone(false);
					parent.AddEventException(MessageID.Message4_20_AvailableNetworksCannotBeQueried);
				}

				if (availableNetworksAreBeingQueriedHasChanged)
				{
					parent.TriggerInfoChanged(L2MobileCoreChange.StartingQanAllowedChanged);
				}
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}
		/// <summary>
		/// Returns at once. The reset happens in StopQueryingAvailableNetworksInThreadPool.
		/// </summary>
		internal void StopQueryingAvailableNetworks()
		{
			ThreadPool.QueueUserWorkItem(param0 => StopQueryingAvailableNetworksInThreadPool());
		}
		/// <summary>
		/// Performs the same resets as the timeout and also disarms the timer, but records no event
		/// exception.
		/// </summary>
		private void StopQueryingAvailableNetworksInThreadPool()
		{
			TraceLevel traceLevel = TraceLevel.Info;
			logger.Log(traceLevel, "NetworkAndConnectionCore.StopQueryingAvailableNetworksInThreadPool");

			try
			{
				bool availableNetworksAreBeingQueriedHasChanged;

				lock (parent.informationLock)
				{
					availableNetworksAreBeingQueriedHasChanged = NetworkAndConnectionCoreVariables.SetAvailableNetworksAreBeingQueried(false);
					NetworkAndConnectionCoreVariables.SetQanPhase1IsBeingDone(false);
					NetworkAndConnectionCoreVariables.SetWantedRatPreferenceForQanPhase1(0);
					NetworkAndConnectionCoreVariables.SetQanPhase3IsBeingDone(false);

					timerForQueryingAvailableNetworks.Change(Timeout.Infinite, Timeout.Infinite);
				}
				logger.Log(TraceLevel.Info, "{0}: timerForQueryingAvailableNetworks is stopped.", new object[] { "NetworkAndConnectionCore.StopQueryingAvailableNetworksInThreadPool" });

				if (availableNetworksAreBeingQueriedHasChanged)
				{
					parent.TriggerInfoChanged(L2MobileCoreChange.StartingQanAllowedChanged);
				}
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		/// <summary>
		/// Returns at once. This overload maps the preference and forwards it without any
		/// permission check or state marks.
		/// </summary>
		internal void SelectOperatorManually(int plmn, PreferredWanConnection ratPreference)
		{
			ThreadPool.QueueUserWorkItem(param0 => SelectOperatorManuallyInThreadPool(plmn, ratPreference));
		}
		/// <summary>
		/// Maps the requested preference onto one the device supports before handing it to the Jalnetia
		/// core. The supported set is copied under the lock and used outside it.
		/// </summary>
		private void SelectOperatorManuallyInThreadPool(int plmn, PreferredWanConnection ratPreference)
		{
			TraceLevel traceLevel = TraceLevel.Info;

			try
			{
				logger.Log(traceLevel, "{0}: plmn={1}; ratPreference={2}", new object[] { "NetworkAndConnectionCore.SelectOperatorManuallyInThreadPool", plmn.ToString(), ratPreference.ToString() });

				PreferredWanConnection supportedRatPreferences;
				lock (parent.informationLock)
				{
					supportedRatPreferences = NetworkAndConnectionCoreVariables.originalSupportedRatPreferences;
				}
				// Basic preferences are mapped to a supported one. The mapping can return 0 when
				// nothing from that point in the priority list is supported, and 0 is forwarded as
				// it is.
				var wantedRatPreference = CalculateWantedRatPreference(supportedRatPreferences, ratPreference);

				parent.mobileCoreOnJalnetia.SelectOperatorManually(plmn, wantedRatPreference);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}
		/// <summary>
		/// Only the four basic preferences are mapped. For example, GsmUmts on a device supporting
		/// only GsmOnly scans from GsmUmts, the last entry, finds it unsupported, and returns 0.
		/// Combined values and anything else pass through unchanged.
		/// </summary>
		private PreferredWanConnection CalculateWantedRatPreference(PreferredWanConnection supportedRatPreferences, PreferredWanConnection ratPreference)
		{
			switch (ratPreference)
			{
				case PreferredWanConnection.GsmUmts:
				case PreferredWanConnection.UmtsOnly:
				case PreferredWanConnection.GsmOnly:
				case PreferredWanConnection.Lte:
					{
						return GetMaxSupportedRatPreference(supportedRatPreferences, ratPreference);
					}
				case PreferredWanConnection.Lte3G:
				case PreferredWanConnection.Lte4Gonly:
				case PreferredWanConnection.Lte4GuageUmts:
					{
						return ratPreference;
					}
				default:
					{
						return ratPreference;
					}
			}
		}
		/// <summary>
		/// Returns the first supported entry at or after startingRatPreference in the priority
		/// list. For example, starting at Lte with only GsmUmts supported checks Lte and UmtsOnly,
		/// then returns GsmUmts. A start value not in the list returns 0.
		/// </summary>
		private PreferredWanConnection GetMaxSupportedRatPreference(PreferredWanConnection supportedRatPreferences, PreferredWanConnection startingRatPreference)
		{
			bool startingRatPreferenceHasBeenFound = false;
			for (int i = 0, n = RatPreferencePriorityList.Length; i < n; i++)
			{
				var ratPreference = RatPreferencePriorityList[i];
				if (!startingRatPreferenceHasBeenFound)
				{
					if (ratPreference != startingRatPreference)
					{
						continue;
					}
					startingRatPreferenceHasBeenFound = true;
				}
				bool isSupported = IsRatPreferenceSupported(supportedRatPreferences, ratPreference);
				if (isSupported)
				{
					return ratPreference;
				}
			}
			return 0;
		}
		/// <summary>
		/// Treats the preferences as bit flags: supported when any bit overlaps. With a supported
		/// set of 0, as when no device is present, nothing is supported.
		/// </summary>
		private bool IsRatPreferenceSupported(PreferredWanConnection supportedRatPreferences, PreferredWanConnection ratPreference)
		{
			return (supportedRatPreferences & ratPreference) != 0;
		}

		/// <summary>
		/// Returns at once. Validation, marking and the device call happen in the matching
		/// thread-pool method.
		/// </summary>
		internal void SelectOperatorManually(int plmn, int ratGeneration, bool moreRatGenerationsShouldBeAllowed)
		{
			ThreadPool.QueueUserWorkItem(param0 => SelectOperatorManuallyInThreadPool(plmn, ratGeneration, moreRatGenerationsShouldBeAllowed));
		}
		/// <summary>
		/// Makes one device call at most. It changes the operator if the PLMN differs from the
		/// current carrier, and otherwise changes only the radio preference. The work is marked
		/// under the lock before the call and unmarked if the call fails.
		/// </summary>
		private void SelectOperatorManuallyInThreadPool(int plmn, int ratGeneration, bool moreRatGenerationsShouldBeAllowed)
		{
			TraceLevel traceLevel = TraceLevel.Info;

			logger.Log(traceLevel, "{0}: plmn={1}; ratGeneration={2}; moreRatGenerationsShouldBeAllowed={3}", new object[] { "NetworkAndConnectionCore.SelectOperatorManuallyInThreadPool", plmn.ToString(), ratGeneration.ToString(), moreRatGenerationsShouldBeAllowed.ToString() });

			bool deviceInformationIsValid;
			bool IsSelectingOperatorManuallyAllowedNow;

			bool operatorIsSelectedManually = false;
			PreferredWanConnection wantedSelectedRatPreference = 0;

			bool requestSucceeded;
			try
			{
				deviceInformationIsValid = false;
				bool currentOperatorShouldBeChanged = false;
				wantedSelectedRatPreference = 0;
				bool selectedRatPreferenceShouldBeChanged = false;
				lock (parent.informationLock)
				{
					IsSelectingOperatorManuallyAllowedNow = parent.IsSelectingOperatorManuallyAllowed(out operatorIsSelectedManually);
					if (IsSelectingOperatorManuallyAllowedNow)
					{
						// Accepts only a positive PLMN and a generation of 2, 3 or 4. Anything
						// else, such as generation 5, is logged as aborted before any SDK call.
						if (plmn > 0 && ratGeneration > 1 && ratGeneration < 5)
						{
							deviceInformationIsValid = true;
							// An operator change is phase 1 and uses SelectOperator. A
							// preference-only change is phase 2 and uses
							// SetSelectedRadioAccessPreference. The wanted PLMN and preference are
							// stored in both cases.
							currentOperatorShouldBeChanged = plmn != NetworkAndConnectionCoreVariables.networkCarrierId;
							wantedSelectedRatPreference = CalculateBestOption(ratGeneration, moreRatGenerationsShouldBeAllowed);
							// Compared with the corrected selected preference, not the device's
							// original value.
							selectedRatPreferenceShouldBeChanged = wantedSelectedRatPreference != NetworkAndConnectionCoreVariables.correctedSelectedRatPreference;
							if (currentOperatorShouldBeChanged || selectedRatPreferenceShouldBeChanged)
							{
								NetworkAndConnectionCoreVariables.SetOperatorIsBeingSelectedManually(true);
								NetworkAndConnectionCoreVariables.SetWantedPlmnForSom(plmn);
								NetworkAndConnectionCoreVariables.SetWantedRatPreferenceForSom(wantedSelectedRatPreference);
								if (currentOperatorShouldBeChanged)
								{
									NetworkAndConnectionCoreVariables.SetSomPhase1IsBeingDone(true);
								}
								else
								{
									NetworkAndConnectionCoreVariables.SetSomPhase2IsBeingDone(true);
								}
							}
						}
					}
				}

				if (!deviceInformationIsValid)
				{
					logger.Log(traceLevel, "{0}: aborting action before calling SDK", new object[] { "NetworkAndConnectionCore.SelectOperatorManuallyInThreadPool" });
					return;
				}
				// Nothing differs from the current state, so the method returns without setting
				// any marks or calling the device.
				if (!currentOperatorShouldBeChanged && !selectedRatPreferenceShouldBeChanged)
				{
					return;
				}

				logger.Log(traceLevel, "{0}: performing action in SDK", new object[] { "NetworkAndConnectionCore.SelectOperatorManuallyInThreadPool" });
				if (currentOperatorShouldBeChanged)
				{
					// Manual selection: false for the automatic flag, and the PLMN as its decimal
					// string.
					requestSucceeded = parent.mobileDeviceAccess.SelectOperator(false, plmn.ToString());
				}
				else
				{
					requestSucceeded = parent.mobileDeviceAccess.SetSelectedRadioAccessPreference(wantedSelectedRatPreference);
				}
				// On success the marks stay set. OnSelectingOperatorFinished later clears phase 1
				// and the automatic mark.
				if (requestSucceeded)
				{
					return;
				}
				logger.Log(traceLevel, "{0}: action in SDK is aborted", new object[] { "NetworkAndConnectionCore.SelectOperatorManuallyInThreadPool" });

				bool operatorIsBeingSelectedManuallyHasChanged;
				// The rollback mirrors the marks set before the call and clears whichever phase
				// was started.
				lock (parent.informationLock)
				{
					operatorIsBeingSelectedManuallyHasChanged = NetworkAndConnectionCoreVariables.SetOperatorIsBeingSelectedManually(false);
					NetworkAndConnectionCoreVariables.SetWantedPlmnForSom(0);
					NetworkAndConnectionCoreVariables.SetWantedRatPreferenceForSom(0);
					if (currentOperatorShouldBeChanged)
					{
						NetworkAndConnectionCoreVariables.SetSomPhase1IsBeingDone(false);
					}
					else
					{
						NetworkAndConnectionCoreVariables.SetSomPhase2IsBeingDone(false);
					}
				}
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}
		/// <summary>
		/// Maps generation 2 to Lte3G and 3 to Lte4Gonly. Any other value, which after validation
		/// can only be 4, maps to Lte4GuageUmts.
		/// </summary>
		private PreferredWanConnection CalculateBestOption(int ratGeneration, bool moreRatGenerationsShouldBeAllowed)
		{
			switch (ratGeneration)
			{
				case 2:
					{
						return PreferredWanConnection.Lte3G;
					}
				case 3:
					{
						return PreferredWanConnection.Lte4Gonly;
					}
				default:
					{
						return PreferredWanConnection.Lte4GuageUmts;
					}
			}
		}

		/// <summary>
		/// Returns at once. The check and the SDK call happen in
		/// SelectOperatorAutomaticallyInThreadPool.
		/// </summary>
		internal void SelectOperatorAutomatically()
		{
			ThreadPool.QueueUserWorkItem(param0 => SelectOperatorAutomaticallyInThreadPool());
		}
		/// <summary>
		/// Checks and marks the automatic selection under the lock, then calls SelectOperator(true,
		/// empty) outside it. A failed call clears the mark. A successful one leaves it for
		/// OnSelectingOperatorFinished or Update to clear.
		/// </summary>
		private void SelectOperatorAutomaticallyInThreadPool()
		{
			TraceLevel traceLevel = TraceLevel.Info;
			logger.Log(traceLevel, "NetworkAndConnectionCore.SelectOperatorAutomaticallyInThreadPool");

			try
			{
				bool IsSelectingOperatorAutomaticallyAllowed;
				lock (parent.informationLock)
				{
					IsSelectingOperatorAutomaticallyAllowed = parent.IsSelectingOperatorAutomaticallyAllowed();
					if (IsSelectingOperatorAutomaticallyAllowed)
					{
						NetworkAndConnectionCoreVariables.SetOperatorIsBeingSelectedAutomatically(true);
					}
				}

				if (!IsSelectingOperatorAutomaticallyAllowed)
				{
					logger.Log(TraceLevel.Info, "{0}: aborting action before calling SDK", new object[] { "NetworkAndConnectionCore.SelectOperatorAutomaticallyInThreadPool" });
					return;
				}

				logger.Log(TraceLevel.Info, "{0}: performing action in SDK", new object[] { "NetworkAndConnectionCore.SelectOperatorAutomaticallyInThreadPool" });
				var requestSucceeded = parent.mobileDeviceAccess.SelectOperator(true, string.Empty);
				if (requestSucceeded)
				{
					return;
				}
				logger.Log(TraceLevel.Info, "{0}: action in SDK is aborted", new object[] { "NetworkAndConnectionCore.SelectOperatorAutomaticallyInThreadPool" });

				lock (parent.informationLock)
				{
					NetworkAndConnectionCoreVariables.SetOperatorIsBeingSelectedAutomatically(false);
				}
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}

		}

		/// <summary>
		/// Builds the operator list for listeners. Names come from the Jalnetia core first, then from
		/// the device, then from the carrier ID, and finally "UNKNOWN".
		/// </summary>
		internal void OnQueryingAvailableNetworksFinished()
		{
			// Results are fetched from the device before the lock is taken, so the device call
			// never runs while informationLock is held.
			List<IL1MobileNetworkDescription> l1NetworkList = new List<IL1MobileNetworkDescription>();
			Int64 taskId;
			parent.mobileDeviceAccess.GetAvailableNetworks(l1NetworkList, out taskId);
			logger.Log(TraceLevel.Verbose, "{0}: {1} total available networks", new object[] { "NetworkAndConnectionCore.OnQueryingAvailableNetworksFinished", l1NetworkList.Count.ToString() });

			lock (parent.informationLock)
			{
				// Ends the query: phase 3 and the busy flag are cleared and the timeout timer is
				// disarmed, so the timeout callback cannot fire for this query.
				NetworkAndConnectionCoreVariables.SetQanPhase3IsBeingDone(false);
				var availableNetworksAreBeingQueriedHasChanged = NetworkAndConnectionCoreVariables.SetAvailableNetworksAreBeingQueried(false);
				if (availableNetworksAreBeingQueriedHasChanged)
				{
					parent.TriggerInfoChanged(L2MobileCoreChange.StartingQanAllowedChanged);
				}

				timerForQueryingAvailableNetworks.Change(Timeout.Infinite, Timeout.Infinite);
				logger.Log(TraceLevel.Info, "{0}: timerForQueryingAvailableNetworks is stopped.", new object[] { "NetworkAndConnectionCore.OnQueryingAvailableNetworksFinished" });


				// Read once. It is used to raise an Available entry with the SIM's home operator
				// ID to Preferred, which sorts ahead of every other status.
				var simHomeOperatorId = parent.simCore.SimHomeOperatorId;

				availableNetworks.Clear();
				foreach (var l1Network in l1NetworkList)
				{
					var carrierId = l1Network.CarrierId;


					string networkName = parent.mobileCoreOnJalnetia.GetNetworkNameFromCarrierId(carrierId);

					if (string.IsNullOrEmpty(networkName))
					{
						networkName = l1Network.Name;
					}
					if (string.IsNullOrEmpty(networkName))
					{
						// Carrier IDs of 0 or below are not used as names, so such entries with no
						// name become "UNKNOWN".
						if (carrierId > 0)
						{
							networkName = carrierId.ToString();
						}
						else
						{
							networkName = "UNKNOWN";
						}
						logger.Log(TraceLevel.Info, "{0}: network name is empty, it is set to carrier ID or unknown ({1})", new object[] { "NetworkAndConnectionCore.OnQueryingAvailableNetworksFinished", networkName });
					}
					var bearer = l1Network.RadioAccessTechnology;
					var status = NetworkStatusToNetworkStatus(l1Network.Status);
					if (status == NetworkStatus.Available && carrierId == simHomeOperatorId)
					{
						status = NetworkStatus.Preferred;
					}

					var availabletNetwork = new Network(carrierId, networkName, bearer, status);
					availableNetworks.Add(availabletNetwork);
				}

				// After sorting, the loop compares each neighbouring pair from the end and removes
				// the later one when bearer, name, operator ID and status all match. For example,
				// [A, A, B] compares A with B, keeps both, then compares A with A and removes
				// index 1, leaving [A, B]. Only duplicates that end up next to each other are
				// removed.
				var numberOfTotalNetworks = availableNetworks.Count;
				int numberOfFilteredOutNetworks = 0;
				if (numberOfTotalNetworks > 0)
				{
					availableNetworks.Sort(CompareNetwork);

					int indexOfLastOne = numberOfTotalNetworks - 1;
					for (int indexOfCurrentOne = indexOfLastOne - 1; indexOfCurrentOne >= 0; indexOfCurrentOne--)
					{
						var networkOfCurrentOne = availableNetworks[indexOfCurrentOne];
						var networkOfLastOne = availableNetworks[indexOfLastOne];
						if (networkOfCurrentOne.Bearer == networkOfLastOne.Bearer && networkOfCurrentOne.Name == networkOfLastOne.Name && networkOfCurrentOne.OperatorID == networkOfLastOne.OperatorID && networkOfCurrentOne.Status == networkOfLastOne.Status)
						{
							availableNetworks.RemoveAt(indexOfLastOne);
							numberOfFilteredOutNetworks++;
						}
						indexOfLastOne--;
					}
				}
				logger.Log(TraceLevel.Verbose, "{0}: {1} filtered (and {2} removed) available networks", new object[] { "NetworkAndConnectionCore.OnQueryingAvailableNetworksFinished", availableNetworks.Count.ToString(), numberOfFilteredOutNetworks.ToString() });
				foreach (var availabletNetwork in availableNetworks)
				{
					logger.Log(TraceLevel.Verbose, "{0}: {1}", new object[] { "NetworkAndConnectionCore.OnQueryingAvailableNetworksFinished", availabletNetwork.ToString() });
				}

				// Call listeners.
				parent.delegateHandler.SyncInvoke(QueryingAvailableNetworksFinished, availableNetworks);
				// The parent receives the same list instance, which is cleared and refilled on the
				// next finish.
				parent.AddAvailableNetworks(availableNetworks);
			}
		}
		/// <summary>
		/// Maps device statuses one to one. An unknown status is treated as Forbidden, but only a
		/// reported Forbidden logs the "Network locked" error.
		/// </summary>
		private NetworkStatus NetworkStatusToNetworkStatus(L1NetworkStatus status)
		{
			NetworkStatus networkStatus;

			switch (status)
			{
				case L1NetworkStatus.Available:
					networkStatus = NetworkStatus.Available;
					break;
				case L1NetworkStatus.Current:
					networkStatus = NetworkStatus.Current;
					break;
				case L1NetworkStatus.Forbidden:
					networkStatus = NetworkStatus.Forbidden;
					logger.Log(TraceLevel.Error, "Network locked");
					break;
				case L1NetworkStatus.Unavailable:
					networkStatus = NetworkStatus.Unavailable;
					break;
				default:
					networkStatus = NetworkStatus.Forbidden;
					break;
			}
			return networkStatus;
		}
		/// <summary>
		/// Sorts by status order first, then puts names containing the fixed substring in the
		/// Contains checks ahead of other names. After that it sorts by ascending operator ID and
		/// then by descending bearer value. For example, a Preferred entry (order 0) before a
		/// Current one (order 1) returns -1.
		/// </summary>
		private static int CompareNetwork(Network left, Network right)
		{
			if (ReferenceEquals(left, right))
			{
				return 0;
			}
			int result = (NetworkStatusToOrder(left.Status) - NetworkStatusToOrder(right.Status));
			if (result != 0)
			{
				return result;
			}
			if (left.Name.Contains("odafone"))
			{
				if (!right.Name.Contains("odafone"))
				{
					return -1;
				}
			}
			else if (right.Name.Contains("odafone"))
			{
				return 1;
			}
			result = (left.OperatorID - right.OperatorID);
			if (result != 0)
			{
				return result;
			}
			// The operands are reversed, so a higher numeric bearer value sorts first among
			// entries that tie on everything else.
			result = ((int)right.Bearer - (int)left.Bearer);
			return result;
		}
		/// <summary>
		/// Preferred, Current, Available, Forbidden and Unavailable sort in that order. Any other
		/// value gets 10 and sorts after all of them.
		/// </summary>
		private static int NetworkStatusToOrder(NetworkStatus status)
		{
			switch (status)
			{
				case NetworkStatus.Preferred:
					return 0;
				case NetworkStatus.Current:
					return 1;
				case NetworkStatus.Available:
					return 2;
				case NetworkStatus.Forbidden:
					return 3;
				case NetworkStatus.Unavailable:
					return 4;
				default:
					return 10;
			}
		}

		/// <summary>
		/// Clears the automatic mark and phase 1 of manual selection under the lock, whatever the
		/// outcome. The result is then forwarded outside the lock.
		/// </summary>
		internal void OnSelectingOperatorFinished(bool success)
		{
			var traceLevel = TraceLevel.Info;

			logger.Log(traceLevel, "{0}: success={1}", new object[] { "NetworkAndConnectionCore.OnSelectingOperatorFinished", success.ToString() });

			lock (parent.informationLock)
			{
				NetworkAndConnectionCoreVariables.SetOperatorIsBeingSelectedAutomatically(false);

				NetworkAndConnectionCoreVariables.SetSomPhase1IsBeingDone(false);
			}

			parent.mobileCoreOnJalnetia.OnSelectingOperatorFinished(success);
		}

		/// <summary>
		/// While a query is in phase 1, this completion belongs to that query. The query is
		/// continued on the pool, because that path sleeps, and the default forwarding is skipped.
		/// Otherwise the preference goes to the default handler outside the lock.
		/// </summary>
		internal void OnSelectingRatPreferenceFinished(PreferredWanConnection ratPreference)
		{
			TraceLevel traceLevel;
			traceLevel = TraceLevel.Info;
			logger.Log(traceLevel, "{0}: ratPreference={1}", new object[] { "NetworkAndConnectionCore.OnSelectingRatPreferenceFinished", ratPreference.ToString() });

			lock (parent.informationLock)
			{
				if (NetworkAndConnectionCoreVariables.qanPhase1IsBeingDone)
				{
					ThreadPool.QueueUserWorkItem(param0 => OnSelectingRatPreferenceFinishedForQueryNetworks(ratPreference));
					return;
				}
			}

			parent.mobileCoreOnJalnetia.OnSelectingRatPreferenceFinishedDefault(ratPreference);
		}
		/// <summary>
		/// Moves phase 1 to 2, sleeps five seconds, then moves phase 2 to 3 and queries. The sleep
		/// happens outside the lock so other callers are not blocked. The three-minute timer keeps
		/// running through the pause.
		/// </summary>
		private void OnSelectingRatPreferenceFinishedForQueryNetworks(PreferredWanConnection ratPreference)
		{
			TraceLevel traceLevel;
			traceLevel = TraceLevel.Info;
			logger.Log(traceLevel, "{0}: ratPreference={1}", new object[] { "NetworkAndConnectionCore.OnSelectingRatPreferenceFinishedForQueryNetworks", ratPreference.ToString() });

			try
			{
				lock (parent.informationLock)
				{
					NetworkAndConnectionCoreVariables.SetQanPhase1IsBeingDone(false);
					NetworkAndConnectionCoreVariables.SetWantedRatPreferenceForQanPhase1(0);

					NetworkAndConnectionCoreVariables.SetQanPhase2IsBeingDone(true);
				}

				Thread.Sleep(QualcommChipTimeout);

				lock (parent.informationLock)
				{
					NetworkAndConnectionCoreVariables.SetQanPhase2IsBeingDone(false);
					NetworkAndConnectionCoreVariables.SetQanPhase3IsBeingDone(true);
				}
				parent.mobileDeviceAccess.QueryAvailableNetworks();
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		/// <summary>
		/// The Timer is created with only a callback, which leaves it disarmed until
		/// QueryAvailableNetworksInThreadPool sets a due time.
		/// </summary>
		internal NetworkAndConnectionCore(MobileCore parent)
		{
			logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MOBILE, "MOBILE");
			this.parent = parent;

			availableNetworks = new List<Network>();

			timerForQueryingAvailableNetworks = new Timer(TimeoutForQueryingAvailableNetworksIsReached);
		}
	}
}
