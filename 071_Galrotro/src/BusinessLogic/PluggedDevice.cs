using System;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
	/// <summary>
	/// This class represnts Current Plugged device information
	/// </summary>
	/// <purpose>
	/// This class represents Current Plugged device information
	/// </purpose>
	/// <remarks>
	/// PluggedDevice class contains the device information of the current plugged mobile device, 
	/// we don't use The IL1MobileDeviceAccess to get the information because it is expensive in terms of performance
	/// </remarks>
	internal class PluggedDevice
	{
		#region Properties of PluggedDevice
		/// <summary>
		/// Gets The current plugged device library name
		/// </summary>
		internal string LibraryName { get; private set; }
		/// <summary>
		/// Gets The current plugged device Id
		/// </summary>
		internal string Id { get; private set; }
		/// <summary>
		/// Gets The current plugged device model
		/// </summary>
		internal string Model { get; private set; }
		/// <summary>
		/// Gets The current plugged device name
		/// </summary>
		internal string Name { get; private set; }
		/// <summary>
		/// Gets The current plugged device manufacturer
		/// </summary>
		internal string Manufacturer { get; private set; }
		/// <summary>
		/// Gets The current plugged device com port
		/// </summary>
		internal string ComPort { get; private set; }
		/// <summary>
		/// Gets The current plugged device driver version
		/// </summary>
		internal string DriverVersion { get; private set; }

		/// <summary>
		/// Gets the extra information web UI object of the current mobile device
		/// </summary>
		internal IL0DeviceExtraInformationWebUi DeviceExtraInformationWebUi { get; private set; }
		#endregion Properties of PluggedDevice

		#region C’tor.

		/// <summary>
		/// Initializes a new instance of <see cref=" PluggedDevice"/> class. 
		/// </summary>
		/// <param name="libraryName">The current plugged device library name</param>
		/// <param name="id">The current plugged device Id</param>
		/// <param name="model">The current plugged device model</param>
		/// <param name="name">The current plugged device name</param>
		/// <param name="manufacturer">The current plugged device manufacturer</param>
		/// <param name="comPort">The current plugged device com port</param>
		/// <param name="driverVersion">The current plugged device driver version</param>
		/// <param name="deviceExtraInformationWebUi">The extra information web UI object of the current mobile device</param>
		public PluggedDevice(string libraryName, 
							string id, 
							string model, 
							string name, 
							string manufacturer, 
							string comPort, 
							string driverVersion, 
							IL0DeviceExtraInformationWebUi deviceExtraInformationWebUi)
		{
			// Every value is stored as given, with no null checks. Callers must expect null
			// fields, and ToString prints a null as an empty segment.
			LibraryName = libraryName;
			Id = id;
			Model = model;
			Name = name;
			Manufacturer = manufacturer;
			ComPort = comPort;
			DriverVersion = driverVersion;
            // The web UI object is kept so its details need not be fetched from the device again,
            // which the class remarks call expensive.
            DeviceExtraInformationWebUi = deviceExtraInformationWebUi;
		}

		/// <summary>
		/// Overwrites System.Object.ToString to have readable format of the object
		/// </summary>
		/// <returns>The string containing the model, name, library name, id, manufacturer, 
		/// com port and driver version of the current object</returns>
		public override string ToString()
		{
			// The output is fields joined by semicolons, for example "PluggedDevice
			// Model:X;Name:Y;...". The web UI object is left out.
			var s = "PluggedDevice Model:" + Model;
			s += ";Name:" + Name; 
			s += ";LibraryName:" + LibraryName;
			s += ";Id:" + Id;
			s += ";Manufacturer:" + Manufacturer;
			s += ";ComPort:" + ComPort;
			s += ";DriverVersion:" + DriverVersion;
			return s;
		}

		#endregion
	}

}
