/*
 * Manages one RNDIS-attached mobile broadband device. It finds the device through DevicesDetector,
 * builds an HTTP URL on it, and creates a set of API-specific handlers for device, SIM, network
 * and SMS calls. UpdateDeviceInfo, run once by Start and then repeatedly by the polling thread,
 * either creates a new GsmDevice and publishes it through tempHandler, or refreshes the existing
 * one (SIM, network, SMS and pending events). Handler failures go to ResetDevice, which retries,
 * may mark the device Offline and block while watching it, or tears all handler state down and
 * raises DeviceIsGoneEvent. Client requests such as connect and disconnect arrive as tempHandler
 * events and are answered through its DeviceTrigger callbacks.
 */
using Microsoft.Win32;
using QuickstartsdkWin32Helper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;
using Galrotro.Jalnetia.Contracts;
using Galrotro.Jalnetia.Quickstartsdk.Galvorio;
using Galrotro.Jalnetia.Quickstartsdk.Internal;
using Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi;
using CommonObjects.Level0;

namespace Galrotro.Jalnetia.Quickstartsdk
{
	/// <summary>
	/// Only one instance exists, created through GetObject; the private constructor wires the four
	/// managers and the request events to that instance.
	/// </summary>
	internal class RndisDeviceManager
	{
		/// <summary>
		/// Guards only the lazy creation in GetObject.
		/// </summary>
		private static readonly object singletonLock = new object();

		private static RndisDeviceManager singleton = null;

		/// <summary>
		/// Held by UpdateDeviceInfo for a whole refresh and by GetGsmDevice, so a reader waits
		/// until a refresh in progress has finished.
		/// </summary>
		private readonly object informationLock = new object();

		private const string NetworkKeyString = "System\\CurrentControlSet\\Control\\Network";

		/// <summary>
		/// Registry root under HKLM where device instance keys are found; the device instance id is
		/// appended to it.
		/// </summary>
		private const string EnumUsbDeviceKey = "System\\CurrentControlSet\\Enum\\";

		private string host;

		private string deviceUrlString;

		/// <summary>
		/// Set true when the polling thread starts; Stop clears it, and the thread exits on its
		/// next loop check.
		/// </summary>
		private bool isDevicepolling;

		/// <summary>
		/// The published device snapshot. Null means none has been created or it was torn down;
		/// non-null with a matching instance id selects the refresh path in UpdateDeviceInfo.
		/// </summary>
		private GsmDevice gsmDevice;

		private readonly UssdManager ussdManager;

		private readonly SimManager simManager;

		private readonly SmsManager smsManager;

		/// <summary>
		/// Null whenever no device is active; PollingThread exits and GetDeviceDescription calls
		/// Start again when this is null.
		/// </summary>
		private IRndisDeviceHandler currentRndisDeviceHandler;

		private IRndisSimHandler currentRndisSimHandler;

		private IRndisNetworkHandler currentRndisNetworkHandler;

		private IRndisSmsHandler currentSmsHandler;

		private readonly NetworkManager networkManager;

		/// <summary>
		/// Set from the detector in SetDeviceParam and copied to DeviceGuid only when a new
		/// GsmDevice is created.
		/// </summary>
		private string currentDeviceGuid;

		/// <summary>
		/// Compared with gsmDevice.DeviceInstanceId to tell a refresh from a new device, and passed
		/// to deviceChecker to test presence in Windows.
		/// </summary>
		private string currentDeviceInstanceId;

		/// <summary>
		/// Starts null and is set to empty on teardown; both count as "no token" through
		/// IsNullOrEmpty, so the next secured refresh fetches a new one.
		/// </summary>
		private string securityToken;

		/// <summary>
		/// Runs from Start until the first GsmDevice is created; its elapsed time is only logged.
		/// </summary>
		private Stopwatch stopWatch;

		/// <summary>
		/// Used by ResetDevice and MonitorRestrictedDevice to check whether Windows still lists the
		/// device instance.
		/// </summary>
		private DeviceChecker deviceChecker;

		private string deviceFriendlyName;

		/// <summary>
		/// Serializes UpdateNetwork between the polling thread and the disconnect handler, which
		/// both call it.
		/// </summary>
		private readonly object lockObject;

		/// <summary>
		/// The source of client request events and the sink for the published device object and all
		/// result triggers.
		/// </summary>
		private readonly ISdkHandling tempHandler;

		private DevicesDetector deviceDetector;

		/// <summary>
		/// Reset to false on suspend, so the next Start reads the supported devices again and
		/// subscribes to the detector events again.
		/// </summary>
		private bool IsDeviceDetectorInitialized;

		/// <summary>
		/// Raised both when the detector reports removal and when ResetDevice gives up on the
		/// device.
		/// </summary>
		internal event EventHandler DeviceIsGoneEvent;

		internal string DeviceGuid { get; set; }

		/// <summary>
		/// When true and a GsmDevice exists, both PollingThread and UpdateDeviceInfo skip the
		/// refresh; creating a new GsmDevice sets it back to false.
		/// </summary>
		internal bool DeviceDisabled { get; set; }
		internal bool DeviceSelected { get; set; }
		internal bool SimcardUnlocked { get; set; }

		internal IRndisDeviceHandler DeviceHandler
		{
			get
			{
				return currentRndisDeviceHandler;
			}
		}

		internal IRndisSimHandler SimHandler
		{
			get
			{
				return currentRndisSimHandler;
			}
		}

		internal NetworkManager NetworkManagerInstance
		{
			get
			{
				return networkManager;
			}
		}

		internal IRndisSmsHandler SmsHandler
		{
			get
			{
				return currentSmsHandler;
			}
		}

		/// <summary>
		/// The first caller's handler is kept; on later calls the argument is ignored and the
		/// existing instance is returned.
		/// </summary>
		internal static RndisDeviceManager GetObject(ISdkHandling tempHandler)
		{
            lock (singletonLock)
			{
				if (singleton == null)
				{
					singleton = new RndisDeviceManager(tempHandler);
				}
				return singleton;
			}
		}

		/// <summary>
		/// The four managers must exist before RemoveJalnetiaObject runs, because it calls into
		/// each of them to start them with no device object.
		/// </summary>
		private RndisDeviceManager(ISdkHandling tempHandler)
		{
			deviceDetector = DevicesDetector.getInstance();
			securityToken = null;
			stopWatch = new Stopwatch();
			deviceChecker = new DeviceChecker();
			deviceFriendlyName = string.Empty;
			lockObject = new object();
			this.tempHandler = tempHandler;
			this.tempHandler.DeviceConnectCalled += OnConnectCalled;
			this.tempHandler.DeviceConnectWithApnCalled += OnConnectWithApnCalled;
			this.tempHandler.DeviceConnectWithProfileCalled += OnConnectWithProfileCalled;
			this.tempHandler.DeviceDisconnectCalled += OnDisconnectCalled;
			this.tempHandler.DeviceQueryAvailableNetworksCalled += OnQueryAvailableNetworksCalled;
			this.tempHandler.DeviceSelectOperatorCalled += OnSelectOperatorCalled;
			this.tempHandler.DeviceSetSelectedRadioAccessPreferenceCalled += OnSetSelectedRadioAccessPreferenceCalled;
			this.tempHandler.DeviceSetSoftwareEnabledCalled += OnSetSoftwareEnabledCalled;
			ussdManager = UssdManager.GetObject(this, this.tempHandler);
			simManager = SimManager.GetObject(this, this.tempHandler);
			smsManager = SmsManager.GetObject(this, this.tempHandler);
			networkManager = NetworkManager.GetObject(this, this.tempHandler);
			RemoveJalnetiaObject();
		}

		/// <summary>
		/// Clears the snapshot and tells tempHandler and the managers there is no device. Handlers
		/// and the token are left alone; callers that tear down clear those themselves.
		/// </summary>
		internal void RemoveJalnetiaObject()
		{
			gsmDevice = null;
			tempHandler.DeviceSetObject(null);
			ussdManager.RemoveJalnetiaObject();
			simManager.RemoveJalnetiaObject();
			smsManager.RemoveJalnetiaObject();
			networkManager.RemoveJalnetiaObject();
		}

		/// <summary>
		/// Loads the supported device list, starts the search and subscribes to removal and suspend
		/// events; Start calls it only while the flag is false.
		/// </summary>
		internal void InitializeDeviceDetector()
		{
			if (deviceDetector == null)
			{
				deviceDetector = DevicesDetector.getInstance();
			}
			deviceDetector.ReadSupportedDevices();
			deviceDetector.LookingForDevices();
			deviceDetector.DeviceRemoval += deviceDetector_DeviceRemoval;
			deviceDetector.SuspendModeEvent += deviceDetector_SuspendModeEvent;
			IsDeviceDetectorInitialized = true;
		}

		/// <summary>
		/// Blocks while waiting up to 120 × 500 ms = 60 s for the detector to report a ready
		/// device, then builds a QsDevice from the detector's values. If no valid device is found,
		/// no handlers are built and the final UpdateDeviceInfo does nothing.
		/// </summary>
		internal void Start()
		{
			LogInfo("DeviceManager.Start()");
			stopWatch.Start();
			if (!IsDeviceDetectorInitialized)
			{
				InitializeDeviceDetector();
			}
			for (int i = 0; i < 120; i++)
			{
				if (deviceDetector.DeviceIsReady != 0)
				{
					break;
				}
				Thread.Sleep(500);
			}
			if (deviceDetector.IsValidDevice() != 0)
			{
				QsDevice QsDevice2 = new QsDevice();
				QsDevice2.Model = deviceDetector.GetDeviceName();
				// The comparison ignores case through ToLower. An API name matching neither branch
				// leaves Api at its default, and SetDeviceParam then builds no handlers.
				if (deviceDetector.GetDeviceApi().ToLower().Equals("galvorio"))
				{
					QsDevice2.Api = ApiType.Galvorio;
				}
				else if (deviceDetector.GetDeviceApi().ToLower().Equals("galrotro"))
				{
					QsDevice2.Api = ApiType.Galrotro;
				}
				QsDevice2.ApiUri = deviceDetector.GetDeviceApiUri();
				QsDevice2.Manufacturer = deviceDetector.GetDeviceManufacturer();
				QsDevice2.DeviceId = deviceDetector.GetDeviceInstanceId();
				if (deviceDetector.GetSecurityEnabled() != 0)
				{
					QsDevice2.SecurityEnabled = true;
				}
				else
				{
					QsDevice2.SecurityEnabled = false;
				}
				// The same instance id is passed both inside QsDevice2 and as a separate argument;
				// SetDeviceParam uses the QsDevice copy for the registry lookup.
				SetDeviceParam(QsDevice2, QsDevice2.DeviceId, deviceDetector.GetDeviceGuid(), deviceDetector.GetDeviceIp());
			}
			LogInfo(string.Format("Start(): SearchForSupportedDevices time {0}", stopWatch.Elapsed));
			Thread.Sleep(500);
			// Runs the first refresh on the calling thread, so a detected device is normally
			// created before Start returns.
			UpdateDeviceInfo();
		}

		/// <summary>
		/// The event is raised before RemoveJalnetiaObject runs, so subscribers still find the old
		/// snapshot through GetGsmDevice.
		/// </summary>
		private void deviceDetector_DeviceRemoval(object sender, EventArgs e)
		{
			LogInfo("deviceDetector_DeviceRemoval(): Device is gone !");
			if (this.DeviceIsGoneEvent != null)
			{
				this.DeviceIsGoneEvent(this, EventArgs.Empty);
			}
			RemoveJalnetiaObject();
			securityToken = string.Empty;
			// Clearing the device handler also makes PollingThread exit on its next loop check.
			currentRndisDeviceHandler = null;
			currentRndisNetworkHandler = null;
			currentRndisSimHandler = null;
			networkManager.NetworkHandler = null;
			if (gsmDevice != null)
			{
				gsmDevice.Status = JalnetiaDeviceStatus.NoDevice;
			}
			DeviceSelected = false;
		}

		/// <summary>
		/// Does the same teardown as removal but raises no DeviceIsGoneEvent. It also drops the
		/// detector so that Start initializes it again after resume.
		/// </summary>
		private void deviceDetector_SuspendModeEvent(object sender, EventArgs e)
		{
			LogInfo("deviceDetector_SuspendModeEvent(): Going to suspend mode...");
			RemoveJalnetiaObject();
			securityToken = string.Empty;
			currentRndisDeviceHandler = null;
			currentRndisNetworkHandler = null;
			currentRndisSimHandler = null;
			networkManager.NetworkHandler = null;
			if (gsmDevice != null)
			{
				gsmDevice.Status = JalnetiaDeviceStatus.NoDevice;
			}
			DeviceSelected = false;
			deviceDetector = null;
			IsDeviceDetectorInitialized = false;
		}

		/// <summary>
		/// Only clears the flag; the polling thread stops after its current sleep and refresh. The
		/// return value is always false.
		/// </summary>
		internal bool Stop()
		{
			isDevicepolling = false;
			return isDevicepolling;
		}

		internal GsmDevice GetGsmDevice()
		{
			lock (informationLock)
			{
				return gsmDevice;
			}
		}

		/// <summary>
		/// Starts detection lazily when no handler exists, which can block for up to about a
		/// minute. It returns null if no device could be created.
		/// </summary>
		internal DeviceDescription GetDeviceDescription()
		{
			if (currentRndisDeviceHandler == null)
			{
				Start();
			}
			return GetGsmDevice();
		}

		/// <summary>
		/// Runs the loop on a background thread so it does not keep the process alive. Any
		/// exception while creating or starting the thread is swallowed.
		/// </summary>
		internal void StartDevicePoll(bool continuouslyRun)
		{
			try
			{
				Thread pollingThread = new Thread(PollingThread);
				pollingThread.Name = "RNDIS polling";
				pollingThread.IsBackground = true;
				pollingThread.Start();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Polls every 100 ms until the device handler is cleared or Stop is called. Any exception
		/// ends the thread silently and leaves isDevicepolling as it was.
		/// </summary>
		private void PollingThread()
		{
			try
			{
				isDevicepolling = true;
				while (true)
				{
					if (currentRndisDeviceHandler == null || !isDevicepolling)
					{
						isDevicepolling = false;
						LogInfo("DeviceManager.PollingThread(). Exit from polling...");
						break;
					}
					Thread.Sleep(100);
					// A disabled device is not refreshed, but the loop keeps running so that
					// polling can resume once DeviceDisabled is cleared.
					if (gsmDevice != null && DeviceDisabled)
					{
						LogInfo("DeviceManager.PollingThread(). Skip polling...");
					}
					else
					{
						UpdateDeviceInfo();
					}
				}
			}
			catch
			{
			}
		}

		private void SetDeviceParam(QsDevice curDev, string instanceId, string guid, string ip4AdrHost)
		{
			currentDeviceInstanceId = instanceId;
			GetDeviceFriendlyName(curDev.DeviceId);
			currentDeviceGuid = guid;
			host = ip4AdrHost;
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("http://");
			stringBuilder.Append(host);
			stringBuilder.Append(curDev.ApiUri);
			deviceUrlString = stringBuilder.ToString();
			LogInfo("SetDeviceParam: deviceUrlString = " + deviceUrlString);
			// Each API type gets its own handler set. The network handler is also given to
			// networkManager, which issues network queries through it.
			if (curDev.Api == ApiType.Galvorio)
			{
				currentRndisDeviceHandler = new GalvorioRndisDeviceHandler(deviceUrlString, curDev);
				currentRndisSimHandler = new GalvorioRndisSimHandler(deviceUrlString);
				currentRndisNetworkHandler = new GalvorioNetworkHandler(deviceUrlString);
				networkManager.NetworkHandler = currentRndisNetworkHandler;
				currentSmsHandler = new GalvorioSmsHandler(deviceUrlString);
			}
			else if (curDev.Api == ApiType.Galrotro)
			{
				currentRndisDeviceHandler = new GalrotroDeviceHandler(deviceUrlString, curDev);
				currentRndisSimHandler = new GalrotroQsSimHandler(deviceUrlString);
				currentRndisNetworkHandler = new GalrotroQsNetworkHandler(deviceUrlString);
				networkManager.NetworkHandler = currentRndisNetworkHandler;
				currentSmsHandler = new GalrotroQsSmsHandler(deviceUrlString);
			}
		}

		/// <summary>
		/// Does nothing without a device handler. It reads device data, gets a token if security
		/// needs one, and then refreshes or creates the GsmDevice; any handler exception or loss of
		/// data goes to ResetDevice.
		/// </summary>
		private void UpdateDeviceInfo()
		{
			lock (informationLock)
			{
				GsmDevice newGsmDevice = null;
				if (currentRndisDeviceHandler != null)
				{
					if (gsmDevice != null && DeviceDisabled)
					{
						return;
					}
                    QuickStartDeviceData rndisDeviceInfo;
					try
					{
						rndisDeviceInfo = currentRndisDeviceHandler.GetRndisDeviceInfo();
					}
					catch (Exception ex)
					{
						LogError(string.Format("UpdateDeviceInfo(). {0}", ex.Message));
						ResetDevice();
						return;
					}
					// No device known yet and no data from the API: wait for a later poll.
					if (gsmDevice == null && rndisDeviceInfo == null)
					{
						return;
					}
					// A known device that stops answering is handed to ResetDevice to retry or
					// tear down.
					if (gsmDevice != null && rndisDeviceInfo == null)
					{
						ResetDevice();
						return;
					}
					// Makes up to 10 attempts; each one may call ResetDevice if the handler
					// throws. Without a token, the refresh stops here and the next poll tries
					// again.
					if (rndisDeviceInfo != null && rndisDeviceInfo.SecurityEnabled && string.IsNullOrEmpty(securityToken))
					{
						for (int i = 0; i < 10; i++)
						{
							LogInfo(string.Format("RndisDeviceManager.UpdateDeviceInfo(). Trying to get a security token {0}", i));
							securityToken = GetSecurityToken(rndisDeviceInfo.IMEI);
							if (!string.IsNullOrEmpty(securityToken))
							{
								break;
							}
						}
						if (string.IsNullOrEmpty(securityToken))
						{
							LogError("RndisDeviceManager.UpdateDeviceInfo(). We have got no token !");
							return;
						}
						// The token goes to the device, SIM and SMS handlers; the network handler
						// is not given one here.
						currentRndisDeviceHandler.Token = securityToken;
						currentRndisSimHandler.Token = securityToken;
						currentSmsHandler.Token = securityToken;
					}
					// Same instance as the published device: refresh only. Events are read only
					// while the device is Online.
					if (gsmDevice != null && gsmDevice.DeviceInstanceId != null && currentDeviceInstanceId.Equals(gsmDevice.DeviceInstanceId))
					{
						UpdateInfo(false);
						if (gsmDevice.Status == JalnetiaDeviceStatus.Online)
						{
							List<QsNewsEvent> newEvents;
							try
							{
								newEvents = currentRndisDeviceHandler.QueryNewEvent();
							}
							catch
							{
								ResetDevice();
								return;
							}
							// SMS and USSD events are routed to their managers; any other event
							// value is ignored.
							if (newEvents != null && newEvents.Capacity != 0)
							{
                                foreach (QsNewsEvent item in newEvents)
								{
                                    QsNewsEvent qsNewsEvent = item;
									switch (qsNewsEvent)
									{
                                        case QsNewsEvent.NewSmsArrived:
                                            LogInfo("RndisDeviceManager.UpdateDeviceInfo(). A new SMS is available !");
                                            smsManager.NewSmsArrival();
                                            break;
                                        case QsNewsEvent.UssdResponseArrived:
                                            ussdManager.ProcessUssdResponse();
                                            break;
									}
								}
							}
						}
						return;
					}
					// Creation path, reached the first time or when the instance id changed.
					stopWatch.Stop();
					LogInfo(string.Format("DeviceManager.UpdateDeviceInfo(). Device detected time {0}", stopWatch.Elapsed));
					newGsmDevice = new GsmDevice();
					newGsmDevice.DeviceInstanceId = currentDeviceInstanceId;
					newGsmDevice.FriendlyName = deviceFriendlyName;
					newGsmDevice.Imei = rndisDeviceInfo.IMEI;
					newGsmDevice.Manufacturer = rndisDeviceInfo.Manufacturer;
					newGsmDevice.Model = rndisDeviceInfo.Model;
					newGsmDevice.ConnectivityType = JalnetiaDeviceConnectivity.RNDIS;
					newGsmDevice.FirmwareVersion = rndisDeviceInfo.SoftwareVersion;
					newGsmDevice.SupportedRadioAccessPreferences = rndisDeviceInfo.SupportedRadioAccessPreference;
					newGsmDevice.SelectedRadioAccessPreference = rndisDeviceInfo.SelectedRndisRadioAccessPreference;
					newGsmDevice.Status = JalnetiaDeviceStatus.Online;
					newGsmDevice.NetworkRegistrationStatus = JalnetiaNetworkRegistrationStatus.Unknown;
					DeviceGuid = currentDeviceGuid;
					DeviceDisabled = false;
					// The device is published before the USSD manager is attached and the SIM is
					// polled, so those managers can already see it.
					gsmDevice = newGsmDevice;
					tempHandler.DeviceSetObject(gsmDevice);
					ussdManager.AddJalnetiaObject();
					// Waits for a SIM for up to 20 × 100 ms = 2 s. Without one the device is still
					// kept, and the network and SMS updates are skipped until a SIM appears.
					for (int j = 0; j < 20; j++)
					{
						simManager.UpdateSim();
						if (simManager.MySim != null)
						{
							break;
						}
						Thread.Sleep(100);
					}
					if (simManager.MySim == null)
					{
						LogInfo("JalnetiaGsmDevice.CTOR Device created but we have no SIM.");
					}
					// Passing true sets the initial state without firing SIM, network or
					// registration change triggers.
					UpdateInfo(true);
					SetAvailableProfiles();
					string deviceString = GetDeviceString(gsmDevice);
					LogInfo(string.Format("RndisDeviceManager.UpdateDeviceInfo(). A new device is created ! {0}", deviceString));
				}
			}
		}

		/// <summary>
		/// Reads the device's profile list, converts each entry, and publishes profiles and
		/// triggers only when something differs from the current snapshot. A handler exception goes
		/// to ResetDevice instead.
		/// </summary>
		private void SetAvailableProfiles()
		{
			if (gsmDevice == null)
			{
				return;
			}
			Profile profile = null;
			List<Profile> list = new List<Profile>();
            List<QsProfile> qsProfilesInfo = null;
			try
			{
				qsProfilesInfo = currentRndisDeviceHandler.QueryProfiles();
			}
			catch
			{
				ResetDevice();
				return;
			}
			if (qsProfilesInfo != null)
			{
                foreach (QsProfile qsProfile in qsProfilesInfo)
				{
					if (qsProfile != null)
					{
						Profile profile2 = new Profile();
						profile2.Apn = qsProfile.APN;
						profile2.User = qsProfile.UserName;
						profile2.Password = qsProfile.Password;
						profile2.Security = GetSecurity(qsProfile.Authentication);
						// An address that does not parse is left unset on the profile instead of
						// dropping the profile.
						try
						{
							profile2.IpAddress = IPAddress.Parse(qsProfile.IpAddress);
						}
						catch
						{
						}
						try
						{
							profile2.Dns1 = IPAddress.Parse(qsProfile.PrimaryDNS);
						}
						catch
						{
						}
						try
						{
							profile2.Dns2 = IPAddress.Parse(qsProfile.SecondaryDNS);
						}
						catch
						{
						}
						// If several entries are marked current, the last one is used.
						if (qsProfile.IsCurrent == IsCurrent.Current)
						{
							profile = profile2;
						}
						list.Add(profile2);
					}
				}
			}

			// A change is noted if there is no stored current profile, if a reported current
			// profile differs from the stored one, or if the lists differ. For example, a stored
			// current A, no entry reported as current and an equal list leaves A in place.
			bool flag = gsmDevice.CurrentProfile == null;
			if ((profile != null) & !flag && !CommonFunctions.AreEqual(gsmDevice.CurrentProfile, profile))
			{
				flag = true;
			}
			if (!flag && !CommonFunctions.AreEqual(gsmDevice.AvailableProfiles, list))
			{
				flag = true;
			}
			if (flag)
			{
				// The existing list object is refilled in place, then both triggers fire,
				// available profiles before the current one.
				gsmDevice.AvailableProfiles.Clear();
				gsmDevice.AvailableProfiles.AddRange(list);
				gsmDevice.CurrentProfile = profile;
				tempHandler.DeviceSetObject(gsmDevice);
				tempHandler.ProfilesTriggerOnAvailable();
				tempHandler.ProfilesTriggerOnCurrent();
			}
		}

		/// <summary>
		/// PAP maps to Pap and CHAP to Chap; every other mode maps to None.
		/// </summary>
		private JalnetiaSecurity GetSecurity(QuickStartAuthenticationMode auth)
		{
			JalnetiaSecurity jalnetiaSecurity = JalnetiaSecurity.None;
			QuickStartAuthenticationMode quickStartAuthenticationMode = auth;
			switch (quickStartAuthenticationMode)
			{
				case QuickStartAuthenticationMode.PAP:
					jalnetiaSecurity |= JalnetiaSecurity.Pap;
					break;

				case QuickStartAuthenticationMode.CHAP:
					jalnetiaSecurity |= JalnetiaSecurity.Chap;
					break;
			}
			return jalnetiaSecurity;
		}

		/// <summary>
		/// Despite the name, it matches a value name of the key, ignoring case. It returns null
		/// when the key is null, has no values, or lacks the name. A value that is not a string
		/// throws on the cast, which is logged, and the search continues.
		/// </summary>
		private string GetSubKeyValue(string regSubKeyName, RegistryKey regKey)
		{
			string text = "GetSubKeyValue: ";
			LogVerbose(text + "enter => ");
			if (regKey == null)
			{
				LogVerbose(text + "exit => error: RegKey = null");
				return null;
			}
			if (regKey.ValueCount < 1)
			{
				LogVerbose(text + "exit => SubKeyCount = 0");
				return null;
			}
			LogVerbose(text + "input => RegKey=" + regKey + "; RegSubKey=" + regSubKeyName);
			string[] valueNames = regKey.GetValueNames();
			string text2 = null;
			foreach (string text3 in valueNames)
			{
				try
				{
					if (text3.Equals(regSubKeyName, StringComparison.OrdinalIgnoreCase))
					{
						text2 = (string)regKey.GetValue(regSubKeyName);
						LogVerbose(string.Format(text + "exit => success: {0} = {1}", text3, text2));
						return text2;
					}
				}
				catch (Exception ex)
				{
					LogError(text + ex);
				}
			}
			LogVerbose(string.Format(text + "exit => RegSubKey = {0} not found", regSubKeyName));
			return text2;
		}

		/// <summary>
		/// Iterates the instance subkeys under Enum\deviceId; a later subkey's DeviceDesc
		/// overwrites an earlier one. A subkey without DeviceDesc leaves an empty name and ends the
		/// search.
		/// </summary>
		private void GetDeviceFriendlyName(string deviceId)
		{
			RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("System\\CurrentControlSet\\Enum\\" + deviceId);
			string[] subKeyNames = registryKey.GetSubKeyNames();
			string[] array = subKeyNames;
			foreach (string text in array)
			{
				try
				{
					RegistryKey regKey = registryKey.OpenSubKey(text);
					if (regKey == null)
					{
						continue;
					}
					deviceFriendlyName = GetSubKeyValue("DeviceDesc", regKey);
					if (deviceFriendlyName == null)
					{
						deviceFriendlyName = string.Empty;
						break;
					}
					// Keeps only the text after the last ';'. For example, "a;b;Name" becomes
					// "b;Name" and then "Name".
					while (true)
					{
						int num;
						if ((num = deviceFriendlyName.IndexOf(";") + 1) == 0)
						{
							break;
						}
						deviceFriendlyName = deviceFriendlyName.Substring(num);
					}
				}
				catch (Exception ex)
				{
					LogInfo(ex.Message);
				}
			}
		}

		/// <summary>
		/// The handler's string supplies two 8-byte values from its first 32 hex characters:
		/// characters 0–15 become the key and 16–31 the IV. The argument's ASCII bytes, zero-padded
		/// to 24, are passed to Security.Decrypt. Any failure yields null, so the caller can retry.
		/// </summary>
		private string GetSecurityToken(string privateKey)
		{
			try
			{
				string text;
				try
				{
					text = currentRndisDeviceHandler.GetSecurityToken();
				}
				catch
				{
					ResetDevice();
					return null;
				}
				string s = text.Substring(0, 16);
				string s2 = text.Substring(16, 16);
				ASCIIEncoding aSCIIEncoding = new ASCIIEncoding();
				byte[] key = ConvertToByteArray(s, 8);
				byte[] myIV = ConvertToByteArray(s2, 8);
				byte[] array = aSCIIEncoding.GetBytes(privateKey);
				byte[] arr = FillArr(array);
				string text2 = Security.Decrypt(myIV, key, arr);
				LogInfo("GetSecurityToken(): Security token was decrypted successfuly.");
				return text2;
			}
			catch (Exception ex)
			{
				LogError(ex.ToString());
				return null;
			}
		}

		/// <summary>
		/// Always parses the first 16 characters as eight two-digit hex pairs, e.g. "0aff…" gives
		/// 0x0A then 0xFF. Non-hex text throws FormatException, which GetSecurityToken catches.
		/// </summary>
		public static byte[] ConvertToByteArray(string str, int length)
		{
			byte[] array = new byte[length];
			int num = 0;
			for (int i = 0; i < 16; i += 2)
			{
				string hexString = str.Substring(i, 2);
				byte b = byte.Parse(hexString, NumberStyles.HexNumber);
				array[num] = b;
				num++;
			}
			return array;
		}

		/// <summary>
		/// Copies into a zero-filled 24-byte array, so a 15-byte input leaves bytes 15–23 as zero.
		/// Input longer than 24 bytes throws, which GetSecurityToken catches.
		/// </summary>
		private byte[] FillArr(byte[] inArr)
		{
			byte[] array = new byte[24];
			for (int i = 0; i < inArr.Length; i++)
			{
				array[i] = inArr[i];
			}
			return array;
		}

		/// <summary>
		/// Acts only on an Online device. It retries the API 60 × 300 ms ≈ 18 s and returns as soon
		/// as data arrives or Windows no longer lists the instance; that early return is not a
		/// teardown.
		/// </summary>
		private void ResetDevice()
		{
			if (gsmDevice == null || gsmDevice.Status != JalnetiaDeviceStatus.Online)
			{
				return;
			}
			bool flag = false;
            QuickStartDeviceData rndisDeviceInfo = null;
			if (currentRndisDeviceHandler != null)
			{
				for (int i = 0; i < 60; i++)
				{
					if (!deviceChecker.IsDeviceIn(currentDeviceInstanceId) || gsmDevice == null)
					{
						return;
					}
					try
					{
						rndisDeviceInfo = currentRndisDeviceHandler.GetRndisDeviceInfo();
						if (rndisDeviceInfo != null)
						{
							return;
						}
					}
					catch (Exception)
					{
					}
					Thread.Sleep(300);
				}
				// Present in Windows but not answering: mark it Offline, publish and notify, then
				// block in MonitorRestrictedDevice until it answers again or leaves.
				if (deviceChecker.IsDeviceIn(currentDeviceInstanceId))
				{
					if (gsmDevice == null)
					{
						return;
					}
					LogInfo("ResetDevice(): Device isn't accessible through API but is still present  in Windows!");
					JalnetiaDeviceStatus status = JalnetiaDeviceStatus.Offline;
					if (gsmDevice.Status != status)
					{
						gsmDevice.Status = status;
						tempHandler.DeviceSetObject(gsmDevice);
						LogVerbose("JalnetiaGsmDevice.UpdateStatus(). IJalnetiaDevice.OnStatusChange()");
						tempHandler.DeviceTriggerOnStatusChange();
					}
					flag = MonitorRestrictedDevice();
					if (flag)
					{
						return;
					}
				}
			}
			// Full teardown: no snapshot, no token, no handlers and polling stopped, then
			// DeviceIsGoneEvent.
			RemoveJalnetiaObject();
			securityToken = string.Empty;
			currentRndisDeviceHandler = null;
			currentRndisNetworkHandler = null;
			currentRndisSimHandler = null;
			networkManager.NetworkHandler = null;
			Stop();
			LogInfo("ResetDevice(): Device is gone !");
			if (this.DeviceIsGoneEvent != null)
			{
				this.DeviceIsGoneEvent(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Polls every 500 ms with no limit. It returns true once the API answers, after restoring
		/// Online and publishing without a status trigger, and false once the device leaves
		/// Windows.
		/// </summary>
		private bool MonitorRestrictedDevice()
		{
            QuickStartDeviceData rndisDeviceInfo = null;
			while (true)
			{
				try
				{
					rndisDeviceInfo = currentRndisDeviceHandler.GetRndisDeviceInfo();
				}
				catch
				{
				}
				if (rndisDeviceInfo != null)
				{
					gsmDevice.Status = JalnetiaDeviceStatus.Online;
					tempHandler.DeviceSetObject(gsmDevice);
					return true;
				}
				if (!deviceChecker.IsDeviceIn(currentDeviceInstanceId))
				{
					break;
				}
				Thread.Sleep(500);
			}
			return false;
		}

		/// <summary>
		/// Updates the SIM first. Network and SMS follow only when a SIM exists and its
		/// accessibility has been reported. gsmDevice is re-read after each step instead of relying
		/// on the first check.
		/// </summary>
		private void UpdateInfo(bool initialUpdate)
		{
			if (gsmDevice == null)
			{
				return;
			}
			bool flag = simManager.UpdateSim();
			// Change triggers are fired only for updates after creation; on the first update the
			// values become part of the new device.
			if (flag && !initialUpdate)
			{
				tempHandler.DeviceTriggerOnSim();
			}
			if (!(simManager.MySim == null))
			{
				if (!simManager.SimAccessibleReported)
				{
					return;
				}
				if (gsmDevice == null)
				{
					return;
				}
				UpdateNetwork(initialUpdate);
				if (gsmDevice == null)
				{
					return;
				}
				smsManager.UpdateSmsHandler();
			}
		}

		/// <summary>
		/// Runs under lockObject. It fires the network trigger if the manager reports a change,
		/// then copies a changed registration status to the snapshot and publishes it; the trigger
		/// is again suppressed on the first update.
		/// </summary>
		private void UpdateNetwork(bool initialUpdate)
		{
			if (gsmDevice == null)
			{
				return;
			}
			lock (lockObject)
			{
				bool flag = NetworkManagerInstance.UpdateNetworkInfo();
				if (flag && !initialUpdate)
				{
					tempHandler.DeviceTriggerOnNetwork();
				}
				bool networkExists = NetworkManagerInstance.NetworkExists;
				if (!networkExists)
				{
					return;
				}
				JalnetiaNetworkRegistrationStatus networkRegistrationStatus = NetworkManagerInstance.NetworkRegistrationStatus;
				if (gsmDevice.NetworkRegistrationStatus != networkRegistrationStatus)
				{
					LogInfo("JalnetiaGsmDevice.NetworkRegistrationStatus changed " + gsmDevice.NetworkRegistrationStatus + " ==> " + networkRegistrationStatus);
					gsmDevice.NetworkRegistrationStatus = networkRegistrationStatus;
					tempHandler.DeviceSetObject(gsmDevice);
					if (!initialUpdate)
					{
						tempHandler.DeviceTriggerOnNetworkRegistrationStatus();
					}
				}
			}
		}

		/// <summary>
		/// Connect with no APN and no profile, so the device's current selection is used.
		/// </summary>
		private void OnConnectCalled(object state)
		{
			InternalConnect(null, null, state);
		}

		private void OnConnectWithApnCalled(string apn, object state)
		{
			InternalConnect(apn, null, state);
		}

		private void OnConnectWithProfileCalled(IJalnetiaProfile profile, object state)
		{
			InternalConnect(null, profile, state);
		}

		/// <summary>
		/// An APN takes priority over a profile when choosing what to select before connecting.
		/// Exactly one OnConnect callback is sent: NoError after the wait, UnableToConnect if the
		/// operation is refused, or UnspecifiedError on an exception.
		/// </summary>
		private void InternalConnect(string currentApn, IJalnetiaProfile currentProfile, object state)
		{
			if (currentApn != null)
			{
				LogInfo("Connecting to APN " + currentApn);
				DeviceHandler.SelectProfile(currentApn, null);
			}
			else if (currentProfile != null)
			{
				LogInfo("Connecting to profile. Apn - " + currentProfile.Apn);
				DeviceHandler.SelectProfile(null, currentProfile);
			}
			else
			{
				LogInfo("Connecting without parameter.");
			}
			JalnetiaError theError = JalnetiaError.NoError;
			try
			{
				if (DeviceHandler.ExecuteDeviceOperation(DeviceOperation.Connect))
				{
					DeviceHandler.WaitingForResultExecutingOperation(DeviceOperation.Connect);
					LogInfo("JalnetiaGsmDevice.Connect() was successfull");
					theError = JalnetiaError.NoError;
				}
				else
				{
					LogError("JalnetiaGsmDevice.Connect() was not successfull");
					theError = JalnetiaError.UnableToConnect;
				}
				tempHandler.DeviceTriggerOnConnect(state, theError);
			}
			catch (Exception ex)
			{
				LogError(ex.ToString());
				tempHandler.DeviceTriggerOnConnect(state, JalnetiaError.UnspecifiedError);
			}
		}

		/// <summary>
		/// Does not start until the snapshot's status is no longer Offline. The triggered flag
		/// keeps an exception in the later network wait from sending a second OnDisconnect
		/// callback.
		/// </summary>
		private void OnDisconnectCalled(object state)
		{
			do
			{
			}
			while (gsmDevice.Status == JalnetiaDeviceStatus.Offline);
			JalnetiaError theError = JalnetiaError.NoError;
			bool triggered = false;
			try
			{
				if (DeviceHandler.ExecuteDeviceOperation(DeviceOperation.Disconnect))
				{
					DeviceHandler.WaitingForResultExecutingOperation(DeviceOperation.Disconnect);
					LogInfo("JalnetiaGsmDevice.Disconnect() was successfull");
					theError = JalnetiaError.NoError;
				}
				else
				{
					LogError("JalnetiaGsmDevice.Disconnect() was not successfull");
					theError = JalnetiaError.UnableToDisconnect;
				}
				tempHandler.DeviceTriggerOnDisconnect(state, theError);
				triggered = true;

                // After reporting, the network is refreshed until the manager reports
                // Disconnected, so later state reads reflect the disconnect.
                while (true)
				{
					JalnetiaConnectionState networkState = NetworkManagerInstance.NetworkState;
					if (networkState == JalnetiaConnectionState.Disconnected)
					{
						break;
					}
					UpdateNetwork(false);
				}
			}
			catch (Exception ex)
			{
				LogError(ex.ToString());
				if (!triggered)
				{
					tempHandler.DeviceTriggerOnDisconnect(state, JalnetiaError.UnspecifiedError);
				}
			}
		}

		/// <summary>
		/// A null list is still passed to tempHandler but reported as UnspecifiedError; an
		/// exception clears the descriptions and reports the same error.
		/// </summary>
		private void OnQueryAvailableNetworksCalled(object state)
		{
			JalnetiaError theError = JalnetiaError.NoError;
			try
			{
				List<NetworkDescription> list = NetworkManagerInstance.GetAvailableNetworks();
				theError = ((list == null) ? JalnetiaError.UnspecifiedError : JalnetiaError.NoError);
				tempHandler.NetworkSetDescriptions(list);
				tempHandler.DeviceTriggerOnQueryAvailableNetworks(state, theError);
			}
			catch (Exception ex)
			{
				LogError(ex.ToString());
				theError = JalnetiaError.UnspecifiedError;
				tempHandler.NetworkSetDescriptions(null);
				tempHandler.DeviceTriggerOnQueryAvailableNetworks(state, theError);
			}
		}

		/// <summary>
		/// Operator selection always reports NotImplemented, whatever the arguments.
		/// </summary>
		private void OnSelectOperatorCalled(JalnetiaOperatorSelectionMode mode, string plmn, JalnetiaOperatorRadioAccessPreference ratPreference, object state)
		{
			tempHandler.DeviceTriggerOnSelectOperator(state, JalnetiaError.NotImplemented);
		}

		/// <summary>
		/// Gsm, Edge, Gprs, Umts and Lte map to "1" through "5"; any other value sends "Auto". The
		/// second argument is always "Automatic". Only on success is the new preference stored and
		/// published.
		/// </summary>
		private void OnSetSelectedRadioAccessPreferenceCalled(JalnetiaRadioAccessPreference currentRap, object state)
		{
			JalnetiaError jalnetiaError = JalnetiaError.NoError;
			try
			{
				string text = string.Empty;
				JalnetiaRadioAccessPreference jalnetiaRadioAccessPreference = currentRap;
				switch (jalnetiaRadioAccessPreference)
				{
					case JalnetiaRadioAccessPreference.Gsm:
						text = "1";
						break;

					case JalnetiaRadioAccessPreference.Edge:
						text = "2";
						break;

					case JalnetiaRadioAccessPreference.Gprs:
						text = "3";
						break;

					case JalnetiaRadioAccessPreference.Umts:
						text = "4";
						break;

					case JalnetiaRadioAccessPreference.Lte:
						text = "5";
						break;

					default:
						text = "Auto";
						break;
				}
				if (DeviceHandler.SetNetwork(text, "Automatic"))
				{
					LogInfo("JalnetiaGsmDevice.SetSelectedRadioAccessPreference() successfully set to " + currentRap);
					jalnetiaError = JalnetiaError.NoError;
					gsmDevice.SelectedRadioAccessPreference = currentRap;
					tempHandler.DeviceSetObject(gsmDevice);
				}
				else
				{
					LogError("JalnetiaGsmDevice.SetSelectedRadioAccessPreference() fault !");
					jalnetiaError = JalnetiaError.UnspecifiedError;
				}
				tempHandler.DeviceTriggerOnSelectedRadioAccessPreference(state, jalnetiaError);
			}
			catch (Exception ex)
			{
				LogError(ex.ToString());
				tempHandler.DeviceTriggerOnSelectedRadioAccessPreference(state, JalnetiaError.UnspecifiedError);
			}
		}

		/// <summary>
		/// Always reports NotImplemented; the catch sends UnspecifiedError only if that first
		/// trigger throws.
		/// </summary>
		private void OnSetSoftwareEnabledCalled(bool enable, object state)
		{
			try
			{
				tempHandler.DeviceTriggerOnSetSoftwareEnabled(state, JalnetiaError.NotImplemented);
			}
			catch (Exception ex)
			{
				LogError(ex.ToString());
				tempHandler.DeviceTriggerOnSetSoftwareEnabled(state, JalnetiaError.UnspecifiedError);
			}
		}

		/// <summary>
		/// Produces one log line, e.g. "FriendlyName=X;DeviceInstanceId=Y;Manufacturer=Z;Model=W"
		/// followed by a newline.
		/// </summary>
		private string GetDeviceString(GsmDevice device)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendFormat("FriendlyName={0};", device.FriendlyName);
			stringBuilder.AppendFormat("DeviceInstanceId={0};", device.DeviceInstanceId);
			stringBuilder.AppendFormat("Manufacturer={0};", device.Manufacturer);
			stringBuilder.AppendFormat("Model={0}", device.Model);
			stringBuilder.AppendLine();
			return stringBuilder.ToString();
		}

		private static void LogError(string message)
		{
			Log(TraceLevel.Error, message);
		}

		private static void LogWarning(string message)
		{
			Log(TraceLevel.Warning, message);
		}

		public static void LogInfo(string message)
		{
			Log(TraceLevel.Info, message);
		}

		private static void LogVerbose(string message)
		{
			Log(TraceLevel.Verbose, message);
		}

		/// <summary>
		/// Every message from this class goes to Logger with the "DeviceManager." prefix at the
		/// given level.
		/// </summary>
		private static void Log(TraceLevel level, string message)
		{
			Logger.Log(level, string.Format("DeviceManager.{0}", message));
		}
	}
}
