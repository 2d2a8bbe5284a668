/*
 * Builds the ordered list of WAN devices from the settings profile, decides which devices count as
 * showoffs, and turns that into visibility flags on the parent MobileCore. GetAndPrepareWanDevices
 * must run first: it classifies and sorts the stored devices and, without composite devices, marks
 * each one unplugged. CreateWan builds a WanDevice for newly plugged hardware, and
 * UpdateWansShowoffs folds presence and the added and removed flags into the parent's visibility.
 */
namespace Galrotro.Core.Internals.MobileCore
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;

	using Galrotro.LogEngine;
	using Galrotro.Core.Contracts;
	using Galrotro.Core.Interfaces;
	using Galrotro.Data;
	using Galrotro.DataAccessor;

	/// <summary>
	/// Things about the user prioritized devices (the UI order)
	/// </summary>
	internal class UserPrioritizedDevices
	{
		private readonly Logger logger;

		private readonly MobileCore parent;
		/// <summary>
		/// Null until GetAndPrepareWanDevices finishes; WanDevices, SetWanDevicesToNotPlugged and
		/// UpdateWansShowoffs dereference it, so calling them earlier fails.
		/// </summary>
		private List<WanDevice> wanDevices;

		internal List<WanDevice> WanDevices
		{
			get
			{
				return wanDevices;
			}
		}

		internal bool ShowoffAdded
		{
			get;
			set;
		}

		internal bool ShowoffRemoved
		{
			get;
			set;
		}

		internal void GetAndPrepareWanDevices(bool hasCompositeDevices)
		{
			L2VisibilityInfo showoffsChanged;
			List<WanDevice> currentWanDevices;

			// Cleared first so that an exception in the steps below leaves the list null rather
			// than stale.
			wanDevices = null;

			// Devices are classified before the list is sorted; a device already classified keeps
			// its value.
			MisaliaSettings.Profile.Wans.WanDeviceList.ForEach((wan) => UpdateIsShowoff(wan));

			currentWanDevices = MisaliaSettings.Profile.Wans.WanDeviceList;

			// Ascending by Index: indexes 3, 1, 2 become 1, 2, 3, the user's priority order.
			currentWanDevices.Sort((d1, d2) =>
			{
				return d1.Index.CompareTo(d2.Index);
			});

			// With composite devices the stored states are kept as they are and no showoff bits
			// change.
			if (hasCompositeDevices)
			{
				wanDevices = currentWanDevices;
				return;
			}

			showoffsChanged = L2VisibilityInfo.None;
			currentWanDevices.ForEach((wan) =>
			{
				// Each call returns ShowoffRemoved or None, so the OR records whether any present
				// showoff was unplugged.
				showoffsChanged |= SetWanDeviceToNotPlugged(wan);
			});

			if (showoffsChanged != L2VisibilityInfo.None)
			{
				parent.visibility.Showoffs |= showoffsChanged;
			}

			wanDevices = currentWanDevices;
		}

		internal void SetWanDevicesToNotPlugged()
		{
			string model;
			foreach (WanDevice device in WanDevices)
			{
				SetWanDeviceToNotPlugged(device);

				model = string.IsNullOrEmpty(device.Model) ? string.Empty : device.Model;

				logger.Log(
					TraceLevel.Info,
					"Model={0};Name={1};IsCurrent={2};ActivityMode={3}",
					model, device.Name, device.IsCurrent, device.ActivityStatus);
			}
		}

		/// <summary>
		/// Method to create the WAN
		/// </summary>
		internal WanDevice CreateWan(PluggedDevice pluggedDevice)
		{
			using (var tracer = new Tracer())
			{
				var wanDevice = new WanDevice();
				wanDevice.HardwareID = pluggedDevice.ParentInstanceId;
				wanDevice.NetworkAdapterInstanceId = pluggedDevice.AdapterInstanceId;
				wanDevice.LibraryName = pluggedDevice.LibraryName;
				wanDevice.Model = pluggedDevice.Model;
				wanDevice.Name = pluggedDevice.Name;
				wanDevice.Manufacturer = pluggedDevice.Manufacturer;
				wanDevice.ComPort = pluggedDevice.ComPort;
				wanDevice.NetworkAdapterId = pluggedDevice.NetAdapterId;
				wanDevice.ImsiSwitch = pluggedDevice.ImsiSwitch;
				wanDevice.ActivityStatus = ActivityMode.EnablingDevice;
				wanDevice.IsFresh = true;
				wanDevice.SuppConnPrefs = PreferredWanConnection.Unknown;
				wanDevice.PreferredConnection = PreferredWanConnection.Unknown;
				wanDevice.DriverVersion = pluggedDevice.DriverVersion;
				wanDevice.Type = DeviceType.Wan;

				var webUi = pluggedDevice.DeviceExtraInformationWebUi;
				if (webUi != null)
				{
					wanDevice.DeviceExtraInformationWebUi = new Galrotro.Platform.WebUiSettings(
						webUi.Home,
						webUi.Sms,
						webUi.Account,
						webUi.Settings,
						webUi.Help,
						webUi.Locked);
				}

				// An unknown device takes its start, exit and embedded settings from the
				// identification entry matched on model, or on name when the model is empty;
				// without a match it keeps the defaults.
				if (pluggedDevice.Unknown)
				{
					string idSearchString = string.IsNullOrEmpty(pluggedDevice.Model) ?
						pluggedDevice.Name :
						pluggedDevice.Model;

					SettingsManager.DeviceIdentification id =
						SettingsManager.Settings.GetSettings.GetIdentificationEntry(idSearchString);

					if (id != null)
					{
						wanDevice.EnableOnStart = id.EnableOnStart;
						wanDevice.DisableOnExit = id.DisableOnExit;
						if (id.Embedded)
						{
							wanDevice.Type = DeviceType.Embedded;
						}
					}
				}
				else if (pluggedDevice.Embedded)
				{
					wanDevice.Type = DeviceType.Embedded;
				}

				// PowerOn forces EnableOnStart for every new device, overriding the identification
				// entry.
				if (OpcoSettings.Profile.Features.PowerOn)
				{
					wanDevice.EnableOnStart = true;
				}

				wanDevice.Id = Guid.NewGuid();
				// Classified last so the Type chosen above, embedded or not, is taken into
				// account.
				UpdateIsShowoff(wanDevice);
				return wanDevice;
			}
		}

		private L2VisibilityInfo SetWanDeviceToNotPlugged(WanDevice wanDevice)
		{
			L2VisibilityInfo showoffsChanged = L2VisibilityInfo.None;
			// Only a showoff that was present when it got unplugged reports a removal.
			if (wanDevice.IsShowoff == TFU.True && wanDevice.IsPresent)
			{
				showoffsChanged |= L2VisibilityInfo.ShowoffRemoved;
			}
			wanDevice.ActivityStatus = ActivityMode.Unplugged;
			if (wanDevice.IsCurrent)
			{		
				wanDevice.IsCurrent = false;
				// Reset SDKAndDeviceCore to consider no WAN is now connected
				parent.sdkAndDeviceCore.UniqueId = Guid.Empty;
			}

			return showoffsChanged;
		}

		private void UpdateIsShowoff(WanDevice dev)
		{
			using (new Tracer("WANDev=" + dev.Name))
			{
				try
				{
					// Classification is done once; a device already marked True or False returns
					// here unchanged.
					if (dev.IsShowoff != TFU.DontKnow)
					{
						return;
					}

					var product = parent.environment.Product;
					// The checks run in order: a professional product makes every device a
					// showoff, then embedded devices are excluded, then the vendor decides.
					if (product.IsQualaliaProfessional)
					{
						dev.IsShowoff = TFU.True;
						return;
					}

					if (dev.Type == DeviceType.Embedded)
					{
						dev.IsShowoff = TFU.False;
						return;
					}

					string dm;
					if (!string.IsNullOrEmpty(dev.Manufacturer))
					{
						dm = dev.Manufacturer.ToLower();
					}
					else
					{
						// Falls back to Name when Manufacturer is empty; a null Name throws, and
						// the catch below logs it.
						dm = dev.Name.ToLower();
					}

					if (dm.Contains("galvorio"))
					{
						dm = "Galvorio";
					}
					else if (dm.Contains("zte"))
					{
						dm = "ZTE";
					}
					else
					{
						dm = null;
					}

					// Example: a manufacturer containing "zte" gives "ZTE", and the device is a
					// showoff only if Vendor contains "ZTE"; a manufacturer matching neither name
					// gives null, which makes the device a showoff.
					if (string.IsNullOrEmpty(dm) || product.Vendor.Contains(dm))
					{
						dev.IsShowoff = TFU.True;
					}
					else
					{
						dev.IsShowoff = TFU.False;
					}
				}
				catch (Exception e)
				{
					logger.Log(TraceLevel.Error, e, "UpdateIsShowoff");
				}
				finally
				{
					// Logs the outcome after any early return or error as well; after an error
					// IsShowoff may still be DontKnow.
					logger.Log(TraceLevel.Info, "WanDevice:{0}, IsShowoff={1}", dev.Name, dev.IsShowoff);
				}
			}
		}

		internal void UpdateWansShowoffs()
		{
			const L2VisibilityInfo SHOWOFF_PRESENT = L2VisibilityInfo.ShowoffsPresents;
			const L2VisibilityInfo SHOWOFF_ADDED = L2VisibilityInfo.ShowoffAdded;
			const L2VisibilityInfo SHOWOFF_REMOVED = L2VisibilityInfo.ShowoffRemoved;

			if (parent.visibility == null)
			{
				logger.Log(TraceLevel.Info, "mbVisibility is null, can't detect Showoffs");
				return;
			}

			parent.visibility.ResetShowoffs();
			using (new Tracer())
			{
				bool anyPresent = false;
				// One present showoff is enough to set the present bit, and the loop stops at the
				// first one.
				foreach (WanDevice wan in wanDevices)
				{
					if (wan.IsShowoff == TFU.True && wan.IsPresent)
					{
						parent.visibility.Showoffs |= SHOWOFF_PRESENT;
						logger.Log(TraceLevel.Info, "Showoff {0} is Present", wan.Name);
						anyPresent = true;
						break;
					}
				}

				if (!anyPresent)
				{
					parent.visibility.Showoffs &= (~SHOWOFF_PRESENT);
					logger.Log(TraceLevel.Info, "No Showoffs Present");
				}

				// The added and removed bits come from properties set by callers and are only ever
				// added here.
				if (ShowoffAdded)
				{
					parent.visibility.Showoffs |= SHOWOFF_ADDED;
				}

				if (ShowoffRemoved)
				{
					parent.visibility.Showoffs |= SHOWOFF_REMOVED;
				}

				L2VisibilityInfo showoffsActive = SHOWOFF_PRESENT & parent.visibility.Showoffs;
				L2VisibilityInfo showoffsAdded  = SHOWOFF_ADDED & parent.visibility.Showoffs;
				L2VisibilityInfo showoffsRemoved = SHOWOFF_REMOVED & parent.visibility.Showoffs;
				logger.Log(TraceLevel.Info, "ShowoffsPresent={0};ShowoffAdded={1};ShowoffRemoved={2}",
					showoffsActive.ToString(), showoffsAdded.ToString(), showoffsRemoved.ToString());

				// Called last so the parent processes the finished set of bits.
				parent.visibility.ProcessCurrentShowoffs();
			}
		}

		internal UserPrioritizedDevices(MobileCore parent)
		{
			this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui, "MOBILE");
			this.parent = parent;
			this.wanDevices = null;
		}
	}
}
