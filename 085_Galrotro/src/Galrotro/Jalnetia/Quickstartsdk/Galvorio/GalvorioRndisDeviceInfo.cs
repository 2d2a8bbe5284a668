using System.Xml.Serialization;
using Galrotro.Jalnetia.Contracts;
using Galrotro.Jalnetia.Quickstartsdk.Internal;

namespace Galrotro.Jalnetia.Quickstartsdk.Galvorio
{
    /// <summary>  Specific RNDIS Galvorio device information.  </summary>
    [XmlRoot(ElementName = "response")]
    public class GalvorioRndisDeviceInfo
    {
        /// <summary>  Defines DeviceName property.  </summary>
        [XmlElement]
        public string DeviceName { get; set; }
        
        /// <summary>  Defines SerialNumber property.  </summary>
        [XmlElement]
        public string SerialNumber { get; set; }

        /// <summary>  Defines Imei property.  </summary>
        [XmlElement]
        public string Imei { get; set; }

        /// <summary>  Defines Imsi property.  </summary>
        [XmlElement]
        public string Imsi { get; set; }

        /// <summary>  Defines Iccid property.  </summary>
        [XmlElement]
        public string Iccid { get; set; }

        /// <summary>  Defines Msisdn property.  </summary>
        [XmlElement]
        public string Msisdn { get; set; }

        /// <summary>  Defines HardwareVersion property.  </summary>
        [XmlElement]
        public string HardwareVersion { get; set; }

        /// <summary>  Defines SoftwareVersion property.  </summary>
        [XmlElement]
        public string SoftwareVersion { get; set; }

        /// <summary>  Defines WebUiVersion property.  </summary>
        [XmlElement]
        public string WebUIVersion { get; set; }

        /// <summary>  Defines Uptime property.  </summary>
        [XmlElement]
        public string Uptime { get; set; }

        /// <summary>  Defines MacAddress1 property.  </summary>
        [XmlElement]
        public string MacAddress1 { get; set; }

        /// <summary>  Defines MacAddress2 property.  </summary>
        [XmlElement]
        public string MacAddress2 { get; set; }

        /// <summary>  Defines ProductFamily property.  </summary>
        [XmlElement]
        public string ProductFamily { get; set; }

        /// <summary>  Defines Classify property.  </summary>
        [XmlElement]
        public string Classify { get; set; }

        /// <summary>
        /// Instead of server cmd 22005
        /// 0 = no service;
        /// 1 =GSM only;
        /// 2 = CDMA only;
        /// 3 = UMTS only;
        /// 4 = EVDO only;
        /// 5 = GSM and UMTS enabled.
        /// T605, K3765: By default=0
        /// </summary>
        public string SelectedRap { get; set; }

        /// <summary>
        /// Builds the SDK device record. Fixed capability fields come from supportedDevice when it
        /// is given; the rest comes from this response.
        /// </summary>
        internal QuickStartDeviceData Convert(QsDevice supportedDevice)
        {
            var deviceData = new QuickStartDeviceData();
           
            if (supportedDevice != null)
            {
                deviceData.Manufacturer = supportedDevice.Manufacturer;
                deviceData.Model = supportedDevice.Model;
                deviceData.SecurityEnabled = supportedDevice.SecurityEnabled;
                deviceData.IsWiFiAvailible = supportedDevice.IsWiFiAvailable;
                deviceData.SupportedRadioAccessPreference = supportedDevice.SupportedRadioAccessPreference;
            }

            deviceData.SerialNumber = SerialNumber;
            deviceData.IMEI = Imei;
            deviceData.IMSI = Imsi;
            deviceData.ICCID = Iccid;
            deviceData.Msisdn = Msisdn;
            deviceData.HardwareVersion = HardwareVersion;
            deviceData.SoftwareVersion = SoftwareVersion;
            deviceData.WebserverVersion = WebUIVersion;
            deviceData.Uptime = Uptime;
            deviceData.MacAddress1 = MacAddress1;
            deviceData.MacAddress2 = MacAddress2;
            deviceData.ProductFamily = ProductFamily;
            deviceData.Classify = Classify;
            // Overrides whatever SecurityEnabled value was copied from supportedDevice, so the
            // result is always true.
            deviceData.SecurityEnabled = true;

            // SelectedRap has no XmlElement attribute, but public properties still serialize under
            // their own name. Values outside "1" to "5", including null, leave the preference at
            // its default.
            switch (SelectedRap)
            {
                case "1":
                    deviceData.SelectedRndisRadioAccessPreference = JalnetiaRadioAccessPreference.GPRS;
                    break;
                case "2":
                    deviceData.SelectedRndisRadioAccessPreference = JalnetiaRadioAccessPreference.CDMA;
                    break;
                case "3":
                    deviceData.SelectedRndisRadioAccessPreference = JalnetiaRadioAccessPreference.WCDMA;
                    break;
                case "4":
                    deviceData.SelectedRndisRadioAccessPreference = JalnetiaRadioAccessPreference.HDR;
                    break;
                case "5":
                    deviceData.SelectedRndisRadioAccessPreference = JalnetiaRadioAccessPreference.AUTO;
                    break;
                default:
                    break;
            }
            
            return deviceData;
        }
    }
}
