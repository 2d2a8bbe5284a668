/*
 * Runs the add-WAN-device flow. Selected records the user's device type. Search then keeps
 * converting mass-storage modems and probing for devices until one is found or the user cancels,
 * and Completed or Cancel settles the shared DM.AddingWanDevice state and the profile's WAN list.
 * Cancelled may be called while Search is looping: if the loop is running it sees the cancelled
 * flag and calls Cancel itself, otherwise Cancel is posted to the main thread through
 * SY.RequestSync. Completed and Cancel are the only places here that set AddingWanDevice back to
 * NotAdding.
 */
namespace QUALALIA.ConnectionServices
{
    using Galrotro.DataAccessor;
    using System.Diagnostics;
    using System.Threading;
    using Galrotro.Data;

    internal sealed class AddDeviceDialog
    {
        /// <summary>
        /// Read by the Search loop after each convert and probe step, so setting it through
        /// Cancelled stops the loop once the current convert, probe or 3000 ms sleep finishes.
        /// </summary>
        private bool cancelled;                 // cancelled by user
        /// <summary>
        /// True only while Search is inside its loop; Cancelled uses it to decide whether the loop
        /// or the main thread performs Cancel.
        /// </summary>
        private bool waiting;                   // sync with main thread
        /// <summary>
        /// DTNULL means no selection: Search then probes completely and FilterNotSelected removes
        /// nothing.
        /// </summary>
        private DeviceType selectedDeviceType;  // user's selection
        /// <summary>
        /// Set to All here and never changed, so each search's converter covers every model from
        /// First to OptionZCDFlashback.
        /// </summary>
        private MassStorageModel modelToConvert;
        private MassStorageConverter converter;

        private static ObraTo CS
        {
            get { return ObraTo.CS; }
        }

        private static Synchronizer SY
        {
            get { return ObraTo.SY; }
        }

        private static DeviceManager DM
        {
            get { return ObraTo.DM; }
        }

        private static SessionManager SM
        {
            get { return ObraTo.SM; }
        }

        private static ResourceManager RM
        {
            get { return ObraTo.RM; }
        }

        private static Galrotro.LogEngine.Logger LG
        {
            get
            {
                return ObraTo.logger;
            }
        }

        internal AddDeviceDialog()
        {
            this.cancelled = false;
            this.selectedDeviceType = DeviceType.DTNULL;
            this.modelToConvert = MassStorageModel.All;
        }
     
        private bool FilterNew(WAN daDev)
        {
            return daDev.IsNew;
        }

        /// <summary>
        /// Matches new WANs whose type differs from the selected one. Example: selection X with new
        /// WANs of types X and Y removes only the Y entry. With DTNULL nothing matches, so all new
        /// devices are kept.
        /// </summary>
        private bool FilterNotSelected(WAN daDev)
        {
            return daDev.IsNew
                && this.selectedDeviceType != DeviceType.DTNULL
                && daDev.Type != this.selectedDeviceType;
        }

        /// <summary>
        /// Carries Cancel to the main thread; Execute expects the dialog passed to SY.RequestSync
        /// as its sender and calls the private Cancel on it.
        /// </summary>
        class CancelSyncEventArgs : QUALALIA.ConnectionServices.SyncEventArgs
        {
            public override void Execute(object sender)
            {
                AddDeviceDialog add = (AddDeviceDialog)sender;
                add.Cancel();
            }
        }

        /// <summary>
        /// Marks an add as in progress and calls SetIsNew(false) on the profile's WANs; Search
        /// calls it only when no add was already running.
        /// </summary>
        internal void Watch()
        {
            using (Galrotro.LogEngine.Tracer trace = new Galrotro.LogEngine.Tracer())
            {
                DM.AddingWanDevice = AddingState.Adding;
                MisaliaSettings.Profile.Wans.SetIsNew(false);
            }
        }

        /// <summary>
        /// Only the device type is kept; the connectivity type is logged and then dropped.
        /// </summary>
        internal void Selected(ConnectivityType ct, DeviceType dt)
        {
            using (Galrotro.LogEngine.Tracer trace = new Galrotro.LogEngine.Tracer())
            {
                LG.Log(TraceLevel.Info, "ConnectivityType=" + ct + "; DeviceType=" + dt);
                this.selectedDeviceType = dt;
            }
        }

        /// <summary>
        /// Returns true when a device was found and false when cancelled; on success the
        /// AddingWanDevice state left by DetectAndProbeDevices stays in place for Completed.
        /// </summary>
        internal bool Search()
        {
            using (Galrotro.LogEngine.Tracer trace = new Galrotro.LogEngine.Tracer())
            {
                this.waiting = true;

                QUALALIA.ConnectionServices.ProbeMethod probeMethod;

                // Unrestricted probing when there is no selection or the selection is DTALVOZO;
                // any other selected type excludes unsupported new devices.
                if (this.selectedDeviceType == DeviceType.DTALVOZO
                    || this.selectedDeviceType == DeviceType.DTNULL)
                {
                    probeMethod = ProbeMethod.Complete;
                }
                else
                {
                    probeMethod = ProbeMethod.ExcludeUnsupportedNewDevices;
                }

                if (DM.AddingWanDevice == AddingState.NotAdding)
                {
                    this.Watch();
                }

                // A new converter per search builds new device objects, so their cached registry
                // checks start over.
                this.converter = new MassStorageConverter(this.modelToConvert);

                // Each pass converts and then probes. It ends on KnownDeviceInserted,
                // NewDeviceNotConfirmed or cancel, and otherwise waits 3000 ms and repeats.
                do
                {
                    this.converter.Convert();

                    // Checked right after conversion so that a cancel skips the probe.
                    if (this.cancelled)
                    {
                        break;
                    }

                    DM.DetectAndProbeDevices(probeMethod, this.selectedDeviceType);

                    if (DM.AddingWanDevice == AddingState.KnownDeviceInserted
                        || DM.AddingWanDevice == AddingState.NewDeviceNotConfirmed
                        || this.cancelled)
                    {
                        break;
                    }

                    Thread.Sleep(3000);
                }
                while (!this.cancelled);

                // Cleared before Cancel runs, so a later Cancelled call takes the main-thread path
                // instead of relying on this loop.
                this.waiting = false;

                if (this.cancelled)
                {
                    this.Cancel();
                    return false;
                }

                // Drops new devices that don't match the user's selection and keeps new ones of
                // the chosen type.
                MisaliaSettings.Profile.Wans.Remove(new WANs.RemoveFilter(this.FilterNotSelected));

                RM.AddWanEventType(EventType.NewWanDevice);

                return true; // to CompleteInsertionAppIndication
            }
        }

        /// <summary>
        /// Returns early once the state is NotAdding, so a repeat call after a cancel or completion
        /// does nothing.
        /// </summary>
        private void Cancel()
        {
            if (DM.AddingWanDevice == AddingState.NotAdding)
            {
                return;
            }

            using (Galrotro.LogEngine.Tracer trace = new Galrotro.LogEngine.Tracer())
            {
                // New WANs are removed before the flags are reset, because FilterNew selects
                // entries by IsNew.
                MisaliaSettings.Profile.Wans.Remove(new WANs.RemoveFilter(this.FilterNew));
                DM.AddingWanDevice = AddingState.NotAdding;
                MisaliaSettings.Profile.Wans.SetIsNew(false);
                DM.EstablishCurrentDevice(null);
                RM.AddWanEventType(EventType.AddNewWanCancel);
            }
        }

        /// <summary>
        /// Returns true when Search's loop will handle the cancel itself, and false when the cancel
        /// was posted to the main thread.
        /// </summary>
        internal bool Cancelled()
        {
            using (Galrotro.LogEngine.Tracer trace = new Galrotro.LogEngine.Tracer())
            {
                this.cancelled = true;

                if (!this.waiting)
                {
                    // Need to change state from main thread, to avoid
                    // race a Advanced\Confirm event trying to change
                    // V$connectType
                    SY.RequestSync(this, new CancelSyncEventArgs());               
                }

                return this.waiting;
            }
        }

        internal void Completed()
        {
            using (Galrotro.LogEngine.Tracer trace = new Galrotro.LogEngine.Tracer())
            {
                // NetworkAvailable wins when both callback flags are set; when neither is set, the
                // connection state is left as it is.
                if ((DM.Callbacks & CallbackState.NetworkAvailable) != 0)
                {
                    RM.SetWanConState(ResourceManager.ExtState.NetworkAvailable);
                }
                else if ((DM.Callbacks & CallbackState.NoService) != 0)
                {
                    RM.WanConState = Galrotro.Data.State.NoService;
                }

                // this will set the back to Advanced Dialog Confirm New Device,
                // if MD.LookForDevice detected something new on its last scan.
                if (DM.AddingWanDevice == AddingState.NewDeviceNotConfirmed)
                {                       
                    // EstablishCurrentDevice below sees this confirmed state; it is reset to
                    // NotAdding only afterwards.
                    DM.AddingWanDevice = AddingState.NewDeviceConfirmed;
                }

                // It should point to the new device now that the WM
                // registry and RAS have been written, so now we'll want
                // to query WM and reestablish the current device.
                DM.EstablishCurrentDevice(null);

                // We're done here- reset the NEW flags
                MisaliaSettings.Profile.Wans.SetIsNew(false);
                // Ends the add; together with Cancel, this is the only reset to NotAdding here.
                DM.AddingWanDevice = AddingState.NotAdding;
            }

        }
    }
}
