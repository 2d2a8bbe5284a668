namespace Galrotro.DeviceAccess.Contracts {
    /// <summary>
    /// Contains properties with information about a hardware device.
    /// </summary>
    /// <remarks>
    /// Depending on platform Linux, Windows (x86), Windows NT or Windows CE (ARM) new interfaces
    /// or the signatures of functions in this interface may need to be added / changed to fit any changes on platform specific
    /// device APIs.
    /// </remarks>
    public interface IDeviceInterface {
        /// <summary>
        /// Gets the instance ID of the device.
        /// </summary>
        string InstanceId {
            // All members here are read-only strings as reported by the platform, so no format is
            // enforced by this contract.
            get;
        }

        /// <summary>
        /// Gets the description of the device.
        /// </summary>
        string Description {
            get;
        }

        /// <summary>
        /// Gets the service of the device.
        /// </summary>
        string Service {
            get;
        }

        /// <summary>
        /// Gets the driver date of the device.
        /// </summary>
        string DriverDate {
            // The driver date is kept as a string rather than a DateTime, so callers must parse it
            // themselves if they need to compare dates.
            get;
        }

        /// <summary>
        /// Gets the driver version of the device.
        /// </summary>
        string DriverVersion {
            // The driver version is also a string; comparing two versions as strings does not give
            // numeric order.
            get;
        }

        /// <summary>
        /// Gets the INF-file path of the device.
        /// </summary>
        string InfPath {
            get;
        }
    }
}
