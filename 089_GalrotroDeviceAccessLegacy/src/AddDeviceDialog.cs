/*
 * Drives the adding of a WAN device: Selected records the chosen type, Search probes every three
 * seconds until a known device is inserted or an unconfirmed new one appears, and Completed or
 * Cancel ends the flow. The device manager's AddingWanDevice state and the profile's WAN list are
 * shared with the rest of the program. Watch moves that state to Adding, and Completed and Cancel
 * return it to NotAdding.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Legacy
{
	internal sealed class AddDeviceDialog
	{
		private Boolean cancelled;

		/// <summary>
		/// True only while Search is polling, which tells Cancelled whether Search will do the
		/// cleanup itself.
		/// </summary>
		private Boolean waiting;

		/// <summary>
		/// Invalid means nothing was chosen, so Search probes completely and keeps every new
		/// device.
		/// </summary>
		private DeviceType selectedDeviceType;

		private static ObraTo CS
		{
			get
			{
				return ObraTo.CS;
			}
		}

		private static Synchronizer SY
		{
			get
			{
				return ObraTo.SY;
			}
		}

		private static DeviceManager DM
		{
			get
			{
				return ObraTo.DM;
			}
		}

		private static SessionManager SM
		{
			get
			{
				return ObraTo.SM;
			}
		}

		private static ResourceManager RM
		{
			get
			{
				return ObraTo.RM;
			}
		}

		private static Logger LG
		{
			get
			{
				return ObraTo.logger;
			}
		}

		internal AddDeviceDialog()
		{
			this.cancelled = false;
			this.selectedDeviceType = DeviceType.Invalid;
		}

		private Boolean FilterNew(WanDevice daDev)
		{
			return daDev.IsNew;
		}

		private Boolean FilterNotSelected(WanDevice daDev)
		{
			// Example: with type A chosen, a new type-B device returns true and Search removes it,
			// while an older type-B device returns false and stays.
			if (daDev.IsNew && this.selectedDeviceType != DeviceType.Invalid && daDev.Type != this.selectedDeviceType)
			{
				return true;
			}
			return false;
		}

		internal void Watch()
		{
			using (Tracer tracer = new Tracer())
			{
				DM.AddingWanDevice = AddingState.Adding;
				MisaliaSettings.Profile.Wans.SetIsNew(false);
			}
		}

		internal void Selected(ConnectivityType ct, DeviceType dt)
		{
			using (Tracer tracer = new Tracer())
			{
				LG.Log(TraceLevel.Info, string.Concat(new object[] { "ConnectivityType=", ct, "; DeviceType=", dt }));
				this.selectedDeviceType = dt;
			}
		}

		internal Boolean Search()
		{
			Boolean flag;
			using (Tracer tracer = new Tracer())
			{
				this.waiting = true;
				// Generic data cards and an empty selection use the complete probe.
				ProbeMethod probeMethod = (this.selectedDeviceType == DeviceType.DataCardGeneric || this.selectedDeviceType == DeviceType.Invalid ? ProbeMethod.Complete : ProbeMethod.ExcludeUnsupportedNewDevices);
				if (DM.AddingWanDevice == AddingState.NotAdding)
				{
					this.Watch();
				}
				do
				{
					if (this.cancelled)
					{
						break;
					}
					DM.DetectAndProbeDevices(probeMethod, this.selectedDeviceType);
					// Either of these states means a device was found; otherwise the loop sleeps
					// and probes again.
					if (DM.AddingWanDevice == AddingState.KnownDeviceInserted || DM.AddingWanDevice == AddingState.NewDeviceNotConfirmed || this.cancelled)
					{
						break;
					}
					System.Threading.Thread.Sleep(3000);
				}
				while (!this.cancelled);
				this.waiting = false;
				if (this.cancelled)
				{
					this.Cancel();
					flag = false;
				}
				else
				{
					MisaliaSettings.Profile.Wans.Remove(new WanDevices.RemoveFilter(this.FilterNotSelected));
					RM.AddWanEventType(EventType.WanDeviceInserted);
					flag = true;
				}
			}
			return flag;
		}

		private void Cancel()
		{
			if (DM.AddingWanDevice == AddingState.NotAdding)
			{
				return;
			}
			using (Tracer tracer = new Tracer())
			{
				MisaliaSettings.Profile.Wans.Remove(new WanDevices.RemoveFilter(this.FilterNew));
				DM.AddingWanDevice = AddingState.NotAdding;
				MisaliaSettings.Profile.Wans.SetIsNew(false);
				DM.EstablishCurrentDevice();
				RM.AddWanEventType(EventType.WanDeviceRemoved);
			}
		}

		internal Boolean Cancelled()
		{
			Boolean flag;
			using (Tracer tracer = new Tracer())
			{
				this.cancelled = true;
				if (!this.waiting)
				{
					// No Search is running, so the cleanup is queued through the synchronizer,
					// which calls Cancel through CancelSyncEventArgs.
					SY.RequestSync((Object)this, new CancelSyncEventArgs());
				}
				// True means the running Search will handle the cancellation itself.
				flag = this.waiting;
			}
			return flag;
		}

		internal void Completed()
		{
			using (Tracer tracer = new Tracer())
			{
				// NetworkAvailable takes precedence when both callback bits are set.
				if ((DM.Callbacks & CallbackState.NetworkAvailable) != 0)
				{
					RM.SetWanConState(ResourceManager.ExtState.NetworkAvailable);
				}
				else if ((DM.Callbacks & CallbackState.NoService) != 0)
				{
					RM.WanConState = State.NoService;
				}
				// The device is marked confirmed before EstablishCurrentDevice runs, and the state
				// returns to NotAdding only after that call.
				if (DM.AddingWanDevice == AddingState.NewDeviceNotConfirmed)
				{
					DM.AddingWanDevice = AddingState.NewDeviceConfirmed;
				}
				DM.EstablishCurrentDevice();
				MisaliaSettings.Profile.Wans.SetIsNew(false);
				DM.AddingWanDevice = AddingState.NotAdding;
			}
		}

		private class CancelSyncEventArgs : SyncEventArgs
		{
			public override void Execute(Object sender)
			{
				AddDeviceDialog daAdd = (AddDeviceDialog)sender;
				daAdd.Cancel();
			}
			public CancelSyncEventArgs()
			{}
		}
	}
}
