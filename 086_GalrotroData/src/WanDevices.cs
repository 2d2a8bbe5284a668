/*
 * Models the wireless WAN hardware that the client knows about. WanDevice holds one device's
 * identity, versions, SIM PIN settings, connection preferences and runtime flags. WanDevices keeps
 * a list of them behind a private lock. Readers can take the list itself through WanDeviceList, or
 * use GetDevices to copy its entries into their own list, optionally as per-field copies made by
 * the internal copy constructor. SetDevices and the WanDeviceList setter replace the contents in
 * place, so the list object is never swapped, and Current returns the first device flagged
 * IsCurrent.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Galrotro.Data
{
    /// <summary>
    /// Serializable both as XML and through the runtime Serializable attribute; only Id is an XML
    /// attribute, and members marked XmlIgnore exist only at runtime.
    /// </summary>
    [ComVisible(false)]
    [Serializable]
    public sealed class WanDevice
    {
        private ConnectivityType connectivity;
        /// <summary>
        /// Dualmode / CDMA connectivity
        /// </summary>
        public ConnectivityType Connectivity
        {
            get { return connectivity; }
            set { connectivity = value; }
        }

        private bool disableOnExit;
        /// <summary>
        /// Disable wireless when the client closes
        /// </summary>
        public bool DisableOnExit
        {
            get { return disableOnExit; }
            set { disableOnExit = value; }
        }

        private string driverVersion;
        /// <summary>
        /// Driver version current to the device
        /// </summary>
        public string DriverVersion
        {
            get { return driverVersion; }
            set { driverVersion = value; }
        }

        private bool enableOnStart;
        /// <summary>
        /// True to enable wireless device automatically when the client starts
        /// </summary>
        public bool EnableOnStart
        {
            get { return enableOnStart; }
            set { enableOnStart = value; }
        }

        private string firmwareVersion;
        /// <summary>
        /// Firmware version current to the device
        /// </summary>
        public string FirmwareVersion
        {
            get { return firmwareVersion; }
            set { firmwareVersion = value; }
        }

        private string hardwareID;
        /// <summary>
        /// The hardware ID of the wireless device
        /// </summary>
        public string HardwareID
        {
            get { return hardwareID; }
            set { hardwareID = value; }
        }

        private Guid id;
        /// <summary>
        /// The Guid ID assigned to this device by the client
        /// </summary>
        [XmlAttribute("Id")]
        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }

        private string imei;
        /// <summary>
        /// International Mobile Equipment Identity of the wireless device
        /// </summary>
        public string IMEI
        {
            get { return imei; }
            set { imei = value; }
        }

        private bool keepDisabled;
        /// <summary>
        /// True to keep the device disbaled at all times
        /// </summary>
        public bool KeepDisabled
        {
            get { return keepDisabled; }
            set { keepDisabled = value; }
        }

        private string manufacturer;
        /// <summary>
        /// Manufacturer of the device
        /// </summary>
        public string Manufacturer
        {
            get { return manufacturer; }
            set { manufacturer = value; }
        }

        private string model;
        /// <summary>
        /// Model number of the device
        /// </summary>
        public string Model
        {
            get { return model; }
            set { model = value; }
        }

        private string name;
        /// <summary>
        /// The name of the device assigned by the operating system
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Plain text field that ToString leaves out.
        /// </summary>
        private string pinCode;
        /// <summary>
        /// PIN code for the device's SIM
        /// </summary>
        public string PinCode
        {
            get { return pinCode; }
            set { pinCode = value; }
        }

        /// <summary>
        /// Holds PreferredWanConnection flags; defaults to NotSupported (0), as does SuppConnPrefs.
        /// </summary>
        private PreferredWanConnection preferredConnection;
        /// <summary>
        /// Preferred wireless connection type
        /// </summary>
        public PreferredWanConnection PreferredConnection
        {
            get { return preferredConnection; }
            set { preferredConnection = value; }
        }

        private bool savePin;
        /// <summary>
        /// Save the PIN
        /// </summary>
        public bool SavePin
        {
            get { return savePin; }
            set { savePin = value; }
        }

        private PreferredWanConnection suppConnPrefs;
        /// <summary>
        /// Supported wireless connection preferences
        /// </summary>
        public PreferredWanConnection SuppConnPrefs
        {
            get { return suppConnPrefs; }
            set { suppConnPrefs = value; }
        }

        private DeviceType type;
        /// <summary>
        /// Device Type, e.g. embedded, pccard etc.
        /// </summary>
        public DeviceType Type
        {
            get { return type; }
            set { type = value; }
        }

        #region xml-ignore

        private ActivityMode activityStatus;
        /// <summary>
        /// Yet to be named for public comprehension / to be widely used
        /// </summary>
        [XmlIgnore]
        public ActivityMode ActivityStatus
        {
            get { return activityStatus; }
            set { activityStatus = value; }
        }

        /// <summary>
        /// Position of the device in the API's device list, and whether it is the default one (the API, 132, sets them).
        /// </summary>
        [XmlIgnore]
        public int Index { get; set; }

        /// <summary>
        /// Neither Index nor IsDefault is copied by the copy constructor, so a clone made by
        /// GetDevices has Index 0 and IsDefault false.
        /// </summary>
        [XmlIgnore]
        public bool IsDefault { get; set; }

        /// <summary>
        /// Excluded from XML, so after a round trip every device reads false here and
        /// WanDevices.Current returns null until a device is flagged again.
        /// </summary>
        private bool isCurrent;
        /// <summary>
        /// True if this is the current device
        /// </summary>
        [XmlIgnore]
        public bool IsCurrent
        {
            get { return isCurrent; }
            set { isCurrent = value; }
        }

        #endregion

        /// <summary>
        /// Chains with Guid.Empty, DeviceType.None and an empty name, so the null-name check always
        /// passes on this path.
        /// </summary>
        public WanDevice()
            : this(Guid.Empty, DeviceType.None, String.Empty)
        {
        }

        /// <summary>
        /// Rejects a null name with ArgumentNullException; every other string starts empty, the
        /// enums start at NotSupported or Unknown, and the flags start false.
        /// </summary>
        internal WanDevice(Guid id, DeviceType type, string deviceName)
        {
            if (deviceName == null) { throw new ArgumentNullException("deviceName"); }

            this.connectivity = ConnectivityType.Unknown;
            this.disableOnExit = false;
            this.driverVersion = String.Empty;
            this.enableOnStart = false;
            this.firmwareVersion = String.Empty;
            this.hardwareID = String.Empty;
            this.id = id;
            this.imei = String.Empty;
            this.keepDisabled = false;
            this.manufacturer = String.Empty;
            this.model = String.Empty;
            this.name = deviceName;
            this.pinCode = String.Empty;
            this.preferredConnection = PreferredWanConnection.NotSupported;
            this.savePin = false;
            this.suppConnPrefs = PreferredWanConnection.NotSupported;
            this.type = type;
            this.activityStatus = ActivityMode.Unknown;
            this.isCurrent = false;
        }

        /// <summary>
        /// Copies all nineteen backing fields one by one; strings and enums are shared as values,
        /// while the auto-properties Index and IsDefault are not copied.
        /// </summary>
        internal WanDevice(WanDevice right)
        {
            this.connectivity = right.connectivity;
            this.disableOnExit = right.disableOnExit;
            this.driverVersion = right.driverVersion;
            this.enableOnStart = right.enableOnStart;
            this.firmwareVersion = right.firmwareVersion;
            this.hardwareID = right.hardwareID;
            this.id = right.id;
            this.imei = right.imei;
            this.keepDisabled = right.keepDisabled;
            this.manufacturer = right.manufacturer;
            this.model = right.model;
            this.name = right.name;
            this.pinCode = right.pinCode;
            this.preferredConnection = right.preferredConnection;
            this.savePin = right.savePin;
            this.suppConnPrefs = right.suppConnPrefs;
            this.type = right.type;
            this.activityStatus = right.activityStatus;
            this.isCurrent = right.isCurrent;
        }

        /// <summary>
        /// Returns several lines joined with Environment.NewLine and writes booleans through
        /// Utilities.TF; PinCode, Id, Index and IsDefault are not part of the text.
        /// </summary>
        public override string ToString()
        {
            return "WAN N=" + this.Name + Environment.NewLine
            + " IMEI=" + this.IMEI + ";Type=" + this.Type + ";SavePin=" + Utilities.TF(this.SavePin) + Environment.NewLine
            + " HWID=" + this.HardwareID + " FW=" + this.FirmwareVersion + " Driver=" + this.DriverVersion + Environment.NewLine
            + " Man=" + this.Manufacturer + ";Model=" + this.Model + ";Conn=" + this.Connectivity + Environment.NewLine
            + ";Mode=" + this.ActivityStatus + Environment.NewLine
            + " EnableOnStart=" + Utilities.TF(this.EnableOnStart) + ";DisableOnExit=" + Utilities.TF(this.DisableOnExit)
            + ";KeepDisabled=" + Utilities.TF(this.KeepDisabled) + Environment.NewLine
            + " Current=" + Utilities.TF(this.IsCurrent)
            + ";PrefConn=" + this.PreferredConnection + " SuppPrefs=" + this.SuppConnPrefs;
        }
    }


    [ComVisible(false)]
    [Serializable, TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class WanDevices
    {

        #region Lists and locks
        /// <summary>
        /// Readonly, so every method below works on the same list instance that the constructor
        /// created.
        /// </summary>
        private readonly List<WanDevice> deviceList;

        /// <summary>
        /// A list of wan devices that was gathered by the client
        /// </summary>
        [XmlElement("Wan", typeof(WanDevice))]
        public List<WanDevice> WanDeviceList
        {
            // Hands out the live internal list rather than a copy, so changes made through it show
            // up in Current, GetDevices and ToString.
            get { return this.deviceList; }
            set 
            {
                // A null value becomes an empty list, so assigning null clears the devices instead
                // of throwing like SetDevices.
                if (value == null) { value = new List<WanDevice>(); }

                this.SetDevices(value); 
            }
        }

        /// <summary>
        /// Private and readonly; Current, GetDevices, SetDevices, Clear and ToString all lock on
        /// this one object.
        /// </summary>
        private readonly object deviceListLock;
        #endregion

        /// <summary>
        /// Current wide area network device. May be null.
        /// </summary>
        [XmlIgnore]
        public WanDevice Current
        {
            // Scans the list in order under the lock and returns the first match, so if several
            // devices are flagged, the earliest wins. The device comes back without being copied,
            // and null means none is current.
            get
            {
                lock (this.deviceListLock)
                {
                    foreach (WanDevice device in this.deviceList)
                    {
                        if (device.IsCurrent)
                        {
                            return device;
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Clears the caller's list first, so an empty device list leaves it empty. Null entries
        /// are skipped; for example [A, null, B] with cloned true yields copies of A and B, while
        /// cloned false adds the same A and B instances.
        /// </summary>
        public void GetDevices(bool cloned, IList<WanDevice> devices)
        {
            if (devices == null) { throw new ArgumentNullException("devices"); }

            // Runs before the lock is taken; only the read of deviceList is guarded.
            devices.Clear();

            WanDevice newDevice;

            lock (this.deviceListLock)
            {
                foreach (WanDevice device in this.deviceList)
                {
                    if (device != null)
                    {
                        if (cloned)
                        {
                            newDevice = new WanDevice(device);
                        }
                        else
                        {
                            newDevice = device;
                        }

                        devices.Add(newDevice);
                    }
                }
            }
        }

        /// <summary>
        /// Null input throws here, unlike the property setter.
        /// </summary>
        internal void SetDevices(IEnumerable<WanDevice> devices)
        {
            if (devices == null) { throw new ArgumentNullException("devices"); }

            lock (this.deviceListLock)
            {
                // Snapshots the input before clearing, so passing deviceList itself (for example
                // WanDeviceList = WanDeviceList) keeps its items instead of losing them to Clear.
                List<WanDevice> items = new List<WanDevice>(devices);
                this.deviceList.Clear();
                this.deviceList.AddRange(items);
            }
        }

        /// <summary>
        /// Empties the list in place; the list instance stays the same.
        /// </summary>
        internal void Clear()
        {
            lock (this.deviceListLock)
            {
                this.deviceList.Clear();
            }
        }

        /// <summary>
        /// Both readonly fields are created here; everything else in the class assumes they are
        /// non-null.
        /// </summary>
        public WanDevices()
        {
            this.deviceList = new List<WanDevice>();
            this.deviceListLock = new object();
        }

        /// <summary>
        /// Writes one block per device, each ending in a line break, and returns an empty string
        /// for an empty list. Any exception thrown while building is returned as text starting with
        /// Error: instead of being propagated.
        /// </summary>
        public override string ToString()
        {
            try
            {
                // 600 is only the starting capacity; the builder grows as needed.
                StringBuilder browdiesSB = new StringBuilder(600);

                lock (this.deviceListLock)
                {
                    foreach (WanDevice dev in this.deviceList)
                    {
                        browdiesSB.AppendLine(dev.ToString());
                    }

                    return browdiesSB.ToString();
                }
            }
            catch (Exception e)
            {
                return "Error: " + e.ToString();
            }
        }
    }

}
