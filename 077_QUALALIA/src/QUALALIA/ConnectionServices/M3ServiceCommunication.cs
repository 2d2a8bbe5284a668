namespace QUALALIA.ConnectionServices
{
    using System;
    using System.Text;

    using Galrotro.Data;
    using Galrotro.DataAccessor;
    using Galrotro.NtServiceMessaging;

    using TraceLevel = System.Diagnostics.TraceLevel;

    /// <summary>
    /// Used to wrap all calls to the service communication library so that it
    /// does not leak outside of connection services.
    /// </summary>
    public static class M3ServiceCommunication
    {
        #region Interface methods

        /// <summary>
        /// Hook events.
        /// </summary>
        public static void Initialize()
        {
            // Calling this twice without DeInitialize attaches the handler twice, so every device
            // change would be logged and signalled twice.
            ServiceCommunication.DeviceChange += DeviceChangedEvents;
        }

        /// <summary>
        /// Unhook events.
        /// </summary>
        public static void DeInitialize()
        {
            // Removing a handler that is not attached does nothing, so calling this without
            // Initialize is harmless.
            ServiceCommunication.DeviceChange -= DeviceChangedEvents;
        }
        #endregion

        #region Service Communication DeviceChanged event handlers

        /// <summary>
        /// Handler for the dev changed events.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="Galrotro.Data.DeviceChangeEventArgs"/> instance containing the event data.</param>
        internal static void DeviceChangedEvents(object sender, DeviceChangeEventArgs args)
        {
            // A null event is ignored completely: nothing is logged and DeviceEventRecd is left as
            // it was.
            if (args == null)
            {
                return;
            }

            // All four lists must be non-null, because each one's Count is read below.
            var ins = args.InsertedPorts;
            var rem = args.RemovedPorts;
            var insDisks = args.InsertedDisks;
            var remDisks = args.RemovedDisks;

            //// Maintain a log of the events.
            var m = new StringBuilder();

            var data = MisaliaSettings.Profile;
            m.Append("DeviceChangedEvents: insDisk=" + insDisks.Count);
            if (insDisks.Count != 0)
            {
                m.Append(" (");
                foreach (var d in insDisks)
                {
                    m.Append(d + ",");
                }

                // This drops the trailing comma the loop leaves. It only runs when there is at
                // least one entry, so one character is always there to remove. For example, two
                // disks a and b give " (a,b)".
                m.Length -= 1;
                m.Append(")");
            }

            m.Append(", remDisk=" + remDisks.Count);
            if (remDisks.Count != 0)
            {
                m.Append(" (");
                foreach (var d in remDisks)
                {
                    m.Append(d + ",");
                }

                m.Length -= 1;
                m.Append(")");
            }

            m.Append(", insPort=" + ins.Count);
            if (ins.Count != 0)
            {
                m.Append(" (");
                foreach (var p in ins)
                {
                    m.Append(p + ",");
                }

                m.Length -= 1;
                m.Append(")");
            }

            m.Append(", remPort=" + rem.Count);
            if (rem.Count != 0)
            {
                m.Append(" (");
                foreach (var p in rem)
                {
                    m.Append(p + ",");
                }

                m.Length -= 1;
                m.Append(")");
            }

            // This is logged for every event, even when all four counts are zero.
            ObraTo.logger.Log(TraceLevel.Verbose, m.ToString());

            var singleThreadCalls = new M3SingleThreadCalls();
            // Disk insertion takes priority. When disks and ports change in the same event, only
            // this branch runs, and it always sends DummyDeviceNotification first.
            if (insDisks.Count > 0)
            {
                data.Gui.DeviceEventRecd = true;
                singleThreadCalls.Signal(OpCode.DummyDeviceNotification, 0);

                //// Signal the OemCheck option in Acer builds.
                if (EnvironmentData.GetInstance().Hardware.VF_OEMID == "Acer"
                    && data.Wans.FirstEmbedded.Manufacturer == "Option")
                {
                    singleThreadCalls.Signal(OpCode.OemCheckNotification, 0);
                }
            }
            else if (ins.Count > 0 || rem.Count > 0)
            {
                // Port insertion or removal without a disk insertion always sends
                // OemCheckNotification. A disk removal on its own sets no flag and sends no
                // signal.
                data.Gui.DeviceEventRecd = true;
                singleThreadCalls.Signal(OpCode.OemCheckNotification, 0);
            }

            // DeviceEventRecd is only ever set to true here, so this may log a value left over
            // from an earlier event.
            ObraTo.logger.Log(TraceLevel.Info, "DeviceEventRecd=" + MisaliaSettings.Profile.Gui.DeviceEventRecd.ToString());
        }
        #endregion

        /// <summary>
        /// Determines whether [WCF CS service communication channel] [sending channel exists].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [send channel exists]; otherwise, <c>false</c>.
        /// </returns>
        public static bool SendingChannelExists()
        {
            return ServiceCommunication.SendingChannelExists;
        }

        /// <summary>
        /// Sends a Device converted DeviceManagerProcessCommand message to DeviceAcces service private port.
        /// </summary>
        /// <param name="cmd">The cmd.</param>
        public static void SendConvertOrder(string cmd)
        {
            ObraTo.logger.Log(TraceLevel.Verbose, "SendConvertOrder: cmd=" + cmd);
            // The command string is passed on unchanged and is also written in full to the Verbose
            // log.
            var message = new DeviceManagerProcessCommand(DeviceManagerProcessCommand.CommandType.SendConvertCommand, cmd);
            ServiceCommunication.SendMessage(message);
        }
    }
}
