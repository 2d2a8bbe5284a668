/*
 * Detects WWAN modems, chooses which one becomes the current device, and points the WAN SDK at
 * that device's COM port. SearchForDevices runs a detection pass through DetectAndProbeDevices
 * only when no device is being added and the connection is idle, then calls
 * EstablishCurrentDevice. EstablishCurrentDevice picks a device through a cascade of fallbacks and
 * hands its port to SelectComPort. SelectComPort either switches at once or stores NewPort and
 * defers the switch to an SDK reset callback. Timeouts are scheduled through SY.RequestSync,
 * GetSimStatus maps the SIM status bitmask to lock and security states, and static helpers match
 * detected device names to stored ones.
 */
using System;
using System.Diagnostics;
using QUALALIA.ConnectionServices;
using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;
using MWanImplementation = QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper.MWanImplementation;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Obridex
{
	internal partial class DeviceManager
	{
		#region helper functions

		/// <summary>
		/// Runs at most one detection pass per call and only when allowed; the tick is compared
		/// with TickLastDeviceDetection, which DetectAndProbeDevices stamps on every attempt.
		/// </summary>
		internal void SearchForDevices(long tick)
		{
			using (new Tracer())
			{
				try
				{
					// A pending device addition, or a tick older than the last detection (for
					// example tick 1000 against a stamp of 1200), ends the call without searching.
					if (AddingWanDevice != AddingState.NotAdding || tick < TickLastDeviceDetection)
					{
						return;
					}

					// While the WAN connection is stable, connecting, waiting for a scan or on an
					// unknown operator, no search is made.
					if (RM.WanConState != (State.StableConnection)
						&& RM.WanConState != (State.WaitForScan)
						&& RM.WanConState != (State.UnknownOperator)
						&& RM.WanConState != (State.Connecting))
					{
						LG.Log(TraceLevel.Info, "ConState is {0}, therefore we will search for devices added or removed.",
							RM.WanConState.ToString());

						RM.WanConState = State.WaitForDeviceDetection; // do not set ConState into CardAdded yet...

						// detect added/removed devices
						DetectAndProbeDevices(ProbeMethod.ExcludeAllNewDevices, DeviceType.WWEXT);

						// EstablishCurrentDevice reads MWan.SelectedDevice and may deselect the
						// port through MWan, so it is skipped while MWan is null.
						if (MWan != null)
						{
							EstablishCurrentDevice(null);
						}
						else
						{
							LG.Log(TraceLevel.Info, "EstablishCurrentDevice did not run because MWan==null");
						}
					}
					else
					{
						LG.Log(TraceLevel.Info,
							"ConState is {0}, therefore we do not search for devices. Exiting search.",
							RM.WanConState.ToString());
						// Records that a device change was seen but not processed because the
						// connection was busy.
						deviceChangeUnhandled = true;
					}
				}
				catch (Exception ex)
				{
					// Exceptions are logged and not rethrown, so a failed search leaves
					// WanConState at WaitForDeviceDetection.
					LG.Log(TraceLevel.Error, ex);
				}
			}
		}

		#endregion

		#region synchronization class

		/// <summary>
		/// Handles the two timed actions that CallTimeoutFunction schedules; any other action is
		/// only traced.
		/// </summary>
		internal void Sync_ProgressBarTimeout(ProgressBarAction action)
		{
			using (Tracer tracer = new Tracer(action))
			{
				try
				{
					switch (action)
					{
						case ProgressBarAction.ManuallySelectOperator:
							tracer.WriteTraceLine(
								"Not registered on selected network at timeout. WanConState=" + RM.WanConState.ToString());
							// Manual operator selection failed: the carrier name is refreshed, the
							// operator is put back to automatic selection, the carrier name is
							// refreshed again, and error E0115 is queued for display.
							RM.UpdateCurrentCarrierName((int) DI.CarrierId);
							NetworkAvailableOpSelRemove();
							DevSettings.OpServSel.SelectOperatorAutomatically();
							RM.UpdateCurrentCarrierName((int) DI.CarrierId);
							DevSettings.OpServSel.UseChosenServSelPref();
							CS.OnPermittedWwanOperationsChanged(false);
							RM.AddException(new QualaliaException(MessageID.E0115_UnableToSelectRequestedOperator));
							break;
						case ProgressBarAction.ResumeFromStandby:
							// The flag is cleared before searching, so a repeated timeout for the
							// same resume does not trigger a second detection.
							if (resumeFromStandby)
							{
								tracer.WriteTraceLine("M3 ResumeFromStandby period timed out, detecting devices...");
								resumeFromStandby = false;
								// Passing the current tick lets the TickLastDeviceDetection check
								// pass unless a detection ran after this tick was read.
								SearchForDevices(TickProvider.GetTickCount());
							}
							break;
						default:
							tracer.WriteTraceLine("Progress bar type not supported, do nothing");
							break;
					}
				}
				catch (Exception ex)
				{
					// Only the exception message is logged here, not the stack.
					LG.Log(TraceLevel.Error, ex.Message);
				}
			}
		}

		/// <summary>
		/// Schedules a delayed sync for the given action; the delay is in milliseconds and is cast
		/// to uint.
		/// </summary>
		internal void CallTimeoutFunction(ProgressBarAction action)
		{
			using (new Tracer(action))
			{
				try
				{
					ProgressBarTimeoutSyncEventArgs e = new ProgressBarTimeoutSyncEventArgs(action);
					uint ms = 0;

					switch (action)
					{
						case ProgressBarAction.ManuallySelectOperator:
							// NetworkSearchTimeout is in seconds, so a value of 60 gives a 60000
							// ms delay.
							ms = (uint)(OpcoSettings.Profile.Features.NetworkSearchTimeout * 1000);
							SY.RequestSync(this, e, ms, SyncDelayKind.ManualSelectOperator);
							break;
						case ProgressBarAction.ResumeFromStandby:
							ms = mBVisWaitAfterResume;
							SY.RequestSync(this, e, ms, SyncDelayKind.ResumeFromStandby);
							break;
						default:
							// Unsupported actions are scheduled with a zero delay and no delay
							// kind.
							SY.RequestSync(this, e, ms);
							break;
					}
				}
				catch (Exception ex)
				{
					LG.Log(TraceLevel.Error, ex.Message);
				}
			}
		}

		#endregion

		#region Current Device

		/// <summary>
		/// Chooses the current device and selects its COM port; returns true only when
		/// SelectComPort switched the port immediately, and false when no device was found, the old
		/// device is still being powered down, the port is unchanged, or the switch was deferred to
		/// an SDK reset.
		/// </summary>
		internal bool EstablishCurrentDevice(WanDevice daDev)
		{
			using (new Tracer())
			{
				bool found = false;
				bool skipNewDevice = false;
				// New devices are excluded while an addition is in progress or unconfirmed;
				// NotAdding and NewDeviceConfirmed allow them.
				switch (AddingWanDevice)
				{
					case AddingState.NotAdding:
						break;
					case AddingState.Adding:
					case AddingState.KnownDeviceInserted:
					case AddingState.NewDeviceNotConfirmed:
						skipNewDevice = true;
						break;
					case AddingState.NewDeviceConfirmed:
						break;
				}
				if (skipNewDevice)
					LG.Log(TraceLevel.Info, "ECD: skipNewDevice is true.");
				if (daDev != null)
				{
					// The requested device is kept if present and either new devices are allowed
					// or it is not new; a device that is not fresh and has an empty LastIMSI
					// counts as having no SIM and is dropped.
					found = (daDev.IsPresent && (!skipNewDevice || !daDev.IsNew));
					if (!found)
					{
						if (daDev.IsPresent)
							LG.Log(TraceLevel.Info, "New device not confirmed: {0}", daDev.Name);
						else
							LG.Log(TraceLevel.Info, "Wanted device not present: {0}", daDev.Name);
					}
					else if (!daDev.IsFresh && daDev.LastIMSI == String.Empty)
					{
						LG.Log(TraceLevel.Info, "Wanted device has no SIM; deselect it: {0}", daDev.Name);
						found = false;
					}

					if (found)
					{
						LG.Log(TraceLevel.Info, "Current device was selected from Preference.");
					}
				}

				var wans = MisaliaSettings.Profile.Wans;
				// Both criteria capture skipNewDevice and pass its inverse as
				// confirmedDeviceAddition.
				WanDevices.FindCriterion isPresentAndConfirmedAndUsable = delegate(WanDevice dev) { return IsPresentAndConfirmedAndUsable(dev, !skipNewDevice); };
				WanDevices.FindCriterion isPresentAndConfirmed = delegate(WanDevice dev) { return IsPresentAndConfirmed(dev, !skipNewDevice); };

				if (!found)
				{
					// Fallback order: first usable device in the WAN list, then the current device
					// if still present, then the first present and confirmed device even if
					// unusable.
					daDev = wans.FindFirst(isPresentAndConfirmedAndUsable);
					if (daDev != null)
					{
						found = true;
						LG.Log(TraceLevel.Info, "Select first usable device on WAN list: {0}, {1}", daDev.Name, daDev.ComPort);
					}
				}

				if (!found)
				{
					daDev = wans.Current;
					if (daDev != null && daDev.IsPresent)
					{
						found = true;
						LG.Log(TraceLevel.Info, "The current device is still present but unusable; keep it selected: {0}, {1}", daDev.Name, daDev.ComPort);
					}
				}

				if (!found)
				{
					daDev = wans.FindFirst(isPresentAndConfirmed);
					if (daDev != null && daDev.IsPresent)
					{
						found = true;
						LG.Log(TraceLevel.Info, "Select first present (but unusable) device on WAN list: {0}, {1}", daDev.Name, daDev.ComPort);
					}
				}

				// No candidate: the current device and SIM are unmarked and cleared along with
				// their settings, the state becomes CardNotDetected, and the port is moved to the
				// deselect port.
				if (!found)
				{
					LG.Log(TraceLevel.Info, "No active device was found.");

					if (CurDev != null)
					{
						// The deselect event is raised while CurDev still refers to the old
						// device.
						OnDeviceDeselected();

						CurDev.IsCurrent = false;
						CurDev = null;
						if (CurSim != null)
						{
							CurSim.IsCurrent = false;
							CurSim = null;
						}
						DevSettings = null;
						SimSettings = null;
					}

					RM.SetWanConState(ResourceManager.ExtState.CardNotDetected);

					if (callbacks != CallbackState.None)
						LG.Log(TraceLevel.Info, "We have received CardDetected, but then the device was removed.");

					DeselectComPort();
					return false;
				}
				else
				{
					var device = MWan.SelectedDevice;
					LG.Log(TraceLevel.Info, "selectedComPort is {0}", device);

					// Switching away from an existing device first asks PowerDownOnDeselect; if it
					// returns true the method returns false with deselectingOldDev set, and the
					// next call skips this step and completes the switch.
					if (CurDev != null && CurDev != daDev && !deselectingOldDev)
					{
						LG.Log(TraceLevel.Info, "CurDev!=null && CurDev!=daDev && !deselectingOldDev");
						CS.OnPermittedWwanOperationsChanged(true);
						deselectingOldDev = PowerDownOnDeselect(false);
						if (deselectingOldDev)
						{
							LG.Log(TraceLevel.Info, "deselectingOldDev");
							return false;
						}
					}
					deselectingOldDev = false;

					if (CurDev != null && CurDev != daDev)
					{
						OnDeviceDeselected();
						LG.Log(TraceLevel.Info, "Raised DeviceDeselected event");
					}

					// ExtState.CurrentDevice is used for a first selection and ChangeDevice when
					// replacing one; each new current device gets fresh DeviceSettings and
					// SimSettings.
					if (CurDev == null || CurDev != daDev)
					{
						ResourceManager.ExtState state;
						if (CurDev == null)
							state = ResourceManager.ExtState.CurrentDevice;
						else
							state = ResourceManager.ExtState.ChangeDevice;

						CurDev = daDev;
						CurDev.IsCurrent = true;
						DevSettings = new DeviceSettings();
						SimSettings = new SimSettings();

						RM.SetWanConState(state);
					}
					LG.Log(TraceLevel.Info, "DEVICE SELECTION: {0}", CurDev.ToString());

					var profile = MisaliaSettings.Profile;
					// The SIM-changed flag is passed to the service modules and then cleared, so
					// the next selection does not reinitialise them as changed.
					MisaliaSettings.InitializeServiceModules(profile.Sims.Changed);
					LG.Log(TraceLevel.Info, "Initialised Service modules");
					if (profile.Sims.Changed)
					{
						profile.Sims.Changed = false;
					}

					// A newly confirmed device forces port selection even when the port string
					// equals the one already selected.
					bool forceSelect = daDev.IsNew && AddingWanDevice == AddingState.NewDeviceConfirmed;
					string newDevice = CurDev.ComPort;
					bool forceChange = false;
					if (forceSelect)
						forceChange = true;

					var changed = SelectComPort(device, newDevice, forceChange);
					return changed;
				}
			}
		}

		/// <summary>
		/// Rejects null and absent devices, and new devices when addition is not confirmed; the
		/// current device passes even if new.
		/// </summary>
		private bool IsPresentAndConfirmed(WanDevice daDev, bool confirmedDeviceAddition)
		{
			if (daDev == null)
			{
				return false;
			}
			if (!daDev.IsPresent)
			{
				LG.Log(TraceLevel.Info, "Device not present; skip it: {0}", daDev.Name);
				return false;
			}
			if (!daDev.IsCurrent && !confirmedDeviceAddition && daDev.IsNew)
			{
				LG.Log(TraceLevel.Info, "New device, but addition not confirmed; skip it: {0}", daDev.Name);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Not-fresh devices without an IMSI are rejected; devices other than the current one are
		/// accepted without checking ActivityStatus, while the current device is rejected when
		/// Disabled or in OEM use.
		/// </summary>
		private bool IsPresentAndConfirmedAndUsable(WanDevice daDev, bool confirmedDeviceAddition)
		{
			if (!IsPresentAndConfirmed(daDev, confirmedDeviceAddition))
			{
				return false;
			}
			if (!daDev.IsFresh && daDev.LastIMSI == String.Empty)
			{
				LG.Log(TraceLevel.Info, "Device without SIM; skip it: {0}", daDev.Name);
				return false;
			}
			if (!daDev.IsCurrent)
			{
				return true;
			}
			if (daDev.ActivityStatus == ActivityMode.Disabled || daDev.ActivityStatus == ActivityMode.OemUse)
			{
				LG.Log(TraceLevel.Info, "Device not usable; skip it: {0}", daDev.Name);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true only when MWan.SelectDevice was called directly; returns false when nothing
		/// changed or the switch waits for an SDK reset.
		/// </summary>
		private bool SelectComPort(String currentPort, String port, bool force)
		{
			using (new Tracer("Currentport=" + currentPort + ";NewPort="+port+";force="+force))
			{
				if (currentPort == port && !force)
				{
					LG.Log(TraceLevel.Info, "Already on correct port, return.");
					return false;
				}

				// Before any switch, pending SAC work is abandoned, PowerChangeSeen is reset and
				// the port-deselected event is raised.
				SacAbandon();
				PowerChangeSeen = false;
				OnComPortDeselected();

				// For COM ports a connection-reset warning is published with the device model, or
				// its name if the model is empty, or an empty string without a device.
				if (port.StartsWith("COM"))
				{
					string name = string.Empty;
					if (curDev != null)
					{
						if (!String.IsNullOrEmpty(curDev.Model))
						{
							name = curDev.Model;
						}
						else
						{
							name = curDev.Name;
						}
					}
					Galrotro.DataAccessor.Customization.Publisher.Publish(Hotspot.WarnConnectionReset,
						name, name);
				}

				// Direct selection happens when the old port is not a COM port or the card is not
				// flagged unstable, and the SDK is not already resetting; otherwise the port is
				// stored and an SDK reset is requested.
				if ((!currentPort.StartsWith("COM") || (callbacks & CallbackState.CardUnstable) == 0) && WSDK.State != SdkState.Resetting)
				{
					((MWanImplementation)MWan).SelectDevice(port);
					return true;
				}
				// NewPort is read by SelectComPortOnSdkReset, so a later call before the reset
				// completes overwrites the target port.
				NewPort = port;
				WSDK.Reset(SelectComPortOnSdkReset);
				return false;
			}
		}

		/// <summary>
		/// Reset callback that selects the port stored in NewPort.
		/// </summary>
		private bool SelectComPortOnSdkReset(MWan mwan)
		{
			((MWanImplementation)mwan).SelectDevice(NewPort);
			return true;
		}

		/// <summary>
		/// Moves the SDK to the ComPortDeselect port without forcing, so this does nothing when
		/// that port is already selected.
		/// </summary>
		internal void DeselectComPort()
		{
			string port = ComPortDeselect;
			SelectComPort(MWan.SelectedDevice, port, false);
		}

		internal void UpdateComPort()
		{
			if (CurDev == null)
			{
				DeselectComPort();
				return;
			}
			string port;
			// A device in OEM use is routed to ComPortInOemUse instead of its own port.
			if (CurDev.ActivityStatus == ActivityMode.OemUse)
			{
				port = ComPortInOemUse;
			}
			else
			{
				port = CurDev.ComPort;
			}
			SelectComPort(MWan.SelectedDevice, port, false);
		}

		#endregion

		#region SIM security

		/// <summary>
		/// Without SimSettings the state becomes MissingSim and SecureSIM is returned without
		/// reading the bitmask. Lock requests are checked in the order PUK1, PIN1, PIN2, PUK2,
		/// generic lock, so a mask with both PUK1 and PIN1 bits reports PUK1.
		/// </summary>
		private SimSecurity GetSimStatus(MWanEvent wanEvent)
		{
			using (new Tracer(wanEvent))
			{
				if (SimSettings == null)
				{
					LG.Log(TraceLevel.Warning, "GetSimStatus({0}): SimSettings is null", wanEvent.ToString());
					RM.WanConState = State.MissingSim;
					return SimSecurity.SecureSIM;
				}
				if (wanEvent == MWanEvent.SimUnlocked)
				{
					// After a SimUnlocked event the startup phase ends, so later PIN2 requests are
					// only logged.
					unlockAtStartup = false;
					SimSettings.SimLockState = SimLockState.Unlocked;
					RM.SetWanConState(ResourceManager.ExtState.CardUnlocked);
				}

				SimStatus bm = ((MWanImplementation)MWan).GetSimStatusBm();
				if ((bm & SimStatus.Puk1NeededEvent) != 0)
				{
					LG.Log(TraceLevel.Info, "PUK1 request (->GUI)");
					SimSettings.SimLockState = SimLockState.UnlockWithPuk1;
					RM.WanConState = State.Unlocked;
					RM.AddWanEventType(EventType.PUK1Needed);
				}
				else if ((bm & SimStatus.Pin1NeededEvent) != 0)
				{
					SimSettings.SimLockState = SimLockState.UnlockWithPin1;
					RM.WanConState = State.Unlocked;
					RM.AddWanEventType(EventType.PIN1Needed);
				}
				else if ((bm & SimStatus.Pin2NeededEvent) != 0)
				{
					// During startup a PIN2 request is answered with empty PINs and a faked unlock
					// event.
					if (unlockAtStartup)
					{
						LG.Log(TraceLevel.Info, "ignore PIN2 request (initial)");
						((MWanImplementation)MWan).SetPin(string.Empty, string.Empty);
						LG.Log(TraceLevel.Info, "Returned from MWan.SetPin.");
						MWan.FakeCardUnlocked(false);
					}
					else
					{
						LG.Log(TraceLevel.Info, "ignore PIN2 request ({0})", wanEvent.ToString());
					}
				}
				else if ((bm & SimStatus.Puk2NeededEvent) != 0)
				{
					// During startup one PUK2 request is answered with empty PINs; afterwards PUK2
					// reaches the GUI only on a SimLocked event.
					if (unlockAtStartup && ignorePuk2Request)
					{
						LG.Log(TraceLevel.Info, "ignore PUK2 request (first, initial)");
						((MWanImplementation)MWan).SetPin(string.Empty, string.Empty);
						LG.Log(TraceLevel.Info, "Returned from MWan.SetPin.");
						ignorePuk2Request = false;
						MWan.FakeCardUnlocked(false);
					}
					else if (wanEvent == MWanEvent.SimLocked)
					{
						LG.Log(TraceLevel.Info, "PUK2 request (->GUI)");
						SimSettings.SimLockState = SimLockState.UnlockWithPuk2;
						RM.WanConState = State.Unlocked;
						RM.AddWanEventType(EventType.PUK2Needed);
					}
					else
					{
						LG.Log(TraceLevel.Info, "ignore PUK2 request ({0})", wanEvent.ToString());
					}
				}
				else if ((bm & SimStatus.SimLockedEvent) != 0)
				{
					RM.AddWanEventType(EventType.SimProtectionPending);
					LG.Log(TraceLevel.Warning, "Sim locked, unknown (0x{0})", bm.ToString("X"));
				}

				// Security is classified in priority order: not required gives InsecureSIM, PL
				// lock gives NotAllowedSupplier, PIN lock gives SecureSIM, and anything else gives
				// Missing.
				if ((bm & SimStatus.SimSecurityNotRequired) != 0)
				{
					SimSettings.SimSecurity = SimSecurity.InsecureSIM;
				}
				else if ((bm & SimStatus.SimPllocked) != 0)
				{
					SimSettings.SimSecurity = SimSecurity.NotAllowedSupplier;
				}
				else if ((bm & SimStatus.SimPinLocked) != 0)
				{
					SimSettings.SimSecurity = SimSecurity.SecureSIM;
				}
				else
				{
					SimSettings.SimSecurity = SimSecurity.Missing;
				}

				// The result is also stored on the current SIM record when there is one.
				if (CurSim != null)
				{
					CurSim.SimSecurity = SimSettings.SimSecurity;
				}

				RM.AddWanEventType(EventType.SimStatusUpdated);
				LG.Log(TraceLevel.Info, "simStatusBm={0}, SimSettings.SimSecurity={1}", bm.ToString("X"), SimSettings.SimSecurity.ToString());

				return SimSettings.SimSecurity;
			}
		}

		#endregion

		#region Query Available Networks

		/// <summary>
		/// Starts an operator query. A fresh call resets retryQAO, and each retry increments it;
		/// the fourth retry gives up, so at most three retries follow the first query.
		/// </summary>
		internal void QueryAvailableNetworks(bool retrying)
		{
			LG.Log(TraceLevel.Verbose, "QueryAvailableNetworks: retrying={0}; retryQAO={1}", retrying, retryQAO);

			PreferredWanConnection curPref = PreferredWanConnection.Undefined;
			// The current service selection preference is read through the ref argument and stored
			// on CurDev.
			DevSettings.OpServSel.SetServSelPref(ref curPref);
			CurDev.PreferredConnection = curPref;
			DevSettings.OpServSel.UseChosenServSelPref();

			OperatorInfoReadyAdd();
			operatorInfoReceived = false;
			try
			{
				if (!retrying)
				{
					retryQAO = 0;
				}
				else if (++retryQAO > 3)
				{
					// On giving up, the operator-info handler added above is removed, the network
					// list is cleared and NetworksUpdated is raised.
					OperatorInfoReadyRemove();
					RM.ViewingAvailableMobile = false;
					RM.WanEventData.Networks = null;
					RM.AddWanEventType(EventType.NetworksUpdated);
					return;
				}

				((MWanImplementation)MWan).QueryAvailableOperators();
			}
			catch (Exception ex)
			{
				LG.Log(TraceLevel.Error, ex, "QueryAvailableNetworks");
				// The error is logged and rethrown to the caller.
				throw;
			}
		}

		#endregion

		#region static "helper" functions

		/// <summary>
		/// Removes a trailing numeric suffix. "Modem #2" gives "Modem"; "Card Port 12" drops the
		/// digits and the word before them, giving "Card"; "Modem - Port 3" also gives "Modem". A
		/// name that does not end in a digit, including an empty one, is returned unchanged.
		/// </summary>
		private static string MakeFriendlierName(string name)
		{
			int len = name.Length;
			char[] c = name.ToCharArray();
			int i = len;

			while (i > 0 && Char.IsDigit(c[i - 1]))
				--i;
			if (i == len)
				return name;

			if (i > 0 && '#' == c[i - 1])
				--i;
			else
			{
				while (i > 0 && Char.IsSeparator(c[i - 1]))
					--i;
				while (i > 0 && !Char.IsSeparator(c[i - 1]))
					--i;
				while (i > 0 && Char.IsSeparator(c[i - 1]))
					--i;
				if (i > 0 && '-' == c[i - 1])
					--i;
			}
			while (i > 0 && Char.IsSeparator(c[i - 1]))
				--i;

			return name.Substring(0, i);
		}

		/// <summary>
		/// Removes a trailing "(COMn)" with at least one digit and the separators before it: "Modem
		/// (COM12)" gives "Modem", while "Modem (COM)" is returned unchanged.
		/// </summary>
		private static string StripComPort(string name)
		{
			int len = name.Length;
			char[] c = name.ToCharArray();

			if (len > 0 && ')' == c[len - 1])
			{
				int i = len - 1;
				while (i > 0 && Char.IsDigit(c[i - 1]))
					--i;

				if (i < len - 1 && i >= 4
						&& '(' == c[i - 4]
						&& 'C' == c[i - 3]
						&& 'O' == c[i - 2]
						&& 'M' == c[i - 1])
				{
					i -= 4;
					while (i > 0 && Char.IsSeparator(c[i - 1]))
						--i;

					return name.Substring(0, i);
				}
			}
			return name;
		}

		/// <summary>
		/// Decides whether a detected device and a stored device are the same, first by COM port
		/// plus suffix-stripped names, then by name prefix, then by names without COM suffixes plus
		/// hardware ID.
		/// </summary>
		private static bool DevicesAreEqual(MDeviceInfo diDev, WanDevice daiDev)
		{
			string diFriendlyName = diDev.FriendlyName;
			string daiName = daiDev.Name;
			string diComPort = diDev.CommPort;
			string daiComPort = daiDev.ComPort;
			string diHardwareID = string.Empty;
			string daiHardwareID = daiDev.HardwareID;

			// Only the first hardware ID of the detected device is compared.
			if (diDev.HardwareId != null && diDev.HardwareId[0] != null)
				diHardwareID = diDev.HardwareId[0];

			// A detected device without a friendly name never matches.
			if (String.IsNullOrEmpty(diFriendlyName))
				return false;

			diFriendlyName = MakeFriendlierName(diFriendlyName);
			daiName = MakeFriendlierName(daiName);

			// Empty ports are treated as null so that empty and missing ports compare equal.
			if (diComPort == string.Empty)
				diComPort = null;
			if (daiComPort == string.Empty)
				daiComPort = null;

			if (diComPort == daiComPort && diFriendlyName.CompareTo(daiName) == 0)
				return true;

			// allow api to possibly return longer friendly name than nw name (then swap nw and api)
			if ((null == daiComPort && null != diComPort) || (daiComPort == diComPort && daiName.Length < diFriendlyName.Length))
			{
				// After the swap daiName is the longer name; when only the detected device had a
				// port, that port moves to the dai side and diComPort becomes null.
				if (daiComPort != diComPort)
				{
					daiComPort = diComPort;
					diComPort = null;
				}
				String diN = daiName;
				daiName = diFriendlyName;
				diFriendlyName = diN;

				String diH = daiHardwareID;
				daiHardwareID = diHardwareID;
				diHardwareID = diH;
			}

			// if device is serial, or ubs where comport has been reported (by e.g. NDISPROT)
			if (null == diComPort || diComPort == daiComPort)
			{
				// there is no way of knowing the exact friendly name for a 2-comport device
				// instead we'll use this heuristic
				if (daiName.StartsWith(diFriendlyName))
				{
					// Example: "Modem" against "Modem (COM4)" leaves the tail "(COM4)"; digits run
					// from index 4 to index 5, which is the closing bracket, so it matches.
					int diEnd = diFriendlyName.Length;
					while (diEnd < daiName.Length && Char.IsWhiteSpace(daiName, diEnd))
					{
						++diEnd;
					}
					string tail = daiName.Substring(diEnd);
					if (tail == string.Empty)
						return true;
					if (tail.StartsWith("(COM") && tail.EndsWith(")"))
					{
						int i = 4;
						while (i < tail.Length - 1 && Char.IsDigit(tail, i))
						{
							++i;
						}
						if (i == tail.Length - 1)
							return true;
					}
				}
			}

			// if different comports, strip comports from friendly names and compare + check that hw id is equal
			if (daiComPort != diComPort)
			{
				diFriendlyName = StripComPort(diFriendlyName);
				daiName = StripComPort(daiName);

				if (daiName == diFriendlyName && daiHardwareID == diHardwareID)
					return true;
			}

			return false;
		}

		#endregion

		#region Detect Modems
		/// <summary>
		/// DetectAndProbeDevices() - detects available modems
		/// </summary>
		internal void DetectAndProbeDevices(ProbeMethod probing, DeviceType dt)
		{
			// Device detection is retried while the SDK reports SdkNeedsReset; with a limit of 3
			// the post-decrement allows up to four attempts in total.
			const int RECURSIONLIMIT = 3;
			using (new Tracer())
			{
				int retry = RECURSIONLIMIT;
				MDeviceInfoList listDev;
				WanResult w;
				TraceLevel lv;
				do
				{
					lv = TraceLevel.Info;
					listDev = new MDeviceInfoList();
					w = listDev.DetectDevices();
					// The detection tick is stamped on every attempt, including failed ones.
					TickLastDeviceDetection = TickProvider.GetTickCount();
					if (w != WanResult.Ok)
						lv = TraceLevel.Error;
					LG.Log(lv, "DetectDevices: {0}", w);
				}
				while (w == WanResult.SdkNeedsReset && retry-- > 0);

				if (w == WanResult.Ok)
				{
					// Supported devices are only looked up when something was detected; with zero
					// devices the result stays Ok and the WAN list is still updated from the empty
					// list.
					if (listDev.DeviceCount > 0)
					{
						w = listDev.FindSupportedDevices();
						if (w != WanResult.Ok)
							lv = TraceLevel.Error;
						LG.Log(lv, "FindSupportedDevices: {0}", w);
					}
					if (w == WanResult.Ok)
					{
						UpdateWanDeviceListMDIL(listDev, probing, dt);
					}
				}
				listDev.Dispose();
			}
		}
		#endregion
	}
}
