using System;
using System.Diagnostics;
using Microsoft.Win32;
using Galrotro.Common;

namespace Galrotro.DeviceManagement
{
    /// <summary>
    /// Represents a system device and contains its general information.
    /// </summary>
    internal class DeviceInterface : IDeviceInterface
    {
        #region Constructor

        #region Static constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        static DeviceInterface()
        {
            // Obtains the key of 'LOCAL_MACHINE\SYSTEM\CurrentControlSet'.
            try
            {
                // If any open throws, the remaining keys stay null and every later lookup through
                // them fails inside the callers' catch blocks, which then return null.
                CurrentControlSetKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet");

                // Obtains the key of 'LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum'.
                EnumKey = CurrentControlSetKey.OpenSubKey("Enum");

                // Obtains the key of 'LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Class'.
                ControlClassKey = CurrentControlSetKey.OpenSubKey(@"Control\Class");
            }
            catch (Exception ex)
            {
                // Logs the exception.
                LogException(ex);
            }
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="deviceInterface">Defines the source of copy.</param>
        protected DeviceInterface(DeviceInterface deviceInterface)
            : this(deviceInterface.DriverKey, deviceInterface.InstanceId,
                deviceInterface.Description, deviceInterface.Service, deviceInterface.DriverDate,
                deviceInterface.DriverVersion, deviceInterface.InfPath)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="driverKey">Defines the 'Driver' registry key.</param>
        /// <param name="instanceId">Defines the instance ID.</param>
        /// <param name="description">Defines the description.</param>
        /// <param name="service">Defines the service.</param>
        /// <param name="driverDate">Defines the driver date.</param>
        /// <param name="driverVersion">Defines the driver version.</param>
        /// <param name="infPath">Defines the .inf file name.</param>
        private DeviceInterface(RegistryKey driverKey, String instanceId, String description, String service,
            String driverDate, String driverVersion, String infPath)
        {
            // The driver key is kept open so derived classes can read further values such as
            // Characteristics without reopening it.
            DriverKey = driverKey;
            InstanceId = instanceId;
            Description = description;
            Service = service;
            DriverDate = driverDate;
            DriverVersion = driverVersion;
            InfPath = infPath;
        }

        #endregion


        #endregion

        #region Public and internal properties

        /// <summary>
        /// Gets the instance ID of the device.
        /// </summary>
        public String InstanceId { get; private set; }

        /// <summary>
        /// Gets the description of the device.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Gets the service of device.
        /// </summary>
        public String Service { get; private set; }

        /// <summary>
        /// Gets the driver date of the device.
        /// </summary>
        public String DriverDate { get; private set; }

        /// <summary>
        /// Gets the driver version of the device.
        /// </summary>
        public String DriverVersion { get; private set; }

        /// <summary>
        /// Gets the name of .inf file that is used as a template for driver installation.
        /// </summary>
        public String InfPath { get; private set; }

        #endregion

        #region Protected and internal properties

        /// <summary>
        /// Gets the 'LOCAL_MACHINE\SYSTEM\CurrentControlSet' key.
        /// </summary>
        protected static RegistryKey CurrentControlSetKey { get; private set; }

        /// <summary>
        /// Gets the 'LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum' key.
        /// </summary>
        protected static RegistryKey EnumKey { get; set; }

        /// <summary>
        /// Gets the 'LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Class' key.
        /// </summary>
        protected static RegistryKey ControlClassKey { get; set; }

        /// <summary>
        /// Gets the 'Driver' key of the interface.
        /// </summary>
        internal RegistryKey DriverKey { get; private set; }

        #endregion

        #region Public, internal and protected methods

        /// <summary>
        /// Creates a device interface object based on the specified instance ID.
        /// </summary>
        /// <param name="instanceId">Defines the instance ID.</param>
        /// <returns>The created device object.</returns>
        internal static DeviceInterface CreateDeviceInterface(String instanceId)
        {
            // A null ID is rejected before the try, so it reaches the caller as an exception
            // instead of being logged and turned into null.
            if (instanceId == null)
            {
                throw new ArgumentNullException("instanceId");
            }

            try
            {
                // The instance ID is a path relative to Enum, and its Driver value is a path
                // relative to Control\Class; both must resolve or the next GetValue call throws
                // and the method returns null.
                RegistryKey instanceIdKey = EnumKey.OpenSubKey(instanceId);
                String driver = instanceIdKey.GetValue("Driver") as String;
                RegistryKey driverKey = ControlClassKey.OpenSubKey(driver);
                String description = driverKey.GetValue("DriverDesc") as String;
                String service = instanceIdKey.GetValue("Service") as String;
                String driverDate = driverKey.GetValue("DriverDate") as String;
                String driverVersion = driverKey.GetValue("DriverVersion") as String;
                String infPath = driverKey.GetValue("InfPath") as String;
                // All five values are required; a device missing any of them, or holding one that
                // is not a string, is reported as a wrong ID and yields null.
                if (description == null || service == null || driverDate == null ||
                    driverVersion == null || infPath == null)
                {
                    LogMessage(TraceLevel.Error, "DI: instance ID is wrong ({0})", instanceId);
                    return null;
                }

                return new DeviceInterface(driverKey, instanceId, description, service, driverDate, driverVersion, infPath);
            }
            catch (Exception ex)
            {
                // Logs the exception.
                LogException(ex);
            }

            // Reached only after an exception, which has already been logged.
            return null;
        }

        #region Logging Methods

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        /// <param name="level">The level of the message to write.</param>
        /// <param name="message">The message to log.</param>
        protected static void LogMessage(TraceLevel level, String message)
        {
            DeviceManagementLogger.LogMessage(level, message);
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        /// <param name="level">The level of the message to write.</param>
        /// <param name="format">A composite format string.</param>
        /// <param name="args">An object array that contains zero or  more objects to format.</param>
        protected static void LogMessage(TraceLevel level, String format, params Object[] args)
        {
            DeviceManagementLogger.LogMessage(level, format, args);
        }

        /// <summary>
        /// Writes the exception to log.
        /// </summary>
        /// <param name="ex">Defines the occurred exception.</param>
        protected static void LogException(Exception ex)
        {
            DeviceManagementLogger.LogException(ex);
        }

        #endregion

        #endregion
    }
}
