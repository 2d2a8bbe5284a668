using System;
using System.Xml.Serialization;
using Galrotro.Common;

namespace Galrotro.Data
{
    /// <summary>
    /// This class represents a single WAN NIC configuration.
    /// </summary>
    [Serializable]
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public sealed class WAN
    {
        /// <summary>
        /// Placeholder IMSI. IsValidImsi treats it the same as null or empty.
        /// </summary>
        public const string UnknownImsi = "-";

        /// <summary>
        /// The flipping of ActivityStatus on HSDPA Option device removes/inserts the device from the system. 
        /// </summary>
        private ActivityMode activityStatus;

        /// <summary>
        /// Gets/Sets the activity status of the device.
        /// </summary>
        [XmlIgnore]
        public ActivityMode ActivityStatus
        {
            get
            {
                return this.activityStatus;
            }
            set
            {
                // This setter and several others call SetValue without taking WANs.LockMe
                // themselves. SetValue takes the lock only for its comparison, not for the field
                // write.
                activityStatus = this.SetValue<ActivityMode>("ActivityStatus", ref activityStatus, ref value);
            }
        }

        [XmlIgnore]
        public CUD Action
        {
            get;
            set;
        }

        private string comPort;

        public string ComPort
        {
            get
            {
                return comPort;
            }
            set
            {
                comPort = this.SetValue<string>("ComPort", ref comPort, ref value);
            }
        }

        private ConnectivityType connectivity;

        public ConnectivityType Connectivity
        {
            get
            {
                return connectivity;
            }
            set
            {
				// make this thread safe!!!
                lock (WANs.LockMe)
                {
                    connectivity = this.SetValue<ConnectivityType>("Connectivity", ref connectivity, ref value);
                }
            }
        }

        private bool disableOnExit;

        public bool DisableOnExit
        {
            get
            {
                return disableOnExit;
            }
            set
            {
				// make this thread safe!!!
                lock (WANs.LockMe)
                {
                    disableOnExit = this.SetValue<bool>("DisableOnExit", ref disableOnExit, ref value);
                }
            }
        }

        private string driverVersion;

        public string DriverVersion
        {
            get
            {
                return driverVersion;
            }
            set
            {
                driverVersion = this.SetValue<string>("DriverVersion", ref driverVersion, ref value);
            }
        }

        private string firmwareVersion;

        public string FirmwareVersion
        {
            get
            {
                return firmwareVersion;
            }
            set
            {
                firmwareVersion = this.SetValue<string>("FirmwareVersion", ref firmwareVersion, ref value);
            }
        }

        private bool enableOnStart;

        public bool EnableOnStart
        {
            get
            {
                return enableOnStart;
            }
            set
            {
				// make this thread safe!!!
                lock (WANs.LockMe)
                {
                    enableOnStart = this.SetValue<bool>("EnableOnStart", ref enableOnStart, ref value);
                }
            }
        }

        private string hardwareID;

        public string HardwareID
        {
            get
            {
                return hardwareID;
            }
            set
            {
				// make this thread safe!!!
                lock (WANs.LockMe)
                {
                    hardwareID = this.SetValue<string>("HardwareID", ref hardwareID, ref value);
                }
            }
        }

        /// <summary>
        /// Gets/Sets the Id. Unique Device ID. We attempt to use the Wan interfaces MAC address to uniquely identify the device.
        /// Consider also <see cref="Galrotro.Data.WAN.Name" />
        /// </summary>
        private Guid id;

        [XmlAttribute("Id")]
        public Guid Id
        {
            get
            {
                return id;
            }
            set
            {
                id = this.SetValue<Guid>("Id", ref id, ref value);
            }
        }

        private string imei;
        
        public string IMEI
        {
            get
            {
                return imei;
            }
            set
            {
                imei = this.SetValue<string>("IMEI", ref imei, ref value);
            }
        }


        private int index;

        [XmlAttribute("Index")]
        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = this.SetValue<int>("Index", ref index, ref value);
            }
        }

        /// <summary>
        /// Indicates whether the device is connected, etc...
        /// </summary>
        [XmlIgnore]
        public bool IsPresent
        {
            get
            {
                // OFF and NoDevice mean not present. Every other ActivityMode, including Unknown,
                // counts as present.
                if(activityStatus == ActivityMode.OFF || activityStatus == ActivityMode.NoDevice)
                {
                    // If disabled or absent, no..
                    return false;
                }
            
                return true;
            }
        }

        /// <summary>
        /// Indicates the current device
        /// </summary>
        private bool isCurrent;

        [XmlIgnore]
        public bool IsCurrent
        {
            get
            {
                return isCurrent;
            }
            set
            {
                lock (WANs.LockMe)
                {
                    // With no parent, only this instance changes, so detached clones can hold any
                    // flag value.
                    if (parent != null)
                    {
                        if (value == true)
                        {
                            // find the old one and reset it
                            foreach (WAN wan in parent.WanDeviceList)
                            {
                                wan.isCurrent = false;
                            }
                        }
                    }

                    isCurrent = value;
                }
            
                if(parent != null)
                {
                    // Always notifies when a parent exists, even if the value did not change. This
                    // setter does not go through SetValue and does not set Modified.
                    parent.NotifyPropertyChanged(this, "IsCurrent");
                }
            }
        }

        /// <summary>
        /// Indicates the default device
        /// </summary>
        private bool isDefault;

        [XmlAttribute("IsDefault")]
        public bool IsDefault
        {
            get
            {
                return isDefault;
            }
            set
            {
                lock (WANs.LockMe)
                {
                    if (parent != null)
                    {
                        if (value == true)
                        {
                            // find the old one and reset it
                            foreach (WAN wan in parent.WanDeviceList)
                            {
                                // Writes the fields directly, so the other devices raise no
                                // notifications of their own.
                                wan.isDefault = false;
                                // Each device moves down one index and the new default becomes 0.
                                // For example, indexes 0 and 1 with the second one made default
                                // become 1 and 0.
                                wan.index++;
                            }

                            // Index is 0 only when a parent exists and the value is true. Clearing
                            // IsDefault leaves every index unchanged.
                            index = 0;
                        }
                    }

                    isDefault = value;
                }
            
                if(parent != null)
                {
                    parent.NotifyPropertyChanged(this, "IsDefault");
                }
            }
        }

        /// <summary>
        /// Indicates that the device is really new, a device that has arrived since
        /// we ran the application last and therefore does not have the IsNew state
        /// in storage.
        /// </summary>
        private bool isFresh;

        [XmlIgnore]
        public bool IsFresh
        {
            get
            {
                return isFresh;
            }
            set
            {
				// make this thread safe!!!
                lock (WANs.LockMe)
                {
                    isFresh = this.SetValue<bool>("IsFresh", ref isFresh, ref value);
                }
            }
        }

        /// <summary>
        /// Indicates that the device is new. As new devices arrive,
        /// we clear the state of other non-new devices, so the GUI knows
        /// to present the new device.
        /// A new device will have a broadband connection if possible...
        /// </summary>
        private bool isNew;

        [XmlIgnore]
        public bool IsNew
        {
            get
            {
                return isNew;
            }
            set
            {
				// make this thread safe!!!
                lock (WANs.LockMe)
                {
                    isNew = this.SetValue<bool>("IsNew", ref isNew, ref value);
                }
            }
        }

        /// <summary>
        /// Indicates whether the device is ready and inherited connected on Win7
        /// </summary>
        private bool isInheritedConnected;

        [XmlIgnore]
        public bool IsInheritedConnected
        {
            get
            {
                return isInheritedConnected;
            }
            set
            {
                // make this thread safe!!!
                lock (WANs.LockMe)
                {
                    isInheritedConnected = this.SetValue<bool>("IsInheritedConnected", ref isInheritedConnected, ref value);
                }
            }
        }

        /// <summary>
        /// Use it for AirRport Service to do not disconnect the current connection while exit.
        /// </summary>
        private bool noDisconnect;

        [XmlIgnore]
        public bool NoDisconnect
        {
            get
            {
                return noDisconnect;
            }
            set
            {
				// make this thread safe!!!
                lock (WANs.LockMe)
                {
                    noDisconnect = this.SetValue<bool>("NoDisconnect", ref noDisconnect, ref value);
                }
            }
        }

        /// <summary>
        /// 	TFU.True - Disable showoff speedtest on exit.
        /// </summary>
        private TFU isShowoff;
        
        [XmlIgnore]
        public TFU IsShowoff
        {
            get
            {
                return isShowoff;
            }
            set
            {
                // make this thread safe!!!
                lock (WANs.LockMe)
                {
                    // Assigned directly, bypassing SetValue, so no change notification is raised
                    // and Modified is not set.
                    isShowoff = value;
                }
            }
        }
        
        /// <summary>
        /// We ask the user whether to disconnect or not. Remember to flip this flag once asked.
        /// </summary>
        private bool isRejectedShown;

        [XmlIgnore]
        public bool IsRejectedShown
        {
            get { return isRejectedShown; }
            set
            {
                lock (WANs.LockMe)
                {
                    isRejectedShown = value;
                }
            }
        }
        
        /// <summary>
        /// Keep disabled.
        /// </summary>
        private bool keepDisabled;

        public bool KeepDisabled
        {
            get
            {
                return keepDisabled;
            }
            set
            {
				// make this thread safe!!!
                lock (WANs.LockMe)
                {
                    keepDisabled = this.SetValue<bool>("KeepDisabled", ref keepDisabled, ref value);
                }
            }
        }

        public static bool IsValidImsi(string imsi)
        {
            // Valid means non-empty and not the "-" placeholder.
            return (!string.IsNullOrEmpty(imsi) && imsi != UnknownImsi);
        }

        private string lastIMSI;

        [XmlAttribute("LastIMSI")]
        public string LastIMSI
        {
            get
            {
                return lastIMSI;
            }
            set
            {
                lastIMSI = this.SetValue<string>("LastIMSI", ref lastIMSI, ref value);
            }
        }

        private string manufacturer;

        public string Manufacturer
        {
            get
            {
                return manufacturer;
            }
            set
            {
                manufacturer = this.SetValue<string>("Manufacturer", ref manufacturer, ref value);
            }
        }

        private string model;

        public string Model
        {
            get
            {
                return model;
            }
            set
            {
                model = this.SetValue<string>("Model", ref model, ref value);
            }
        }

        /// <summary>
        /// Gets/Sets the Name. Unique Device Name. The device name will always be guaranteed by the OS to be unique
        /// and this can be used to uniquely identify a device.
        /// Consider also <see cref="Galrotro.Data.WAN.Id" />
        /// </summary>
        private string name;
        
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = this.SetValue<string>("Name", ref name, ref value);
            }
        }

        private WANs parent;

        [XmlIgnore]
        internal WANs Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        private string pinCode;

        public string PinCode
        {
            get
            {
                return pinCode;
            }
            set
            {
                pinCode = this.SetValue<string>("PinCode", ref pinCode, ref value);
            }
        }

        private string pin2Code;

        public string Pin2Code
        {
            get
            {
                return pin2Code;
            }
            set
            {
                pin2Code = this.SetValue<string>("Pin2Code", ref pin2Code, ref value);
            }
        }

        private PreferredWanConnection preferredConnection;

        public PreferredWanConnection PreferredConnection
        {
            get
            {
                return preferredConnection;
            }
            set
            {
                preferredConnection = this.SetValue<PreferredWanConnection>("PreferredConnection", ref preferredConnection, ref value);
            }
        }

        private bool savePin;

        public bool SavePin
        {
            get
            {
                return savePin;
            }
            set
            {
				// make this thread safe!!!
                lock (WANs.LockMe)
                {
                    savePin = this.SetValue<bool>("SavePin", ref savePin, ref value);
                }
            }
        }

        private PreferredWanConnection suppConnPrefs;

        public PreferredWanConnection SuppConnPrefs
        {
            get
            {
                return suppConnPrefs;
            }
            set
            {
				// make this thread safe!!!
                lock (WANs.LockMe)
                {
                    suppConnPrefs = this.SetValue<PreferredWanConnection>("SuppConnPrefs", ref suppConnPrefs, ref value);
                }
            }
        }

        private DeviceType type;

        public DeviceType Type
        {
            get
            {
                return type;
            }
            set
            {
				// make this thread safe!!!
                lock (WANs.LockMe)
                {
                    type = this.SetValue<DeviceType>("Type", ref type, ref value);
                }
            }
        }

        private bool isNdis62;

        public bool IsNdis62
        {
            get
            {
                return isNdis62;
            }
            set
            {
                lock (WANs.LockMe)
                {
                    isNdis62 = value;
                }
            }
        }

        /// <summary>
        /// Constructor.
        /// Default type is none...
        /// </summary>
        public WAN()
            : this(new Guid(), DeviceType.None, String.Empty, false)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        internal WAN(Guid id)
            :     this(id, DeviceType.None, String.Empty, false)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        internal WAN(Guid id, DeviceType dtype, string deviceName)
            :    this(id, dtype, deviceName, false)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        internal WAN(Guid id, DeviceType type, string deviceName, bool isDefault)
        {
            // A null name is rejected. Every public and internal constructor funnels into this
            // one.
            if(deviceName == null)
            {
                throw new ArgumentNullException("deviceName");
            }

            this.id = id;
            this.name = deviceName;
            this.type = type;
            this.isDefault = isDefault;

            this.model = string.Empty;
            this.manufacturer = string.Empty;
            this.firmwareVersion = string.Empty;
            this.driverVersion = string.Empty;
            this.imei = string.Empty;
            this.model = string.Empty;

            this.connectivity = ConnectivityType.Unknown;

            this.comPort = string.Empty;
            this.preferredConnection = PreferredWanConnection.NotSupported;
            this.suppConnPrefs = PreferredWanConnection.NotSupported;
            this.lastIMSI = String.Empty;

            this.isShowoff = TFU.Unknown;

            // Goes through the property, but parent is still null here, so SetValue does no
            // notification.
            this.ActivityStatus = ActivityMode.Unknown;

            this.pinCode = String.Empty;
            this.pin2Code = String.Empty;

            // Goes through the property and takes WANs.LockMe, with parent still null.
            this.HardwareID = String.Empty;

            // Every new instance starts with isNew true. Deserialization can change it only
            // through code outside this class, since IsNew is XmlIgnore.
            this.isNew = true;

            this.Action = CUD.Unknown;
        }

        /// <summary>
        /// Returns clone without parents.
        /// </summary>
        public WAN ReadCloned()
        {
            // Take no chances...lock the WANs collection. This is ok
            // because WAN is only independent in XML serializations...
			// Additionally, we serialize internally, making the deep clone
			// activity across AppDomains dubious.
            WAN ret;
            // The clone is made under the shared lock so locked setters cannot change the fields
            // while they are being copied.
            lock (WANs.LockMe)
            {
                // Deep clone
                WAN cloned = DeepClone<WAN>.Clone(this);
                
                // Independent
                cloned.parent = null;
                ret = cloned;
            }
            return ret;
        }


        /// <summary>
        /// ToString override.
        /// </summary>
        public override string ToString()
        {
            string ret;
            // The string is built under the lock so the fields are read as one consistent
            // snapshot.
            lock (WANs.LockMe)
            {
                ret = "WAN(" + index + ") N=" + name + Environment.NewLine +
                      " IMEI=" + imei + ";COM=" + comPort + ";Type=" + type + ";SavePin=" + FormatHandler.TF(savePin) + Environment.NewLine +
                      " HWID=" + hardwareID + " FW=" + firmwareVersion + " Driver=" + driverVersion + Environment.NewLine +
                      " Man=" + manufacturer + ";Model=" + model + ";Conn=" + connectivity + ";Fresh=" + FormatHandler.TF(isFresh) + Environment.NewLine +
                      " Default=" + FormatHandler.TF(isDefault) + ";New=" + FormatHandler.TF(isNew) + ";Showoff=" + isShowoff + ";Mode=" + activityStatus + Environment.NewLine +
                      " EnableOnStart=" + FormatHandler.TF(enableOnStart) + ";DisableOnExit=" + FormatHandler.TF(disableOnExit) + ";KeepDisabled=" + FormatHandler.TF(keepDisabled) + Environment.NewLine +
                      " Current=" + FormatHandler.TF(isCurrent) + ";LastIMSI=" + lastIMSI + ";PrefConn=" + preferredConnection + " SuppPrefs=" + suppConnPrefs + Environment.NewLine +
                      " Win7 Inherited=" + FormatHandler.TF(isInheritedConnected) +
                      ";NoDisconenct=" + FormatHandler.TF(noDisconnect);
            }
            return ret;
        }

        /// <summary>
        /// Removes this instance from its parent collection
        /// </summary>
        public void Remove()
        {
            // A detached instance, such as a clone, is left as is. The parent removes the device
            // by Id.
            if(parent != null)
            {
                parent.Remove(id);
            }
        }

        /// <summary>
        /// Returns the new value and notifies the parent collection when it differs.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        private T SetValue<T>(string propertyName, ref T oldValue, ref T newValue)
        {
            // Null throws for reference types. Value types are never null, so this check always
            // passes for them.
            if(newValue == null)
            {
                throw new ArgumentNullException("newValue");
            }
			
            bool shouldNotify = false;
            // make this thread safe!!!
            lock (WANs.LockMe)
            {
                // Compares with Equals on the old value. A null old string therefore throws
                // NullReferenceException. Without a parent nothing is compared or flagged.
                if (parent != null && !oldValue.Equals(newValue))
                {
                    // Only a real difference sets Modified and triggers a notification, and only
                    // when the device has a parent.
                    parent.Modified = true;
                    shouldNotify = true;
                }
            }
            if(parent != null)
            {
                if (shouldNotify)
                {
                    // Raised outside the lock so that handlers can call back into locked setters.
                    parent.NotifyPropertyChanged(this, propertyName);
                }
            }

            return newValue;
        }
    }
}
