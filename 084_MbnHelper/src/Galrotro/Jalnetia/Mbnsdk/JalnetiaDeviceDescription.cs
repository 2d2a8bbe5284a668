/*
 * Describes one mobile broadband device from the fields of an MbbDevice, returning empty strings
 * when the device or its capabilities are missing. The stable instance id comes from looking up
 * the device's adapter GUID under the network adapter registry key. ToString gathers every
 * property into one diagnostic line. Nothing is cached, so every property read reaches the device
 * or the registry again.
 */
using System;
using System.Linq;
using System.Text;
using Galrotro.Jalnetia.Contracts;
using Microsoft.Win32;
using MbnHelper;



namespace Galrotro.Jalnetia.Mbnsdk
{
    internal class JalnetiaDeviceDescription : IJalnetiaDeviceDescription, IDisposable
    {
        /// <summary>
        /// Each adapter GUID is a subkey of this key, and its Connection subkey holds the
        /// PnpInstanceId value.
        /// </summary>
        private const string NetworkAdapterPath = @"SYSTEM\CurrentControlSet\Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}";
        private readonly MbbDevice m_mbbDevice;
        private bool m_disposed;
        internal JalnetiaDeviceDescription(MbbDevice mbbDevice)
        {
            m_mbbDevice = mbbDevice;
        }
        #region Implementation of IJalnetiaDeviceDescription
        /// <summary>
        /// Unlike the other properties, this can return null as well as empty: empty when there is
        /// no device, and null when the registry key or value for the GUID is absent.
        /// </summary>
        public string DeviceInstanceId
        {
            get
            {

                //   Device instance Id is the only thing that is unique for the device
                // it can be used across reboot, system suspension and resuption.
                // The device only provides the NDIS adapter GUID, 
                // so the registry is queried for the mapping
                if (m_mbbDevice != null)
                {
                    string adapterGuid = m_mbbDevice.DeviceId;
                    string deviceInstance = GetAdapterDeviceInstanceId(adapterGuid);
                    return deviceInstance;
                }
                return String.Empty;
            }
        }

        public string FriendlyName
        {
            get
            {
                if (m_mbbDevice != null)
                {
                    // The name is the Description of the network that GetNetwork() returns,
                    // fetched on every read rather than from Capabilities.
                    return m_mbbDevice.GetNetwork().Description;
                }
                return string.Empty;
            }
        }

        public string Manufacturer
        {
            get
            {
                if (m_mbbDevice != null && m_mbbDevice.Capabilities != null)
                {
                    return m_mbbDevice.Capabilities.Manufacturer;
                }
                return String.Empty;
            }
        }

        public string Model
        {
            get
            {
                if (m_mbbDevice != null && m_mbbDevice.Capabilities != null)
                {
                    return m_mbbDevice.Capabilities.Model;
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// Returns the raw adapter GUID, which DeviceInstanceId maps to a registry instance id.
        /// </summary>
        public string DeviceKey
        {
            get
            {
                if (m_mbbDevice != null)
                {
                    return m_mbbDevice.DeviceId;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The IMEI comes from Capabilities.DeviceId, not from m_mbbDevice.DeviceId, which is the
        /// adapter GUID.
        /// </summary>
        public string Imei
        {
            get
            {
                if (m_mbbDevice != null && m_mbbDevice.Capabilities != null)
                {
                    return m_mbbDevice.Capabilities.DeviceId;

                }
                return string.Empty;
            }
        }
        #endregion

        /// <summary>
        /// Example: GUID g opens HKLM\&lt;NetworkAdapterPath&gt;\g\Connection and returns its
        /// PnpInstanceId if that value is a string. A missing key, a missing value or a value of
        /// another type yields null, and the using block disposes the key.
        /// </summary>
        internal static string GetAdapterDeviceInstanceId(string adapterGuid)
        {
            string str = null;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(NetworkAdapterPath + @"\" + adapterGuid + @"\Connection"))
            {
                if (key != null)
                {
                    str = key.GetValue(@"PnpInstanceId", null) as string;
                }
            }
            return str;
        }

        /// <summary>
        /// Provides human readable description of the device
        /// </summary>
        /// <returns>string that contains device description</returns>
        public override string ToString()
        {

            // Each property is evaluated as it is appended, so one call does a registry read and
            // several device queries; 480 is only the builder's starting capacity.
            StringBuilder sb = new StringBuilder(480);
            sb.Append("DevDescr=>").Append(FriendlyName);
            sb.Append(";InstanceId:").Append(DeviceInstanceId);
            sb.Append(";Mfr:").Append(Manufacturer);
            sb.Append(";Model:").Append(Model);
            sb.Append(";Imei:").Append(Imei);
            sb.Append(";DevKey:").Append(DeviceKey);
            return sb.ToString();
        }

        public void Dispose()
        {
            if (!m_disposed)
            {
                m_disposed = true;
            }
        }
    }
}
