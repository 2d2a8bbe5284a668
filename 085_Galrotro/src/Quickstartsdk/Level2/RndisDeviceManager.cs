/*
 * Finds one attached RNDIS modem, builds HTTP handlers for it and keeps a GsmDevice object in step
 * with it for the SDK handler this instance was created with. Start waits for the DevicesDetector,
 * then SetDeviceParam picks the device, SIM, network and SMS handlers from the reported API kind.
 * UpdateDeviceInfo runs once from Start and then on every polling tick; it either builds the
 * GsmDevice or refreshes SIM, network, SMS and device news. Requests arriving through the
 * ISdkHandling events run on the current handlers and answer through the handler's trigger
 * methods. ResetDevice and the detector's removal and suspend events clear the handlers and the
 * published object, which also ends the polling thread.
 */
namespace Quickstartsdk.Level2
{
	using System;
	using System.Diagnostics;
	using System.Globalization;
	using System.Net;
	using System.Text;
	using System.Threading;
	using System.Collections.Generic;
	using System.Net.NetworkInformation;

	using Microsoft.Win32;

	using QuickstartsdkWin32Helper;

	using CommonObjects.Level0;

	using Quickstartsdk.Level0;
	using Quickstartsdk.Level1.Galvorio;
	using Quickstartsdk.Level1.Galrotro;

	using Galrotro.Jalnetia.Contracts;

	/// <summary>
	/// The class handles most of the functionality of a RNDIS device. 
	/// All Jalnetia APIs which are managed by RNDIS device will be managed through this class
	/// </summary>
	internal class RndisDeviceManager
	{
		#region CONSTANTS

		/// <summary>
		/// Pause in milliseconds between polling steps. UpdateDeviceInfo and UpdateInfo also sleep
		/// this long between device requests, so one polling tick lasts several multiples of it.
		/// </summary>
		private const int pollingSleepTime = 200;

		#endregion

		#region Fields

		#region STATIC FIELDS

		private const string NetworkKeyString = @"System\CurrentControlSet\Control\Network";

		private const string EnumUsbDeviceKey = @"System\CurrentControlSet\Enum\";

		private static readonly object singletonLock = new object();

		/// <summary>
		/// The only instance. The first GetObject call creates it and nothing replaces it, so later
		/// callers get it whatever handler they pass.
		/// </summary>
		private static RndisDeviceManager singleton = null;

		#endregion

		#region NON-STATIC FIELDS

		/// <summary>
		/// Held for a whole UpdateDeviceInfo pass and by GetGsmDevice, so a reader waits until an
		/// update pass has finished.
		/// </summary>
		private readonly object informationLock = new object();

		private string host;

		private string deviceUrlString;

		/// <summary>
		/// PollingThread sets this on entry and clears it on exit; Stop clears it to end the loop.
		/// </summary>
		private bool isDevicepolling;

		private GsmDevice gsmDevice = null;

		// Managers  
		private readonly UssdManager ussdManager;

		private readonly SimManager simManager;

		private readonly SmsManager smsManager;

		// Handlers
		private IRndisDeviceHandler currentRndisDeviceHandler = null;

		private IRndisSimHandler currentRndisSimHandler = null;

		private IRndisNetworkHandler currentRndisNetworkHandler = null;

		private IRndisSmsHandler currentSmsHandler = null;

		// Network Manager
		private readonly NetworkManager networkManager;

		/// <summary>
		/// Instance id of the device the handlers were built for. UpdateDeviceInfo compares it with
		/// the GsmDevice's id to decide between refreshing the device and rebuilding it.
		/// </summary>
		private string currentDeviceGuid = null;
		private string currentDeviceInstanceId = null;

		/// <summary>
		/// Decrypted token handed to the device, SIM and SMS handlers. While it is null or empty
		/// and the device asks for security, UpdateDeviceInfo fetches it again before doing
		/// anything else.
		/// </summary>
		private string securityToken = null;
		private Stopwatch stopWatch = new Stopwatch();
		/// <summary>
		/// Asks Windows whether the device instance is still present; ResetDevice and
		/// MonitorRestrictedDevice use it to tell a silent device from a removed one.
		/// </summary>
		private DeviceChecker deviceChecker = new DeviceChecker();
		private string deviceFriendlyName = string.Empty;

		/// <summary>
		/// Serialises UpdateNetwork between the polling thread and the wait loop in
		/// OnDisconnectCalled.
		/// </summary>
		private readonly object lockObject = new object();

		private readonly ISdkHandling tempHandler;

		private DevicesDetector deviceDetector = DevicesDetector.getInstance();

		/// <summary>
		/// Set by InitializeDeviceDetector and cleared on suspend, so the next Start fetches the
		/// detector and subscribes to it again.
		/// </summary>
		private Boolean IsDeviceDetectorInitialized;

		#endregion

		#endregion

		#region Events

		/// <summary>
		/// Raised on removal before the handlers are cleared, and by ResetDevice after they are
		/// cleared.
		/// </summary>
		internal event EventHandler DeviceIsGoneEvent;

		#endregion

		#region Properties
		internal string DeviceGuid { get; set; }

		/// <summary>
		/// When true and a device is already built, the polling loop and UpdateDeviceInfo skip
		/// every device request. Building a new GsmDevice sets it back to false.
		/// </summary>
		internal bool DeviceDisabled { get; set; }

		internal bool DeviceSelected { get; set; }

		internal bool SimcardUnlocked { get; set; }
		
		internal IRndisDeviceHandler DeviceHandler
		{
			get
			{
				return this.currentRndisDeviceHandler;
			}
		}
		
		internal IRndisSimHandler SimHandler
		{
			get
			{
				return this.currentRndisSimHandler;
			}
		}

		internal NetworkManager NetworkManagerInstance
		{
			get
			{
				return this.networkManager;
			}
		}

		internal IRndisSmsHandler SmsHandler
		{
			get
			{
				return this.currentSmsHandler;
			}
		}

		#endregion

		#region PUBLIC METHODS

		#region Singltone

		/// <summary>
		/// The lock makes concurrent first calls create a single instance. The handler passed is
		/// used only by the call that creates it.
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
		/// Subscribes to every device request event of the handler and gets the four managers, each
		/// given this instance. It then clears any published device object; that call runs last
		/// because it needs all four managers.
		/// </summary>
		private RndisDeviceManager(ISdkHandling tempHandler)
		{
			this.tempHandler = tempHandler;
			this.tempHandler.DeviceConnectCalled += this.OnConnectCalled;
			this.tempHandler.DeviceConnectWithApnCalled += this.OnConnectWithApnCalled;
			this.tempHandler.DeviceConnectWithProfileCalled += this.OnConnectWithProfileCalled;
			this.tempHandler.DeviceDisconnectCalled += this.OnDisconnectCalled;
			this.tempHandler.DeviceQueryAvailableNetworksCalled += this.OnQueryAvailableNetworksCalled;
			this.tempHandler.DeviceSelectOperatorCalled += this.OnSelectOperatorCalled;
			this.tempHandler.DeviceSetSelectedRadioAccessPreferenceCalled += this.OnSetSelectedRadioAccessPreferenceCalled;
			this.tempHandler.DeviceSetSoftwareEnabledCalled += this.OnSetSoftwareEnabledCalled;

			this.ussdManager = UssdManager.GetObject(this, this.tempHandler);
			this.simManager = SimManager.GetObject(this, this.tempHandler);
			this.smsManager = SmsManager.GetObject(this, this.tempHandler);
			this.networkManager = NetworkManager.GetObject(this, this.tempHandler);

			this.RemoveJalnetiaObject();
		}

		#endregion

		
		#endregion

		#region INTERNAL METHODS

		/// <summary>
		/// Drops the GsmDevice, publishes null to the handler and lets each manager drop its own
		/// object. The device handlers stay, so polling continues until they are cleared too.
		/// </summary>
		internal void RemoveJalnetiaObject()
		{
			this.gsmDevice = null;
			this.tempHandler.DeviceSetObject(null);
			this.ussdManager.RemoveJalnetiaObject();
			this.simManager.RemoveJalnetiaObject();
			this.smsManager.RemoveJalnetiaObject();
			this.networkManager.RemoveJalnetiaObject();
		}

		/// <summary>
		/// Reuses the detector, or fetches it again after a suspend cleared it, starts its device
		/// search and subscribes to removal and suspend. Each call adds both handlers again; Start
		/// calls it only while IsDeviceDetectorInitialized is false.
		/// </summary>
		internal void InitializeDeviceDetector()
		{
			if (deviceDetector == null)
			{
				deviceDetector = DevicesDetector.getInstance();
			}

			deviceDetector.LookingForDevices(1);
			deviceDetector.DeviceRemoval += new EventHandler(deviceDetector_DeviceRemoval);
			deviceDetector.SuspendModeEvent += new EventHandler(deviceDetector_SuspendModeEvent);
			this.IsDeviceDetectorInitialized = true;
		}

		/// <summary>
		/// Builds handlers for whatever device the detector reports, then runs one UpdateDeviceInfo
		/// pass, which creates the GsmDevice if the device answers. The stopwatch started here is
		/// stopped when the device object is built, and the elapsed detection time is logged.
		/// </summary>
		internal void Start(bool forceDeviceRescan)
		{
			LogInfo("DeviceManager.Start()");
			this.stopWatch.Start();
			if (!IsDeviceDetectorInitialized)
			{
				this.InitializeDeviceDetector();
			}

			// waiting for device initialization
			for (int i = 0; i < 30; i++)
			{
				// Waits up to 30 × 500 ms = 15 s for the detector to report a ready device and
				// carries on either way; IsValidDevice then decides whether anything gets set up.
				if (deviceDetector.DeviceIsReady != 0)
				{
					break;
				}

				Thread.Sleep(500);
			}
			if (deviceDetector.IsValidDevice() != 0)
			{
				QsDevice qsDev = new QsDevice();

				qsDev.Model = deviceDetector.GetDeviceName();

				// The API kind is compared ignoring case; any other string leaves Api unassigned
				// here.
				if (deviceDetector.GetDeviceApi().ToLower().Equals("galvorio"))
				{
					qsDev.Api = ApiType.Galvorio;
				}
				else if (deviceDetector.GetDeviceApi().ToLower().Equals("galrotro"))
				{
					qsDev.Api = ApiType.Galrotro;
				}

				qsDev.ApiUri = deviceDetector.GetDeviceApiUri();
				qsDev.Manufacturer = deviceDetector.GetDeviceManufacturer();

				qsDev.DeviceId = deviceDetector.GetDeviceInstanceId();

				if (deviceDetector.GetSecurityEnabled() != 0)
				{
					qsDev.SecurityEnabled = true;
				}
				else
				{
					qsDev.SecurityEnabled = false;
				}

				// The instance id, GUID and IP come straight from the detector; the IP becomes the
				// host in every handler URL.
				this.SetDeviceParam(qsDev,
					qsDev.DeviceId,
					deviceDetector.GetDeviceGuid(),
					deviceDetector.GetDeviceIp());

			}
			LogInfo(string.Format("Start(): SearchForSupportedDevices time {0}", stopWatch.Elapsed));
			Thread.Sleep(500);
			// Does nothing when no valid device produced a device handler.
			this.UpdateDeviceInfo();
		}

		/// <summary>
		/// This function is an event handler of DevicesDetector events.
		/// It resets the device parameters.
		/// </summary>
		/// <param name="sender">The event sender</param>
		/// <param name="e">Arguments of the event</param>
		void deviceDetector_DeviceRemoval(object sender, System.EventArgs e)
		{
			LogInfo("deviceDetector_DeviceRemoval(): Device is gone !");
			// raise an event: device was disconnected
			if (this.DeviceIsGoneEvent != null)
			{
				this.DeviceIsGoneEvent(this, System.EventArgs.Empty);
			}
			// Subscribers are notified before this teardown, so during the event they can still
			// reach the old handlers; afterwards the polling thread exits because the device
			// handler is null.
			this.RemoveJalnetiaObject();
			this.securityToken = string.Empty;
			this.currentRndisDeviceHandler = null;
			this.currentRndisNetworkHandler = null;
			this.currentRndisSimHandler = null;
			this.networkManager.NetworkHandler = null;
			if (this.gsmDevice != null)
				this.gsmDevice.Status = JalnetiaDeviceStatus.Idle;
			this.DeviceSelected = false;
		}

		/// <summary>
		/// This function is an event handler of DevicesDetector events.
		/// It resets the device parameters.
		/// </summary>
		/// <param name="sender">The event sender</param>
		/// <param name="e">Arguments of the event</param>
		void deviceDetector_SuspendModeEvent(object sender, System.EventArgs e)
		{
			LogInfo("deviceDetector_SuspendModeEvent(): Going to suspend mode...");
			this.RemoveJalnetiaObject();
			this.securityToken = string.Empty;
			this.currentRndisDeviceHandler = null;
			this.currentRndisNetworkHandler = null;
			this.currentRndisSimHandler = null;
			this.networkManager.NetworkHandler = null;
			this.currentSmsHandler = null;
			if (this.gsmDevice != null)
				this.gsmDevice.Status = JalnetiaDeviceStatus.Idle;
			this.DeviceSelected = false;
			// Dropping the detector and clearing the flag makes the next Start fetch the detector
			// and subscribe to it again.
			deviceDetector = null;
			this.IsDeviceDetectorInitialized = false;
		}

		/// <summary>
		/// Only clears the flag and returns it, so the result is always false; the polling thread
		/// sees the change on its next pass.
		/// </summary>
		internal bool Stop()
		{
			this.isDevicepolling = false;
			return this.isDevicepolling;
		}

		internal GsmDevice GetGsmDevice()
		{
			lock (this.informationLock)
			{
				return this.gsmDevice;
			}
		}

		/// <summary>
		/// Runs a full Start, including its wait of up to 15 s, whenever no device handler exists.
		/// It then returns the current GsmDevice, which is still null if no device answered.
		/// </summary>
		internal DeviceDescription GetDeviceDescription(bool forceDeviceRescan)
		{
			if (this.currentRndisDeviceHandler == null)
			{
				// no device found. try to restart the device manager  
				this.Start(forceDeviceRescan);
			}

			return this.GetGsmDevice();
		}

		/// <summary>
		/// Each call starts a new background thread running PollingThread, so the thread does not
		/// keep the process alive.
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
		/// Loops until the device handler is cleared or Stop is called. Each pass sleeps
		/// pollingSleepTime and calls UpdateDeviceInfo; exceptions are logged and the loop
		/// continues.
		/// </summary>
		private void PollingThread()
		{
			this.isDevicepolling = true;
			LogInfo("DeviceManager.PollingThread(). Entering polling loop...");
			while (true)
			{
				try
				{
					// Exit from polling thread if RNDIS device is gone or task is cancelled
					if ((this.currentRndisDeviceHandler == null) || !this.isDevicepolling)
					{
						this.isDevicepolling = false;
						LogInfo("DeviceManager.PollingThread(). Exit from polling...");
						break;
					}

					Thread.Sleep(pollingSleepTime);

					// save CPU resources, if nothing to do(device is disabled and detected)
					if (this.gsmDevice != null && this.DeviceDisabled)
					{
						LogInfo("DeviceManager.PollingThread(). Skip polling...");
						continue;
					}

					this.UpdateDeviceInfo();
				}
				catch (Exception exception)
				{
					LogError(string.Format("RndisDeviceManager.PollingThread(). {0}", exception.StackTrace));
				}
			}
		}

		private void SetDeviceParam(QsDevice curDev, string instanceId, string guid, string ip4AdrHost)
		{
			this.currentDeviceInstanceId = instanceId;
			this.GetDeviceFriendlyName(curDev.DeviceId);
			this.currentDeviceGuid = guid;
			this.host = ip4AdrHost;

			//configure Uri strings
			StringBuilder sb = new StringBuilder();
			sb.Append("http://");
			sb.Append(this.host);
			sb.Append(curDev.ApiUri);
			this.deviceUrlString = sb.ToString();
			LogInfo("SetDeviceParam: deviceUrlString = " + this.deviceUrlString);

			//create DeviceHandler
			if (curDev.Api == ApiType.Galvorio)
			{
				this.currentRndisDeviceHandler = new GalvorioDeviceHandler(this.deviceUrlString, curDev);
				this.currentRndisSimHandler = new GalvorioSimHandler(this.deviceUrlString);
				this.currentRndisNetworkHandler = new GalvorioNetworkHandler(this.deviceUrlString);
				this.networkManager.NetworkHandler = this.currentRndisNetworkHandler;
				this.currentSmsHandler = new GalvorioSmsHandler(this.deviceUrlString);
			}
			else if (curDev.Api == ApiType.Galrotro)
			{
				this.currentRndisDeviceHandler = new GalrotroDeviceHandler(this.deviceUrlString, curDev);
				this.currentRndisSimHandler = new GalrotroSimHandler(this.deviceUrlString);
				this.currentRndisNetworkHandler = new GalrotroNetworkHandler(this.deviceUrlString);
				this.networkManager.NetworkHandler = this.currentRndisNetworkHandler;
				this.currentSmsHandler = new GalrotroSmsHandler(this.deviceUrlString);
			}
		}

		/// <summary>
		/// Runs under informationLock. With no handler, or with a built device that is disabled, it
		/// does nothing. A built device with the same instance id gets a refresh plus a scan of
		/// device news. Otherwise a new GsmDevice is built from the device data, published, and
		/// filled with SIM and profiles. Any failed device request hands over to ResetDevice.
		/// </summary>
		private void UpdateDeviceInfo()
		{
			lock (this.informationLock)
			{
				GsmDevice device = null;
				if (this.currentRndisDeviceHandler != null)
				{
					// save CPU resources, if nothing to do(device is disabled and detected)
					if (this.gsmDevice != null && this.DeviceDisabled)
					{
						return;
					}

					QuickStartDeviceData quickStartDeviceData = null;
					try
					{
						quickStartDeviceData = this.currentRndisDeviceHandler.GetQuickStartDeviceInfo();
					}
					catch (Exception exception)
					{
						LogError(string.Format("UpdateDeviceInfo(). {0}", exception.Message));
						this.ResetDevice();
						return;
					}

					// A device that has not answered yet and has no object is simply polled again
					// next tick; a built device that stops answering is reset.
					if (this.gsmDevice == null && quickStartDeviceData == null)
					{
						return;
					}

					if (this.gsmDevice != null && quickStartDeviceData == null)
					{
						this.ResetDevice();
						return;
					}

					#region Security Token
					// Makes up to 10 attempts, with no pause between them, to get a token when the
					// device asks for security; the IMEI from the device data is the decryption
					// input. Without a token this pass stops before anything is built or
					// refreshed, and the next pass tries again.
					if (quickStartDeviceData != null && 
						quickStartDeviceData.SecurityEnabled && string.IsNullOrEmpty(this.securityToken))
					{
						for (int i = 0; i < 10; i++)
						{
							LogInfo(string.Format("RndisDeviceManager.UpdateDeviceInfo(). Trying to get a security token {0}", i));
							this.securityToken = this.GetSecurityToken(quickStartDeviceData.IMEI);
							if (!string.IsNullOrEmpty(this.securityToken))
							{
								break;
							}
						}

						if (string.IsNullOrEmpty(this.securityToken))
						{
							LogError("RndisDeviceManager.UpdateDeviceInfo(). We have got no token !");
							return;
						}

						this.currentRndisDeviceHandler.Token = this.securityToken;
						this.currentRndisSimHandler.Token = this.securityToken;
						this.currentSmsHandler.Token = this.securityToken;
					}
					#endregion
					// Next time in this function we will go here

					if (this.gsmDevice != null && this.gsmDevice.DeviceInstanceId != null && 
						this.currentDeviceInstanceId.Equals(this.gsmDevice.DeviceInstanceId))
					{
						// For a known device: refresh SIM, network and SMS, then read pending
						// device news. A failure to read the news resets the device.
						System.Threading.Thread.Sleep(pollingSleepTime);
						this.UpdateInfo(false);

						System.Threading.Thread.Sleep(pollingSleepTime);
						List<QsNewsEvent> newsList = null;
						try
						{
							newsList = this.currentRndisDeviceHandler.QueryNewEvent();
						}
						catch
						{
							this.ResetDevice();
							return;
						}

						// Only new-SMS and USSD-response news is acted on; any other event is
						// ignored.
						if (newsList != null && newsList.Capacity > 0)
						{
							foreach (QsNewsEvent eventNews in newsList)
							// Enumerate Events
							{
								QsNewsEvent ev = eventNews;
								switch (ev)
								{
									case QsNewsEvent.NewSmsArrived:
										LogInfo("RndisDeviceManager.UpdateDeviceInfo(). A new SMS is available !");
										this.smsManager.NewSmsArrival();
										break;

									case QsNewsEvent.UssdResponseArrived:
										this.ussdManager.ProcessUssdResponse();
										break;
								}
							}
						}

						return;
					}

					// Reached when no GsmDevice exists or the instance id changed, so the object
					// is rebuilt from this device's data.
					this.stopWatch.Stop();
					LogInfo(string.Format("DeviceManager.UpdateDeviceInfo(). Device detected time {0}", this.stopWatch.Elapsed));

					device = new GsmDevice();

					device.DeviceInstanceId = this.currentDeviceInstanceId;
					device.FriendlyName = this.deviceFriendlyName;
					device.Imei = quickStartDeviceData.IMEI;
					device.Manufacturer = quickStartDeviceData.Manufacturer;
					device.Model = quickStartDeviceData.Model;
					device.ConnectivityType = JalnetiaDeviceConnectivity.Rndis;
					device.FirmwareVersion = quickStartDeviceData.SoftwareVersion;

					device.SupportedRadioAccessPreferences = quickStartDeviceData.SupportedRadioAccessPreference;
					device.SelectedRadioAccessPreference = quickStartDeviceData.SelectedRndisRadioAccessPreference;

					// A new device always starts as RadioOn with no registration; UpdateNetwork
					// fills in the registration later.
					device.Status = JalnetiaDeviceStatus.RadioOn;
					device.NetworkRegistrationStatus = JalnetiaNetworkRegistrationStatus.None;

					this.DeviceGuid = this.currentDeviceGuid;

					this.DeviceDisabled = false;
					this.gsmDevice = device;
					// The object is published before the SIM and profile work, so SDK clients can
					// see the device while it is still being filled.
					this.tempHandler.DeviceSetObject(this.gsmDevice);
					this.ussdManager.AddJalnetiaObject();
					// Waits up to 20 × 100 ms = 2 s for the SIM manager to produce a SIM; the
					// device is kept even if none appears.
					for (int retry = 0; retry < 20; retry++)
					{
						// Wait for sim creation. 
						this.simManager.UpdateSim();
						if (this.simManager.MySim != null)
						{
							break;
						}
						System.Threading.Thread.Sleep(100);
					}
					if (this.simManager.MySim == null)
					{
						LogInfo("JalnetiaGsmDevice.CTOR Device created but we have no SIM.");
					}

					// As an initial update, it records changes without firing the SIM, network or
					// registration triggers.
					this.UpdateInfo(true);

					this.SetAvailableProfiles();

					string deviceString = this.GetDeviceString(this.gsmDevice);
					LogInfo(string.Format("RndisDeviceManager.UpdateDeviceInfo(). A new device is created ! {0}", deviceString));
				}
			}
		}

		/// <summary>
		/// Rebuilds the profile list from the device and publishes it, with the available and
		/// current profile triggers, only when it differs from what is stored. A failed query
		/// resets the device. A missing or unparsable IP or DNS string leaves that profile field
		/// unset.
		/// </summary>
		private void SetAvailableProfiles()
		{
			if (this.gsmDevice == null)
			{
				return;
			}

			Profile currentProfile = null;
			List<Profile> availableProfiles = new List<Profile>();
			List<QsProfile> qsProfiles = null;
			try
			{
				qsProfiles = this.currentRndisDeviceHandler.QueryProfiles();
			}
			catch
			{
				this.ResetDevice();
				return;
			}

			if (qsProfiles != null)
			{
				foreach (QsProfile qsProfile in qsProfiles)
				{
					if (qsProfile != null)
					{
						Profile profile = new Profile();
						profile.Apn = qsProfile.APN;
						profile.User = qsProfile.UserName;
						profile.Password = qsProfile.Password;
						profile.Security = this.GetSecurity(qsProfile.Authentication);
						try
						{
							profile.IpAddress = IPAddress.Parse(qsProfile.IpAddress);
						}
						catch
						{
						}
						try
						{
							profile.Dns1 = IPAddress.Parse(qsProfile.PrimaryDNS);
						}
						catch
						{
						}
						try
						{
							profile.Dns2 = IPAddress.Parse(qsProfile.SecondaryDNS);
						}
						catch
						{
						}

						// The current profile is the last one in the list whose IsCurrent field is
						// 0.
						if (qsProfile.IsCurrent == 0)
						{
							currentProfile = profile;
						}

						availableProfiles.Add(profile);
					}
				}
			}

			// detect profile changes
			if ((this.gsmDevice.CurrentProfile == null) ||
				(currentProfile != null &&
				!CommonFunctions.AreEqual(this.gsmDevice.CurrentProfile, currentProfile)) ||
				(!CommonFunctions.AreEqual(this.gsmDevice.AvailableProfiles, availableProfiles)))
			{
				// Publishes when no current profile is stored yet, when the device names a
				// different current one, or when the lists differ. When the list changes, the
				// stored current profile is replaced even with null.
				this.gsmDevice.AvailableProfiles.Clear();
				this.gsmDevice.AvailableProfiles.AddRange(availableProfiles);
				this.gsmDevice.CurrentProfile = currentProfile;
				this.tempHandler.DeviceSetObject(this.gsmDevice);
				this.tempHandler.ProfilesTriggerOnAvailable();
				this.tempHandler.ProfilesTriggerOnCurrent();
			}
		}

		/// <summary>
		/// PAP maps to Password, CHAP to Challenge, and any other mode to None; the flags are never
		/// combined.
		/// </summary>
		private JalnetiaSecurity GetSecurity(QuickStartAuthenticationMode auth)
		{
			JalnetiaSecurity security = JalnetiaSecurity.None;
			switch (auth)
			{
				case QuickStartAuthenticationMode.PAP:
					security |= JalnetiaSecurity.Password;
					break;

				case QuickStartAuthenticationMode.CHAP:
					security |= JalnetiaSecurity.Challenge;
					break;
			}

			return security;
		}

		/**
		 * Example:
		 *      SubKeyName  = "SoftwareVersion"
		 *      RegKey      = KEY_LOCAL_MACHINE/SYSTEM/CurrentControlSet/Enum/USB/VID_03F0&PID_581D/5&176dc7a5&0&3/LogConf/BaseConfig
		 */
		private string GetSubKeyValue(string regSubKeyName, RegistryKey regKey)
		{
			// Returns null for a null key, for a key with no values, or when the name is not
			// found. Names match ignoring case; a value that is not a string is logged and the
			// search goes on.
			string logPrefix = "GetSubKeyValue: ";
			LogVerbose(logPrefix + "enter => ");

			if (null == regKey)
			{
				LogVerbose(logPrefix + "exit => error: RegKey = null");
				return null;
			}

			if (regKey.ValueCount < 1)
			{
				LogVerbose(logPrefix + "exit => SubKeyCount = 0");
				return null;
			}

			LogVerbose(logPrefix + "input => RegKey=" + regKey + "; RegSubKey=" + regSubKeyName);
			string[] regSubKeys = regKey.GetValueNames();
			foreach (string regSubKey in regSubKeys)
			{
				try
				{
					if (regSubKey.Equals(regSubKeyName, StringComparison.OrdinalIgnoreCase))
					{
						string value = (string)regKey.GetValue(regSubKeyName);
						LogVerbose(string.Format(logPrefix + "exit => success: {0} = {1}", regSubKey, value));
						return value;
					}
				}
				catch (Exception e)
				{
					LogError(logPrefix + e.ToString());
				}
			}

			LogVerbose(string.Format(logPrefix + "exit => RegSubKey = {0} not found", regSubKeyName));
			return null;
		}

		/// <summary>
		/// Opens the device's key under the Enum path and reads DeviceDesc from each sub-key, so
		/// the last sub-key read wins. A sub-key without DeviceDesc empties the name and stops the
		/// search.
		/// </summary>
		private void GetDeviceFriendlyName(string deviceId)
		{
			RegistryKey registryKey = Microsoft.Win32.Registry
				.LocalMachine.OpenSubKey(EnumUsbDeviceKey + deviceId);
			string[] keyNames = registryKey.GetSubKeyNames();

			foreach (string keyName in keyNames)
			{
				try
				{
					// Open Parameters sub-key
					RegistryKey sKey = registryKey.OpenSubKey(keyName);

					if (sKey == null)
					{
						continue;
					}
					this.deviceFriendlyName = this.GetSubKeyValue("DeviceDesc", sKey);

					if (this.deviceFriendlyName == null)
					{
						this.deviceFriendlyName = string.Empty;
						break;
					}
					// Keeps only the text after the last ';', e.g. "a;b;Modem" → "b;Modem" →
					// "Modem"; a name without ';' is kept whole.
					while (true)
					{
						int i;
						if ((i = this.deviceFriendlyName.IndexOf(";") + 1) == 0)
						{
							break;
						}

						this.deviceFriendlyName = this.deviceFriendlyName.Substring(i);
					}
				}
				catch (Exception ex)
				{
					LogInfo(ex.Message);
				}
			}
		}

		/// <summary>
		/// Splits the first 32 characters of the device's token response into an 8-byte key and an
		/// 8-byte IV. It pads the ASCII bytes of privateKey, the IMEI, to 24 bytes and passes IV,
		/// key and data to Security.Decrypt. Any failure is logged and returns null; a failed
		/// device request also resets the device.
		/// </summary>
		private string GetSecurityToken(string privateKey)
		{
			try
			{
				string tokenEncodedBase64String;
				try
				{
					tokenEncodedBase64String = this.currentRndisDeviceHandler.GetSecurityToken();
				}
				catch
				{
					this.ResetDevice();
					return null;
				}

				// The response holds 32 hex digits:
				// the first 16 form the key, the following 16 the IV
				string keyHexString = tokenEncodedBase64String.Substring(0, 16);
				string ivHexString = tokenEncodedBase64String.Substring(16, 16);
				ASCIIEncoding asciiEncoding = new ASCIIEncoding();
				byte[] keyByteArray = RndisDeviceManager.ConvertToByteArray(keyHexString, 8);
				byte[] ivByteArray = RndisDeviceManager.ConvertToByteArray(ivHexString, 8);
				byte[] privateKeyByteArray = asciiEncoding.GetBytes(privateKey);
				byte[] privateKeyByteArray3DES = this.FillArr(privateKeyByteArray);
				string plainToken = Security.Decrypt(ivByteArray, keyByteArray, privateKeyByteArray3DES);
				LogInfo("GetSecurityToken(): Security token was decrypted successfuly.");
				return plainToken;
			}
			catch (Exception e)
			{
				LogError(e.ToString());
				return null;
			}
		}

		/// <summary>
		/// The loop always reads the first 16 characters as eight hex pairs, e.g. "0A1B…" gives
		/// 0x0A, 0x1B, …. Because length only sets the array size, callers pass 8. A non-hex pair
		/// throws FormatException.
		/// </summary>
		public static byte[] ConvertToByteArray(string str, int length)
		{
			byte[] returnArary = new byte[length];
			int j = 0;
			for (int i = 0; i < 16; i += 2)
			{
				string ssm = str.Substring(i, 2);
				byte value = byte.Parse(ssm, System.Globalization.NumberStyles.HexNumber);
				returnArary[j] = value;
				j++;
			}
			return returnArary;
		}

		/// <summary>
		/// Copies the input into a zero-filled 24-byte array: a 15-digit IMEI gives 15 bytes
		/// followed by 9 zeros. Input longer than 24 bytes throws.
		/// </summary>
		private byte[] FillArr(byte[] inArr)
		{
			byte[] outArr = new byte[24];
			for (int i = 0; i < inArr.Length; i++)
			{
				outArr[i] = inArr[i];
			}
			return outArr;
		}

		private void ResetDevice()
		{
			// Only a built device in RadioOn is checked, so a device that an earlier call already
			// marked RadioBusy is left alone.
			if (this.gsmDevice == null || this.gsmDevice.Status != JalnetiaDeviceStatus.RadioOn)
			{
				return;
			}

			bool restoreSuccessfully = false;
			QuickStartDeviceData quickStartDeviceData = null;
			if (this.currentRndisDeviceHandler != null)
			{
				// Wait until device is accessible
				int retry;
				// Up to 60 tries 300 ms apart, about 18 s, while Windows still lists the device.
				// Any answer means the device is back, and nothing changes.
				for (retry = 0; retry < 60; retry++)
				{
					// If the device is removed, then exit loop.
					if (!this.deviceChecker.IsDeviceIn(this.currentDeviceInstanceId) || this.gsmDevice == null)
					{
						return;
					}

					try
					{
						quickStartDeviceData = this.currentRndisDeviceHandler.GetQuickStartDeviceInfo();
						if (quickStartDeviceData != null)
						{
							break;
						}
					}
					catch (Exception)
					{
					}

					System.Threading.Thread.Sleep(300);
				}

				if (quickStartDeviceData != null)
				{
					return;
				}

				// The device is still listed but silent: mark it RadioBusy, notify once, then
				// block in MonitorRestrictedDevice until it answers or disappears.
				if (this.deviceChecker.IsDeviceIn(this.currentDeviceInstanceId))
				{
					if (this.gsmDevice == null)
					{
						return;
					}

					LogInfo("ResetDevice(): Device isn't accessible through API but is still present  in Windows!");
					JalnetiaDeviceStatus statusValue = JalnetiaDeviceStatus.RadioBusy;
					if (this.gsmDevice.Status != statusValue)
					{
						this.gsmDevice.Status = statusValue;
						this.tempHandler.DeviceSetObject(this.gsmDevice);
						LogVerbose("JalnetiaGsmDevice.UpdateStatus(). IJalnetiaDevice.OnStatusChange()");
						this.tempHandler.DeviceTriggerOnStatusChange();
					}

					restoreSuccessfully = this.MonitorRestrictedDevice();
				}

				if (restoreSuccessfully)
				{
					return;
				}
			}

			// raise an event: device was disconnected
			this.RemoveJalnetiaObject();
			// Teardown for a device that is gone or never recovered. Clearing the device handler
			// and calling Stop both end the polling loop, and subscribers are notified last.
			this.securityToken = string.Empty;
			this.currentRndisDeviceHandler = null;
			this.currentRndisNetworkHandler = null;
			this.currentRndisSimHandler = null;
			this.networkManager.NetworkHandler = null;
			this.Stop();
			LogInfo("ResetDevice(): Device is gone !");
			if (this.DeviceIsGoneEvent != null)
			{
				this.DeviceIsGoneEvent(this, System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Polls every 500 ms with no limit. It returns true once the device answers, setting the
		/// status back to RadioOn and republishing without a status trigger. It returns false once
		/// Windows no longer lists the device.
		/// </summary>
		private bool MonitorRestrictedDevice()
		{
			QuickStartDeviceData quickStartDeviceData = null;
			while (true)
			{
				try
				{
					quickStartDeviceData = this.currentRndisDeviceHandler.GetQuickStartDeviceInfo();
				}
				catch
				{
				}
				if (quickStartDeviceData != null)
				{
					this.gsmDevice.Status = JalnetiaDeviceStatus.RadioOn;
					this.tempHandler.DeviceSetObject(this.gsmDevice);
					return true;
				}
				if (!this.deviceChecker.IsDeviceIn(this.currentDeviceInstanceId))
				{
					return false;
				}
				System.Threading.Thread.Sleep(500);
			}
		}

		/// <summary>
		/// On the initial update the SIM trigger is suppressed. Network and SMS are refreshed only
		/// once a SIM exists and its accessibility was reported. gsmDevice is checked again after
		/// each pause because the removal and suspend handlers clear it without taking
		/// informationLock.
		/// </summary>
		private void UpdateInfo(bool initialUpdate)
		{
			if (this.gsmDevice == null)
			{
				return;
			}

			bool simUpdated = this.simManager.UpdateSim();
			if (simUpdated && !initialUpdate)
			{
				this.tempHandler.DeviceTriggerOnSim();
			}

			if (this.simManager.MySim != null && this.simManager.SimAccessibleReported)
			{
				System.Threading.Thread.Sleep(pollingSleepTime);
				if (this.gsmDevice == null)
				{
					return;
				}
				this.UpdateNetwork(initialUpdate);

				System.Threading.Thread.Sleep(pollingSleepTime);
				if (this.gsmDevice == null)
				{
					return;
				}
				this.smsManager.UpdateSmsHandler();
			}
		}

		/// <summary>
		/// Under lockObject, asks the network manager to refresh and fires the network trigger if
		/// it changed. When a network exists, a changed registration status is copied into the
		/// GsmDevice, the object is republished and the registration trigger fires. Both triggers
		/// are suppressed on the initial update.
		/// </summary>
		private void UpdateNetwork(bool initialUpdate)
		{
			if (this.gsmDevice == null)
			{
				return;
			}

			lock (this.lockObject)
			{
				bool bNetworkUpdatedEvent = this.NetworkManagerInstance.UpdateNetworkInfo();

				if (bNetworkUpdatedEvent && !initialUpdate)
				{
					this.tempHandler.DeviceTriggerOnNetwork();
				}
				bool networkExists = this.NetworkManagerInstance.NetworkExists;
				if (networkExists)
				{
					JalnetiaNetworkRegistrationStatus networkRegistrationStatus = this.NetworkManagerInstance.NetworkRegistrationStatus;
					if (this.gsmDevice.NetworkRegistrationStatus != networkRegistrationStatus)
					{
						LogInfo("JalnetiaGsmDevice.NetworkRegistrationStatus changed " + this.gsmDevice.NetworkRegistrationStatus + " ==> " + networkRegistrationStatus);
						this.gsmDevice.NetworkRegistrationStatus = networkRegistrationStatus;
						this.tempHandler.DeviceSetObject(this.gsmDevice);
						if (!initialUpdate)
						{
							this.tempHandler.DeviceTriggerOnNetworkRegistrationStatus();
						}
					}
				}
			}
		}

		private void OnConnectCalled(object state) // state
		{
			this.InternalConnect(null, null, state);
		}
		private void OnConnectWithApnCalled(string apn, object state) 
		{ 
			this.InternalConnect(apn, null, state); 
		}

		private void OnConnectWithProfileCalled(IJalnetiaProfile profile, object state) 
		{ 
			this.InternalConnect(null, profile, state); 
		}

		/// <summary>
		/// An APN wins over a profile; with neither, no profile is selected before connecting. The
		/// outcome goes to DeviceTriggerOnConnect with the caller's state: Success after waiting
		/// for the operation, DeviceConnectFailed when the device refuses or throws.
		/// </summary>
		private void InternalConnect(string currentApn, IJalnetiaProfile currentProfile, object state)
		{
			if (currentApn != null)
			{
				LogInfo("Connecting to APN " + currentApn);
				this.DeviceHandler.SelectProfile(currentApn, null);
			}
			else if (currentProfile != null)
			{
				LogInfo("Connecting to profile. Apn - " + currentProfile.Apn);
				this.DeviceHandler.SelectProfile(null, currentProfile);
			}
			else //if not wan and not profile - just connect
			{
				LogInfo("Connecting without parameter.");
			}

			JalnetiaError theError = JalnetiaError.Success;
			try
			{
				bool success = this.DeviceHandler.ExecuteDeviceOperation(DeviceOperation.Connect);
				if (success)
				{
					this.DeviceHandler.WaitingForResultExecutingOperation(DeviceOperation.Connect);
					LogInfo("JalnetiaGsmDevice.Connect() was successfull");
					theError = JalnetiaError.Success;
				}
				else
				{
					LogError("JalnetiaGsmDevice.Connect() was not successfull");
					theError = JalnetiaError.DeviceConnectFailed;

				}
				this.tempHandler.DeviceTriggerOnConnect(state, theError);
			}
			catch (Exception e)
			{
				LogError(e.ToString());
				this.tempHandler.DeviceTriggerOnConnect(state, JalnetiaError.DeviceConnectFailed);
			}
		}

		private void OnDisconnectCalled(object state)
		{
			// Spins until the device leaves RadioBusy, then disconnects and reports the result. It
			// then keeps calling UpdateNetwork until the network state reads Disconnected.
			// disconnectReported keeps the catch block from reporting a second time for errors
			// thrown during that wait.
			while (this.gsmDevice.Status == JalnetiaDeviceStatus.RadioBusy)
			{
			}
			JalnetiaError theError = JalnetiaError.Success;
			bool disconnectReported = false;
			try
			{
				bool success = this.DeviceHandler.ExecuteDeviceOperation(DeviceOperation.Disconnect);
				if (success)
				{
					this.DeviceHandler.WaitingForResultExecutingOperation(DeviceOperation.Disconnect);
					LogInfo("JalnetiaGsmDevice.Disconnect() was successfull");
					theError = JalnetiaError.Success;
				}
				else
				{
					LogError("JalnetiaGsmDevice.Disconnect() was not successfull");
					theError = JalnetiaError.DeviceDisconnectFailed;
				}
				disconnectReported = true;
				this.tempHandler.DeviceTriggerOnDisconnect(state, theError);
				while (true)
				{
					JalnetiaConnectionState connectionState = this.NetworkManagerInstance.NetworkState;
					if (connectionState == JalnetiaConnectionState.Disconnected)
					{
						break;
					}
					this.UpdateNetwork(false);
				}
			}
			catch (Exception e)
			{
				LogError(e.ToString());
				if (!disconnectReported)
				{
					this.tempHandler.DeviceTriggerOnDisconnect(state, JalnetiaError.DeviceDisconnectFailed);
				}
			}
		}
		
		/// <summary>
		/// The list is stored on the handler before the trigger fires, so subscribers can read it
		/// in the callback. A null list or an exception reports UnknownError with null
		/// descriptions.
		/// </summary>
		private void OnQueryAvailableNetworksCalled(object state) 
		{
			JalnetiaError theError = JalnetiaError.Success;
			try
			{
				List<CommonObjects.Level0.NetworkDescription> list = this.NetworkManagerInstance.GetAvailableNetworks();

				if (list == null)
				{
					theError = JalnetiaError.UnknownError;
				}
				else
				{
					theError = JalnetiaError.Success;
				}
				this.tempHandler.NetworkSetDescriptions(list);
				this.tempHandler.DeviceTriggerOnQueryAvailableNetworks(state, theError);
			}
			catch (Exception e)
			{
				LogError(e.ToString());
				theError = JalnetiaError.UnknownError;
				this.tempHandler.NetworkSetDescriptions(null);
				this.tempHandler.DeviceTriggerOnQueryAvailableNetworks(state, theError);
			}

		}
		
		/// <summary>
		/// Always answers NotSupported; the mode, PLMN and preference are ignored.
		/// </summary>
		private void OnSelectOperatorCalled(JalnetiaOperatorSelectionMode mode, string plmn, JalnetiaOperatorRadioAccessPreference ratPreference, object state) { this.tempHandler.DeviceTriggerOnSelectOperator(state, JalnetiaError.NotSupported); }

		private void OnSetSelectedRadioAccessPreferenceCalled(JalnetiaRadioAccessPreference currentRap, object state)
		{
			JalnetiaError theError = JalnetiaError.Success;
			try
			{
				this.tempHandler.DeviceTriggerOnSelectedRadioAccessPreference(state, theError);
			}
			catch (Exception e)
			{
				LogError(e.ToString());
			}
		}

		/// <summary>
		/// Always answers NotSupported, and UnknownError only if that first answer throws.
		/// </summary>
		private void OnSetSoftwareEnabledCalled(bool enable, object state) 
		{
			try
			{
				this.tempHandler.DeviceTriggerOnSetSoftwareEnabled(state, JalnetiaError.NotSupported);
			}
			catch (Exception e)
			{
				LogError(e.ToString());
				this.tempHandler.DeviceTriggerOnSetSoftwareEnabled(state, JalnetiaError.UnknownError);
			}
		}
		
		/// <summary>
		/// Builds one log line of the identifying fields, ending in a newline.
		/// </summary>
		private string GetDeviceString(GsmDevice device)
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendFormat("FriendlyName={0};", device.FriendlyName);
			builder.AppendFormat("DeviceInstanceId={0};", device.DeviceInstanceId);
			builder.AppendFormat("Manufacturer={0};", device.Manufacturer);
			builder.AppendFormat("Model={0}", device.Model);
			builder.AppendLine();
			return builder.ToString();
		}

		#endregion

		#region STATIC METHODS

		private static void LogError(string message)
		{
			Log(System.Diagnostics.TraceLevel.Error, message);
		}

		private static void LogWarning(string message)
		{
			Log(System.Diagnostics.TraceLevel.Warning, message);
		}
		public static void LogInfo(string message)
		{
			Log(System.Diagnostics.TraceLevel.Info, message);
		}

		private static void LogVerbose(string message)
		{
			Log(System.Diagnostics.TraceLevel.Verbose, message);
		}

		/// <summary>
		/// All messages go to the common logger with a "DeviceManager." prefix, e.g.
		/// "DeviceManager.RndisDeviceManager.PollingThread(). …" for the polling error.
		/// </summary>
		private static void Log(System.Diagnostics.TraceLevel level, string message)
		{
			CommonObjects.Level0.Logger.Log(level, string.Format("DeviceManager.{0}", message));
		}

		#endregion
	}
}
