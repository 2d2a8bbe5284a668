/*
 * Holds the read-only description of one detected device and its library, set once in the
 * constructor. UserPrioritizedDevices.CreateWan copies these values into a new WanDevice, and
 * ToString gives a one-line form for logs.
 */
namespace Galrotro.BusinessLogic.ProviderSelection
{
    using System;

    using Galrotro.Base.Contracts;

    internal class PluggedDevice
    {
        #region Properties

        internal string LibraryName { get; private set; }
        internal string Id { get; private set; }
        internal string Model { get; private set; }
        internal string Name { get; private set; }
        internal string Manufacturer { get; private set; }
        internal string ComPort { get; private set; }
        internal string DriverVersion { get; private set; }

        /// <summary>
        /// Copied to WanDevice.NetworkAdapterId by CreateWan.
        /// </summary>
        internal Guid NetAdapterId { get; private set; }
        internal IL0DeviceExtraInformationWebUi DeviceExtraInformationWebUi { get; private set; }
        #endregion // Properties

        public PluggedDevice(string libraryName, string id, string model, string name, string manufacturer,
            string comPort, string driverVersion, Guid netAdapterId, IL0DeviceExtraInformationWebUi deviceExtraInformationWebUi)
        {
            this.LibraryName = libraryName;
            this.Id = id;
            this.Model = model;
            this.Name = name;
            this.Manufacturer = manufacturer;
            this.ComPort = comPort;
            this.DriverVersion = driverVersion;

            this.NetAdapterId = netAdapterId;
            this.DeviceExtraInformationWebUi = deviceExtraInformationWebUi;
        }

        /// <summary>
        /// Produces "PluggedDevice Model:&lt;model&gt;;Name:&lt;name&gt;;..." in a fixed order,
        /// leaving out NetAdapterId and the web UI information. A null property appears as empty
        /// text, because string concatenation treats null as empty.
        /// </summary>
        public override string ToString()
        {
            string str = "PluggedDevice Model:" + this.Model;

            str += ";Name:" + this.Name;
            str += ";LibraryName:" + this.LibraryName;
            str += ";Id:" + this.Id;
            str += ";Manufacturer:" + this.Manufacturer;
            str += ";ComPort:" + this.ComPort;
            str += ";DriverVersion:" + this.DriverVersion;

            return str;
        }
    }
}
