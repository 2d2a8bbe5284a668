/*
 * Connects device-change notifications from ServiceCommunication to the mass-storage conversion
 * and to the device-access layer. It also passes conversion requests from the device classes on to
 * the service. A communicator is obtained once from BaseFactory in the static constructor and
 * carries the three conversion requests. Initialize must be called before device events arrive,
 * and DeInitialize detaches the same handler.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.Core.Contracts;
using Galrotro.DeviceAccess.Factory;
using System.Diagnostics;

namespace Galrotro.BusinessLogic
{
    public static class DAServiceCommunication
    {
        private static readonly IL0ProcessToServiceCommunicator serviceCommunicator;
		
        static DAServiceCommunication()
        {
            serviceCommunicator = BaseFactory.GetInstanceOf<IL0ProcessToServiceCommunicator>();
        }

        public static void Initialize()
        {
            ServiceCommunication.DeviceChange += new EventHandler<DeviceChangeEventArgs>(DeviceChangedEvents);
        }

        public static void DeInitialize()
        {
            // Removing a newly created delegate works because delegates compare by target and
            // method, so it matches the one added in Initialize.
            ServiceCommunication.DeviceChange -= new EventHandler<DeviceChangeEventArgs>(DeviceChangedEvents);
        }

        /// <summary>
        /// Logs a summary of the change, then reacts. Inserted disks set DeviceEventRecd and run
        /// ConvertMassStorageDevices; an interface event is signalled only if that returns true or
        /// the OEM id and the embedded WAN manufacturer match the pair tested. Otherwise any port
        /// insertion or removal sets DeviceEventRecd and signals. With neither, no signal is sent
        /// and DeviceEventRecd is left unchanged.
        /// </summary>
        private static void DeviceChangedEvents(object sender, DeviceChangeEventArgs args)
        {
            if (args == null)
            {
                return;
            }

            // All four lists are read for their Count, so the event source must supply them
            // non-null.
            List<string> devicesInserted = args.InsertedPorts;
            List<string> devicesRemoved = args.RemovedPorts;
            List<string> disksInserted = args.InsertedDisks;
            List<string> disksRemoved = args.RemovedDisks;

            StringBuilder sb = new StringBuilder();
            MobileConnectProfile profile = MisaliaSettings.Profile;
            sb.Append("DeviceChangedEvents: insDisk=" + disksInserted.Count);
            if (disksInserted.Count != 0)
            {
                sb.Append(" (");
                foreach (string name in disksInserted)
                {
                    sb.Append(name + ",");
                }
                // Drops the trailing comma; the guard ensures at least one name was appended.
                // Example: names a and b give " (a,b)".
                sb.Length -= 1;
                sb.Append(")");
            }
            sb.Append(", remDisk=" + disksRemoved.Count);
            if (disksRemoved.Count != 0)
            {
                sb.Append(" (");
                foreach (string name in disksRemoved)
                {
                    sb.Append(name + ",");
                }
                sb.Length -= 1;
                sb.Append(")");
            }

            sb.Append(", insPort=" + devicesInserted.Count);
            if (devicesInserted.Count != 0)
            {
                sb.Append(" (");
                foreach (string name in devicesInserted)
                {
                    sb.Append(name + ",");
                }
                sb.Length -= 1;
                sb.Append(")");
            }
            sb.Append(", remPort=" + devicesRemoved.Count);
            if (devicesRemoved.Count != 0)
            {
                sb.Append(" (");
                foreach (string name in devicesRemoved)
                {
                    sb.Append(name + ",");
                }
                sb.Length -= 1;
                sb.Append(")");
            }

            BusinessLogicLogger.LogMessage(TraceLevel.Verbose, sb.ToString());

            // This check runs after logging, so the summary is written even when no device access
            // instance exists and nothing is signalled.
            IMobileConnectionServices tsd = DeviceAccessFactory.GetInstanceOf<IMobileConnectionServices>();
            if (tsd == null)
            {
                BusinessLogicLogger.LogMessage(TraceLevel.Error, "DeviceChangedEvents: no DeviceAccess Instance");
                return;
            }

            
            // Disk insertions take precedence, so port changes arriving in the same event are not
            // signalled separately.
            if (disksInserted.Count > 0)
            {
                profile.Gui.DeviceEventRecd = true;

                bool converted = ConvertToModem.ConvertMassStorageDevices();
                
                if (converted || (BaseFactory.GetInstanceOf<IHardwareData>().VF_OEMID == "Acer" && 
                        profile.Wans.FirstEmbedded.Manufacturer == "Option"))
                {
                    tsd.Signal(OpCode.InterfaceEvent, 0L);
                }
            }
            else if (devicesInserted.Count > 0 || devicesRemoved.Count > 0)
            {
                profile.Gui.DeviceEventRecd = true;
                tsd.Signal(OpCode.InterfaceEvent, 0L);
            }

            BusinessLogicLogger.LogMessage(TraceLevel.Info, "DeviceEventRecd=" + MisaliaSettings.Profile.Gui.DeviceEventRecd.ToString());
        }

        /// <summary>
        /// The device classes use this to choose between sending a service request and starting a
        /// local helper program.
        /// </summary>
        internal static bool SendingChannelExists()
        {
            return ServiceCommunication.SendingChannelExists;
        }

        internal static void ConvertGalvorioDeviceToModem()
        {
            BusinessLogicLogger.LogMessage(TraceLevel.Verbose, "ConvertGalvorioDeviceToModem");
            serviceCommunicator.ConvertGalvorioDeviceToModem();
		}
		
        internal static void ConvertOptionDeviceToModem()
        {
            BusinessLogicLogger.LogMessage(TraceLevel.Verbose, "ConvertOptionDeviceToModem");
            serviceCommunicator.ConvertOptionDeviceToModem();
		}

        internal static void ConvertZteDeviceToModem()
        {
            BusinessLogicLogger.LogMessage(TraceLevel.Verbose, "ConvertZteDeviceToModem");
            serviceCommunicator.ConvertZteDeviceToModem();
        }
    }
}
