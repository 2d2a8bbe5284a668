/*
 * Keeps the profile's WAN device list and SIM list in step with the devices and SIM reported by
 * the mobile core, and selects the core's current device from the profile. A SIM update event
 * either patches the profile's current SIM in place or, when there is no SIM or the ICCID differs,
 * queues a full resync on the thread pool. The full resync refreshes each WAN entry from its
 * matching device, picks a current WAN, selects it in the core, aligns the radio access technology
 * and marks the matching SIM current. A lock-guarded flag lets only one resync run at a time;
 * overlapping calls return at once instead of waiting. GetCurrentalvoZoDevice and Check2Update
 * read profile state and may start a resync.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Jalnetia
{
	internal class DeviceDataSynchronizer
	{
		private readonly Logger logger;
		private readonly MobileCoreOnJalnetia mobileCore;

		#region Setting current to true
		/// <summary>
		/// Guards setCurrentInProgress; the flag is set under this lock when SetCurrentDeviceAndSim
		/// starts and cleared in its finally block, so concurrent calls are dropped, not queued.
		/// </summary>
		private readonly object setCurrentLocker;
		bool setCurrentInProgress;
		#endregion

		internal DeviceDataSynchronizer(MobileCoreOnJalnetia mobileCore)
		{
			using (new Tracer())
			{
				setCurrentLocker = new object();
				setCurrentInProgress = false;
				this.mobileCore = mobileCore;
				logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Device, "DeDaSy");

				// Subscribing last means the handler, which uses logger and mobileCore, can only
				// run after both are assigned.
				AttachToObjects();
			}
		}

		#region Attach Detatch
		void AttachToObjects()
		{
			mobileCore.SimUpdated += OnSimUpdated;
		}

		/// <summary>
		/// Handles SIM change events from the core; every exception is logged and swallowed so
		/// nothing escapes into the event raiser.
		/// </summary>
		void OnSimUpdated()
		{
			try
			{
				using (new Tracer())
				{
					logger.Log(TraceLevel.Verbose, "SimUpdated Enter");

					IL1MobileSimInfo newSim = mobileCore.SimInfo;

					// With no SIM, the queued full resync decides the profile's SIM state instead
					// of patching anything here.
					if (newSim == null) //NOSIM
					{
						SetCurrentAsynchCall();
						return;
					}

					logger.Log(TraceLevel.Verbose, "Sim: {0}", newSim);
					SimCard currentSIM = DataAccessor.MisaliaSettings.Profile.Sims.Current;

					// Same ICCID means the same card, so only the fields below are patched; a
					// missing profile SIM or a different ICCID needs the full resync to find or
					// add the matching card.
					if ((currentSIM == null) || !currentSIM.IccId.Equals(newSim.IccId)) //Full check requested - ICCID different -> check all
					{
						SetCurrentAsynchCall();
						return;
					}

					logger.Log(TraceLevel.Verbose, "currentSIM: {0}", currentSIM);

					// Only non-empty values from the core are copied, so a blank report never
					// erases a known value; security is copied unconditionally.
					if (!string.IsNullOrEmpty(newSim.HomeOpId))
						currentSIM.HomeOpId = newSim.HomeOpId;

					if (!string.IsNullOrEmpty(newSim.Imsi))
						currentSIM.IMSI = newSim.Imsi;

					if (!string.IsNullOrEmpty(newSim.Msisdn))
						currentSIM.OwnNumber = newSim.Msisdn;

					currentSIM.SimSecurity = newSim.Security;
				}
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		#endregion

		#region validators
		bool IsProfileValid()
		{
			if (DataAccessor.MisaliaSettings.Profile == null)
			{
				logger.Log(TraceLevel.Error, "IsProfileValid(): MisaliaSettings.Profile == null");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Used as a guard before any access to Profile.Wans; logs which level is null and returns
		/// false.
		/// </summary>
		bool IsWansListValid()
		{
			if (!IsProfileValid())
				return false;

			if (DataAccessor.MisaliaSettings.Profile.Wans == null)
			{
				logger.Log(TraceLevel.Error, "IsWansListValid(): MisaliaSettings.Profile.Wans == null");

				return false;
			}

			return true;
		}
		#endregion

		#region Profile to MobileCore
		/// <summary>
		/// Returns the core device matching the profile's current WAN. If there is no current WAN
		/// or it has no DeviceId, a synchronous resync runs first and the lookup is retried. Null
		/// results when the profile or WAN list is missing, no supported device matches, or another
		/// resync is running (SetCurrentDeviceAndSim then returns immediately and Wans.Current may
		/// still be empty).
		/// </summary>
		internal IMobileDevice GetCurrentalvoZoDevice()
		{
			using (new Tracer())
			{
				if (!IsWansListValid())
					return null;

				WanDevice wanDevice = DataAccessor.MisaliaSettings.Profile.Wans.Current;

				if (wanDevice == null)
				{
					logger.Log(TraceLevel.Info, "GetCurrentalvoZoDevice(1): no current device in profile");
					return SetUpProfileCurrentDevice();
				}
				if (string.IsNullOrEmpty(wanDevice.DeviceId))
				{
					logger.Log(TraceLevel.Info, "GetCurrentalvoZoDevice(2): profile current device DeviceId = null");
					return SetUpProfileCurrentDevice();
				}

				return GetDeviceFromId(wanDevice);
			}
		}

		/// <summary>
		/// Asks the core for a fresh list of supported devices on each call and returns the first
		/// whose instance id passes WanDevice.IsEqualDeviceId, or null.
		/// </summary>
		IMobileDevice GetDeviceFromId(WanDevice wanDevice)
		{
			string id = wanDevice.DeviceId;
			logger.Log(TraceLevel.Verbose, "DeviceDataSynchronizer.GetDeviceFromId: id = {0}", id);

			if (string.IsNullOrEmpty(id))
			{
				logger.Log(TraceLevel.Error, "No such id: null or empty");
				return null;
			}

			List<IMobileDevice> lstalvoZoDevices = new List<IMobileDevice>();
			mobileCore.GetSupportedDevices(lstalvoZoDevices);

			foreach (IMobileDevice currentDevice in lstalvoZoDevices)
			{
				if (wanDevice.IsEqualDeviceId(currentDevice.DeviceInstanceId))
					return currentDevice;
			}

			logger.Log(TraceLevel.Warning, "No device with id = {0}", id);
			return null;
		}

		/// <summary>
		/// Runs the full resync on the calling thread, then looks up whichever WAN it left current.
		/// </summary>
		IMobileDevice SetUpProfileCurrentDevice()
		{
			SetCurrentDeviceAndSim();

			WanDevice wanDevice = DataAccessor.MisaliaSettings.Profile.Wans.Current;
			if (wanDevice == null || string.IsNullOrEmpty(wanDevice.DeviceId))
				return null;

			return GetDeviceFromId(wanDevice);
		}

		#endregion

		#region Initial State

		/// <summary>
		/// Returns immediately; the resync runs on a thread-pool thread, so a call made while
		/// another resync is running is dropped by its in-progress check rather than deferred.
		/// </summary>
		internal void SetCurrentAsynchCall()
		{
			logger.Log(TraceLevel.Verbose, "SetCurrentAsynchCall()");

			ThreadPool.QueueUserWorkItem(state => {
				SetCurrentDeviceAndSim();
			});
		}
		#endregion

		/// <summary>
		/// With no current WAN, a resync starts for the states in ShouldHaveDevice; with a current
		/// WAN, only for FreeRunning, NoDevicePresent, NoModemPresent or Reset. Example: SimLocked
		/// starts one only when Wans.Current is null.
		/// </summary>
		internal void Check2Update(State state)
		{
			if (!IsWansListValid())
				return;

			bool update = false;
			if (DataAccessor.MisaliaSettings.Profile.Wans.Current == null)
			{
				update = ShouldHaveDevice(state);
			}
			else
			{
				update = (state == State.FreeRunning || state == State.NoDevicePresent ||
						state == State.NoModemPresent || state == State.Reset);
			}

			if (update)
			{
				logger.Log(TraceLevel.Info, "Check2Update: state: {0}, update: {1}", state, update.ToString());
				SetCurrentAsynchCall();
			}
		}

		/// <summary>
		/// NoModemPresent appears here and in the current-WAN set, so it triggers a resync in both
		/// cases.
		/// </summary>
		bool ShouldHaveDevice(State state)
		{
			switch (state)
			{
				case State.SimLocked:
				case State.NoSIMPresent:
				case State.NoModemPresent:
				case State.Activity0:
					return true;
			}
			return false;
		}

		#region rewrited Profile current WAN to MobileCore
		/// <summary>
		/// Full resync: refresh WAN entries from devices, choose the current WAN, select its device
		/// in the core and set the current SIM; if no device is present at all, every WAN is
		/// disabled and the current SIM flag is cleared.
		/// </summary>
		internal void SetCurrentDeviceAndSim()
		{
			try
			{
				using (new Tracer())
				{
					lock (setCurrentLocker)
					{
						// Test and set happen under one lock so two threads cannot both pass this
						// check.
						if (setCurrentInProgress)
						{
							logger.Log(TraceLevel.Verbose, "SetCurrentDeviceAndSim(): already in progress");
							return;
						}
						setCurrentInProgress = true;
					}

					try
					{
						if (!IsWansListValid())
							return;

						if (!HasAnyDevice())
						{
							logger.Log(TraceLevel.Verbose, "ResetMISALIA_Wans()");
							// The current WAN itself is not cleared here; only the activity status
							// of each entry changes.
							DataAccessor.MisaliaSettings.Profile.Wans.WanDeviceList.ForEach(wan => { wan.ActivityStatus = ActivityMode.disabled; });
							SetNoCurrentSim();
							return;
						}
						// Must run before DetermineCurrentWan, which filters on ActivityStatus
						// values this step refreshes or sets to disabled.
						SetUpWansListFromDevices();

						WanDevice currentWan = DetermineCurrentWan();

						if (currentWan != null)
						{
							SetCurrentWan(currentWan);
						}
						else
						{
							SetNoCurrentWan();
						}
					}
					catch (Exception ex)
					{
						logger.Log(TraceLevel.Error, ex, "SetCurrentDeviceAndSim()");
					}
					finally
					{
						// Runs on every exit from the try, including the early returns above and
						// exceptions, so the flag cannot stay set.
						lock (setCurrentLocker)
						{
							setCurrentInProgress = false;
						}
					}
				}
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		/// <summary>
		/// isFresh is true when the WAN was flagged fresh or is only now becoming current; it gates
		/// the enable-on-start step below.
		/// </summary>
		void SetCurrentWan(WanDevice currentWan)
		{
			logger.Log(TraceLevel.Verbose, "SetCurrentWan: enter => current Wan: {0}", currentWan.Model);
			bool isFresh = currentWan.IsFresh;
			if (!currentWan.IsCurrent)
			{
				logger.Log(TraceLevel.Verbose, "SetCurrentWan: set IsCurrent: {0}", currentWan.Model);
				currentWan.IsCurrent = true;
				isFresh = true;
			}

			#region Select Device in MobileCore

			SetCurrentFromId(currentWan.DeviceId);
			IMobileDevice currentDevice = mobileCore.CurrentDevice;

			// IsFresh is left untouched here and cleared only once a device is actually present.
			if (currentDevice == null)
			{
				SetNoCurrentSim();
				logger.Log(TraceLevel.Info, "SetCurrentWan: no current device yet");
			}
			else
			{
				currentWan.IsFresh = false;
				//Update profile current device from Device
				UpdateWan(currentWan, currentDevice);

				// ActivityStatus was just copied from the device by UpdateWan, so software
				// enabling happens only when the device reports on, the WAN is fresh, not kept
				// disabled and set to enable on start.
				if (isFresh && !currentWan.KeepDisabled && currentWan.EnableOnStart && currentWan.ActivityStatus == ActivityMode.on)
				{
					logger.Log(TraceLevel.Verbose, "SetCurrentWan: EnableOnStart");
					mobileCore.SetSwEnabled(true, true);
				}

				SetRatFromWan(currentWan, currentDevice);

				SetCurrentSim(mobileCore.SimInfo);

				logger.Log(TraceLevel.Verbose, "SetCurrentWan: current device: {0}", currentDevice.Model);
			}
			// Written whether or not a device was found.
			RegistryData.WriteLastRecentlyUsedDevice(currentWan);

			#endregion Select Device in MobileCore

			logger.Log(TraceLevel.Verbose, "SetCurrentWan: exit");
		}

		/// <summary>
		/// Leaves things alone when the device already uses the profile's preferred technology.
		/// Otherwise, a preferred value that is not a defined enum member or not in SuppConnPrefs
		/// is replaced by the supported member with the largest value, because Enum.GetValues
		/// returns members sorted by value and the loop walks down from the end. If nothing
		/// matches, the preference is kept. simAccessible is only logged.
		/// </summary>
		void SetRatFromWan(WanDevice currentWan, IMobileDevice currentDevice)
		{
			if (currentDevice.SelectedRadioAccessTechnology == currentWan.PreferredConnection)
			{
				return;
			}

			bool simAccessible = mobileCore.SimInfo != null && mobileCore.SimInfo.Status == L1SimStatus.Accessible;

			logger.Log(TraceLevel.Info, "SetRatFromWan: simAccessible={0};SelectedRat={1};CurrentPrefCon={2}", simAccessible, currentDevice.SelectedRadioAccessTechnology, currentWan.PreferredConnection);
			PreferredWanConnection currentPreferredConnection = currentWan.PreferredConnection;

			bool isDefined = Enum.IsDefined(typeof(PreferredWanConnection), currentPreferredConnection);
			bool mask = ( (currentPreferredConnection & currentWan.SuppConnPrefs) != 0);

			if (!mask || !isDefined)
			{
				Array conn = Enum.GetValues(typeof(PreferredWanConnection));
				for (int i = (conn.Length - 1); i >= 0; --i)
				{
					PreferredWanConnection conPref = (PreferredWanConnection)conn.GetValue(i);
					if ((conPref & currentWan.SuppConnPrefs) != 0)
					{
						currentPreferredConnection = conPref;
						break;
					}
				}
			}

			// If the fallback already matches the device, only the profile is updated and no
			// switch is requested.
			if (currentDevice.SelectedRadioAccessTechnology == currentPreferredConnection)
			{
				currentWan.PreferredConnection = currentPreferredConnection;
				return;
			}

			mobileCore.SetSelectedRadioAccessTechnology(currentPreferredConnection);
		}

		/// <summary>
		/// Devices match by instance-id prefix here, whereas GetDeviceFromId uses IsEqualDeviceId.
		/// An empty id selects nothing and only warns when the core still has a device; an
		/// already-matching current device is not selected again.
		/// </summary>
		void SetCurrentFromId(string deviceId)
		{
			logger.Log(TraceLevel.Verbose, "SetCurrentFromId: enter => id = {0}", deviceId);

			IMobileDevice currentDevice = mobileCore.CurrentDevice;

			if (string.IsNullOrEmpty(deviceId))
			{
				if (currentDevice != null)
				{
					logger.Log(TraceLevel.Warning, "SetCurrentFromId: SDK running with wrong current device!");
				}

				logger.Log(TraceLevel.Verbose, "SetCurrentFromId: exit => id = NullOrEmpty");
				return;
			}

			if (currentDevice != null && currentDevice.DeviceInstanceId.StartsWith(deviceId))
			{
				logger.Log(TraceLevel.Verbose, "SetCurrentFromId: exit => Already current Id");
				return;
			}

			List<IMobileDevice> lstalvoZoDevices = new List<IMobileDevice>();
			mobileCore.GetSupportedDevices(lstalvoZoDevices);

			foreach (IMobileDevice foundDevice in lstalvoZoDevices)
			{
				if (foundDevice.DeviceInstanceId.StartsWith(deviceId))
				{
					mobileCore.SelectDevice(foundDevice.DeviceInstanceId);
					logger.Log(TraceLevel.Verbose, "SetCurrentFromId: exit => current InstanceID = " + foundDevice.DeviceInstanceId);
					return;
				}
			}

			logger.Log(TraceLevel.Warning, "SetCurrentFromId: exit => No device with Id ({0}) found", deviceId);
		}

		/// <summary>
		/// The empty id goes through the empty-id branch of SetCurrentFromId, which logs but does
		/// not deselect the core's device.
		/// </summary>
		void SetNoCurrentWan()
		{
			using (new Tracer())
			{
				SetCurrentFromId(string.Empty);
				SetNoCurrentSim();
				logger.Log(TraceLevel.Info, "no current wan and device");
			}
		}

		void SetNoCurrentSim()
		{
			// No-op when the profile has no current SIM.
			SimCard currentSim = DataAccessor.MisaliaSettings.Profile.Sims.Current;
			if (currentSim != null)
			{
				logger.Log(TraceLevel.Info, "SetNoCurrentSim {0}",currentSim.IccId);
				currentSim.IsCurrent = false;
			}
		}

		/// <summary>
		/// Set the current wan from device data if that is available
		/// </summary>
		WanDevice DetermineCurrentWan()
		{
			using (Tracer t = new Tracer())
			{
				logger.Log(TraceLevel.Verbose, "DetermineCurrentWan enter");

				if (DataAccessor.MisaliaSettings.Profile.Wans.Count < 1)
					return null;

				// An existing current WAN is kept as long as a supported device still matches it.
				WanDevice found = DataAccessor.MisaliaSettings.Profile.Wans.Current;
				IMobileDevice device;
				if (found != null)
				{
					device = GetDeviceFromId(found);
					if (device != null)
						return found;
					found = null;
				}

				// A copy is sorted, so the profile's own list order is unchanged and the lowest
				// Index wins.
				List<WanDevice> wdList = new List<WanDevice>(DataAccessor.MisaliaSettings.Profile.Wans.WanDeviceList);

				wdList.Sort((d1, d2) => d1.Index.CompareTo(d2.Index));

				// Picks the first WAN by Index whose status is connecting, on, busy or connected
				// and whose device is present. Example: Index 1 disabled and Index 2 on with a
				// device returns Index 2; none qualifying returns null.
				foreach (WanDevice wd in wdList)
				{
					t.WriteTraceLine(String.Format("Name={0}, Model={1}, ActivityStatus={2}", wd.Name, wd.Model, wd.ActivityStatus));
					//find match in devicelist
					if (wd.ActivityStatus == ActivityMode.connecting || wd.ActivityStatus == ActivityMode.on
						|| wd.ActivityStatus == ActivityMode.busy || wd.ActivityStatus == ActivityMode.connected)
					{
						if ((device=GetDeviceFromId(wd)) != null)
						{
							if (found == null)
							{
								found = wd;		//first one found
								break;
							}
						}
					}
				}

				return found;
			}
		}

		bool HasAnyDevice()
		{
			using (new Tracer())
			{
				List<IMobileDevice> lstalvoZoDevices = new List<IMobileDevice>();
				mobileCore.GetSupportedDevices(lstalvoZoDevices);
				int devicesACount = lstalvoZoDevices.Count;
				logger.Log(TraceLevel.Verbose, "Devices Count = {0}", devicesACount);
				return (devicesACount > 0);
			}
		}

		/// <summary>
		/// Each profile WAN is compared with every supported device; matches are refreshed by
		/// UpdateWan and unmatched entries set to disabled. Devices with an empty instance id are
		/// skipped. A WAN matching several devices is updated by each in turn, so the last one
		/// wins.
		/// </summary>
		void SetUpWansListFromDevices()
		{
			using (Tracer t = new Tracer())
			{
				logger.Log(TraceLevel.Verbose, "SetUpWansListFromDevices()");

				List<IMobileDevice> lstalvoZoDevices = new List<IMobileDevice>();
				mobileCore.GetSupportedDevices(lstalvoZoDevices);
				bool found;

				foreach (WanDevice wand in DataAccessor.MisaliaSettings.Profile.Wans)
				{
					logger.Log(TraceLevel.Verbose, "WanDevice: {0}", wand);

					found = false;
					foreach (IMobileDevice mobileDevice in lstalvoZoDevices)
					{
						t.WriteTraceLine(String.Format("Name={0}, Model={1}", mobileDevice.FriendlyName, mobileDevice.Model));

						if (string.IsNullOrEmpty(mobileDevice.DeviceInstanceId))
						{
							logger.Log(TraceLevel.Error, "SetUpWansListFromDevices: mobileDevice DeviceInstanceId = null");
						}
						else if (wand.IsEqualDeviceId(mobileDevice.DeviceInstanceId))
						{
							UpdateWan(wand, mobileDevice);
							found = true;
							logger.Log(TraceLevel.Verbose, "Found {0}", mobileDevice);
						}
					}

					if (!found)
						wand.ActivityStatus = ActivityMode.disabled;


				}
			}
		}

		/// <summary>
		/// Activity status, HardwareID and IMEI are always taken from the device, and Type is
		/// defaulted; the remaining fields are copied only while the device reports connected.
		/// </summary>
		void UpdateWan(WanDevice wanDevice, IMobileDevice mobileDevice)
		{
			using (new Tracer())
			{
				logger.Log(TraceLevel.Verbose, "UpdateWan");

				ActivityMode activityStatusWan = wanDevice.ActivityStatus;
				ActivityMode activityStatusMD = mobileDevice.ActivityStatus;

				if (activityStatusWan != activityStatusMD)
				{
					logger.Log(TraceLevel.Verbose, "ActivityStatus Wan:{0}, md:{1} ", activityStatusWan, activityStatusMD);
					wanDevice.ActivityStatus = activityStatusMD;
				}

				if (!wanDevice.HardwareID.Equals(mobileDevice.DeviceInstanceId))
				{
					logger.Log(TraceLevel.Verbose, "DeviceInstanceId Wan:{0}, md:{1} ", wanDevice.HardwareID, mobileDevice.DeviceInstanceId);
					wanDevice.HardwareID = mobileDevice.DeviceInstanceId;
				}
				if (wanDevice.IMEI == null || !wanDevice.IMEI.Equals(mobileDevice.Imei))
				{
					string tmp = string.IsNullOrEmpty(wanDevice.IMEI) ? "nullOrEmpty" : wanDevice.IMEI;
					logger.Log(TraceLevel.Verbose, "IMEI Wan:{0}, md:{1} ", tmp, mobileDevice.Imei);
					wanDevice.IMEI = mobileDevice.Imei;
				}

				// Example: a Type with none of the Datacard, W_LAN or USB_connected bits becomes
				// Datacard; any of them keeps the existing value.
				const DeviceType DEVICE_MASK = DeviceType.Datacard | DeviceType.W_LAN | DeviceType.USB_connected;
				if ((wanDevice.Type & DEVICE_MASK) == 0)
					wanDevice.Type = DeviceType.Datacard;

				if (activityStatusMD != ActivityMode.connected)
				{
					return;
				}
				//Values from device aren't interesting if activity mode is simply 'on'. 
				//In that case the values are rubbish and can not set profile current values

				PreferredWanConnection sConPref = 0;
				PreferredWanConnection prefCon = PreferredWanConnection.not_set;
				string fwv = string.Empty;
				string dv = string.Empty;

				sConPref = mobileDevice.SupportedRadioAccessTechnology;
				prefCon = mobileDevice.SelectedRadioAccessTechnology;
				fwv = mobileDevice.FirmwareVersion;
				dv = mobileDevice.DriverVersion;

				PreferredWanConnection sConPrefWan = wanDevice.SuppConnPrefs;
				if (sConPrefWan != sConPref)
				{
					logger.Log(TraceLevel.Verbose, "SuppConnPrefs Wan:{0}, md:{1} ", sConPrefWan, sConPref);
					wanDevice.SuppConnPrefs = sConPref;
				}

				PreferredWanConnection prefConWan = wanDevice.PreferredConnection;

				// The device's selection fills the preference only when the profile has none, so
				// an existing profile preference is never overwritten here.
				bool isPreferredConnectionAdded = 
					(prefConWan == PreferredWanConnection.not_set)
					&& (prefConWan != prefCon); 

				if (isPreferredConnectionAdded)
				{
					logger.Log(TraceLevel.Verbose, "PreferredConnection Wan:{0}, md:{1} ", prefConWan, prefCon);
					wanDevice.PreferredConnection = prefCon;
				}

				string version = wanDevice.FirmwareVersion;
				if (!version.Equals(fwv))
				{
					logger.Log(TraceLevel.Verbose, "FirmwareVersion Wan:{0}, md:{1} ", version, fwv);
					wanDevice.FirmwareVersion = fwv;
				}

				version = wanDevice.DriverVersion;
				if (!version.Equals(dv))
				{
					logger.Log(TraceLevel.Verbose, "DriverVersion Wan:{0}, md:{1} ", version, dv);
					wanDevice.DriverVersion = dv;
				}

				// Model and Manufacturer only fill blanks; existing profile values are kept.
				if (string.IsNullOrEmpty(wanDevice.Model) && !string.IsNullOrEmpty(mobileDevice.Model))
				{
					logger.Log(TraceLevel.Verbose, "Model md:{0} ", mobileDevice.Model);
					wanDevice.Model = mobileDevice.Model;
				}

				if (string.IsNullOrEmpty(wanDevice.Manufacturer) && !string.IsNullOrEmpty(mobileDevice.Manufacturer))
				{
					logger.Log(TraceLevel.Verbose, "Manufacturer md:{0} ", mobileDevice.Manufacturer);
					wanDevice.Manufacturer = mobileDevice.Manufacturer;
				}
			}
		}

		/// <summary>
		/// Returns false for a null SIM or an empty HomeOpId, otherwise true, even if adding a new
		/// card fails. The home operator id is corrected using the IMSI before matching against
		/// known cards by IMSI, ICCID and corrected id.
		/// </summary>
		bool SetCurrentSim(IL1MobileSimInfo sim)
		{
			using (new Tracer())
			{
				bool ret = false;

				if (sim == null)
				{
					logger.Log(TraceLevel.Verbose, "SetCurrentSim(): No current Sim");
					return ret;
				}

				if (string.IsNullOrEmpty(sim.HomeOpId))
					return ret;

				//no need to query each region if known
				#region taking known values from SIM

				string correctedHomeOpId = mobileCore.OpcoIdCorrector.CorrectLongerOpCos(sim.HomeOpId, sim.Imsi);

				logger.Log(TraceLevel.Info, "SetCurrentSim(): SIM SELECTION: {0}, correctedHomeOpId: {1}", sim, correctedHomeOpId);

				foreach (SimCard knownSimCard in DataAccessor.MisaliaSettings.Profile.Sims)
				{
					logger.Log(TraceLevel.Verbose, "SetCurrentSim(): knownSim: {0}", knownSimCard);

					if (knownSimCard.Equals(sim.Imsi, sim.IccId, correctedHomeOpId))
					{
						ret = true;
						knownSimCard.SimSecurity = sim.Security;
						if (!string.IsNullOrEmpty(sim.Msisdn))
							knownSimCard.OwnNumber = sim.Msisdn;
						// A known card stores the uncorrected HomeOpId, while a new card is added
						// below with the corrected one.
						knownSimCard.HomeOpId = sim.HomeOpId;
						knownSimCard.IMSI = sim.Imsi;		//IMSI could be added to Sim from GlobalRegionPlmn (MW) 

						knownSimCard.IsCurrent = true;

						//o.k. more information available from sim (Imsi, Imei, HomeOpId)
						logger.Log(TraceLevel.Verbose, "SetCurrentSim(): found in SIMS");
						break;
					}
				}

				// No known card matched, so the SIM is added as a new card and marked current.
				if (!ret)
				{
					//no SIM came back
					{
						ret = true;

						try
						{
							SimCard newSimCard = DataAccessor.MisaliaSettings.Profile.Sims.Add(sim.Imsi, sim.IccId, correctedHomeOpId);
							newSimCard.IsCurrent = true;
						}
						catch (Exception ex)
						{
							logger.Log(TraceLevel.Error, ex, "SetCurrentSim(): Sims.Add");
						}
					}
				}

				#endregion taking known values from SIM

				// Whichever card the SIM list reports as current afterwards gets the security
				// value and is flagged verified; if none is current, it is logged as an error.
				if (DataAccessor.MisaliaSettings.Profile.Sims.Current != null)
				{
					DataAccessor.MisaliaSettings.Profile.Sims.Current.SimSecurity = sim.Security;
					DataAccessor.MisaliaSettings.Profile.Sims.CurrentIsVerified = true;
				}
				else
				{
					logger.Log(TraceLevel.Error, "SetCurrentSim(): Current SIM not set");
				}

				return ret;
			}
		}

		#endregion
	}
}
