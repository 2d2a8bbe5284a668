/*
 * Holds the properties of a plugged-in mobile device as plain data. One constructor records only
 * an identifier and sets both RAT preference properties to None. The other records the descriptive
 * strings, the adapter, the extra information and the flags, and leaves UniqueId as Guid.Empty.
 * Only the two RAT preferences can be changed after construction. ToString and ToFutureString each
 * render one of these two groups of values as text.
 */
#region NameSpaces

using System;
using System.Text;
using Galrotro.Base.Contracts;
using Galrotro.Data;

#endregion

namespace Galrotro.Core.Internals.MobileCore
{
    /// <summary>
    /// Describes a device with all values initialized to their default value.
    /// Will later on search for this device using find devices.
    /// Will be inserted to Wans list if true, sinse then will not be of type PluggedDevice.
    /// </summary>
    internal class PluggedDevice
    {
        internal Guid UniqueId { get; private set; }

        internal PreferredWanConnection SupportedRatPreferences { get; set; }

        internal PreferredWanConnection SelectedRatPreference { get; set; }

        internal string LibraryName { get; private set; }
        internal string ParentInstanceId { get; private set; }
        internal string AdapterInstanceId { get; private set; }
        internal string Model { get; private set; }
        internal string Name { get; private set; }
        internal string Manufacturer { get; private set; }
        internal string ComPort { get; private set; }
        internal string DriverVersion { get; private set; }
        internal Guid NetAdapterId { get; private set; }
        internal IL0DeviceExtraInformationWebUi DeviceExtraInformationWebUi { get; private set; }
        internal ImsiSwitchType ImsiSwitch { get; private set; }
        internal bool Embedded { get; private set; }

        internal bool Unknown { get; private set; }

        /// <summary>
        /// Used when only the identifier is known; the descriptive strings stay null, NetAdapterId
        /// stays Guid.Empty and the flags stay false.
        /// </summary>
        internal PluggedDevice(Guid uniqueId)
        {
            UniqueId = uniqueId;
            SupportedRatPreferences = PreferredWanConnection.None;
            SelectedRatPreference = PreferredWanConnection.None;
        }

        /// <summary>
        /// Takes every descriptive value as given; nothing is validated, and null strings are
        /// stored unchanged.
        /// </summary>
        internal PluggedDevice(string libraryName, string parentInstanceId, string adapterInstanceId, string model, string name, string manufacturer, string comPort, string driverVersion, Guid netAdapterId, IL0DeviceExtraInformationWebUi deviceExtraInformationWebUi,
            ImsiSwitchType imsiSwitch, bool embedded, bool unknown)
        {
            LibraryName = libraryName;
            ParentInstanceId = parentInstanceId;
            AdapterInstanceId = adapterInstanceId;
            Model = model;
            Name = name;
            Manufacturer = manufacturer;
            ComPort = comPort;
            DriverVersion = driverVersion;
            NetAdapterId = netAdapterId;
            DeviceExtraInformationWebUi = deviceExtraInformationWebUi;
            ImsiSwitch = imsiSwitch;
            Embedded = embedded;
            Unknown = unknown;
        }

        /// <summary>
        /// Lists only the string properties, each after its label; a null value shows as nothing
        /// after the label, since string concatenation treats null as empty.
        /// </summary>
        public override string ToString()
        {
            string str = "PluggedDevice Model:" + Model;
            str += ";Name:" + Name;
            str += ";LibraryName:" + LibraryName;
            str += ";ParentId:" + ParentInstanceId;
            str += ";AdapterId:" + AdapterInstanceId;
            str += ";Manufacturer:" + Manufacturer;
            str += ";ComPort:" + ComPort;
            str += ";DriverVersion:" + DriverVersion;

            return str;
        }

        /// <summary>
        /// Formats the identifier and both preferences; an object built with the identifier-only
        /// constructor gives
        /// [UniqueId=&lt;guid&gt;;SupportedRatPreferences=None;SelectedRatPreference=None].
        /// </summary>
        internal string ToFutureString()
        {
            StringBuilder ret = new StringBuilder("[UniqueId=");
            ret.AppendFormat("{0};SupportedRatPreferences={1};SelectedRatPreference={2}]", UniqueId.ToString(), SupportedRatPreferences.ToString(), SelectedRatPreference.ToString());
            return ret.ToString();
        }
    }
}
