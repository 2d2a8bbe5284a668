using System;
using System.Collections.Generic;

namespace Galrotro.Jalnetia.Contracts
{
    /// <summary>
    /// Completion callback; result.State returns the object given to the request.
    /// </summary>
    public delegate void JalnetiaActionWithResult(IJalnetiaRequestResult result);

    public delegate void JalnetiaActionWithResultAndTicks<T>(T obj, IJalnetiaRequestResult result, long tickCount);

    public delegate void JalnetiaActionWithResult<T>(T obj, IJalnetiaRequestResult result);

    /// <summary>
    /// Main device contract; methods are asynchronous and report back through the On events below.
    /// </summary>
    public interface IJalnetiaDevice
    {
        //Properties

        /// <summary>
        /// DeviceDescription
        /// </summary>
        IJalnetiaDeviceDescription Description { get; }

        /// <summary>
        /// Device status
        /// </summary>
        JalnetiaDeviceStatus Status { get; }

        /// <summary>
        /// Device network registration status
        /// </summary>
        JalnetiaNetworkRegistrationStatus NetworkRegistrationStatus { get; }

        /// <summary>
        /// NDIS or RAS
        /// </summary>
        JalnetiaDeviceConnectivity ConnectivityType { get; }

        /// <summary>
        /// Elevated rights required functions
        /// </summary>
        IList<IJalnetiaFunctionDescription> ElevatedRightsRequired { get; }

        /// <summary>
        /// Driver information list
        /// </summary>
        IList<IJalnetiaDriverInfo> DriverInfoList { get; }

        /// <summary>
        /// Firmware version
        /// </summary>
        string FirmwareVersion { get; }

        /// <summary>
        /// Network interface
        /// </summary>
        IJalnetiaNetwork Network { get; }

        /// <summary>
        /// Connection profiles
        /// </summary>
        IJalnetiaProfiles ConnectionProfiles { get; }

        /// <summary>
        /// Short messages management
        /// </summary>
        IJalnetiaSmsHandler SmsHandler { get; }

        /// <summary>
        /// AT commands interface
        /// </summary>
        IJalnetiaAtCommands AtPassThrough { get; }

        /// <summary>
        /// Location management
        /// </summary>
        IJalnetiaLocation Location { get; }

        /// <summary>
        /// USSD interface
        /// </summary>
        IJalnetiaUssdCommands UssdPassThrough { get; }


        //Methods

        /// <summary>
        /// Connect wireless broadband connection
        /// Use default profile if connection profites available
        /// </summary>
        /// <param name="state"></param>
        void Connect(object state);

        /// <summary>
        /// Connect wireless broadband connection
        /// This method is valid when device doesn't have connection profiles or we have to create new profile with specific apn
        /// Response is similar like earlier eves_ConnectToNetworkResult.
        /// Profile name = Apn
        /// </summary>
        /// <param name="apn"></param>
        /// <param name="state"></param>
        void Connect(string apn, object state);

        /// <summary>
        /// Connect wireless broadband connection
        /// Apn should be set before.
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="state"></param>
        void Connect(IJalnetiaProfile profile, object state);

        /// <summary>
        /// Disconnect wireless broadband connection
        /// </summary>
        /// <param name="state"></param>
        void Disconnect(object state);

        /// <summary>
        /// Enable or disable device.
        /// Disabled device can not connect wireless broadband connection.
        /// </summary>
        /// <param name="enable"></param>
        /// <param name="state"></param>
        void SetSoftwareEnabled(bool enable, object state);

        /// <summary>
        /// Query available mobile networks.
        /// </summary>
        /// <param name="state"></param>
        void QueryAvailableNetworks(object state);


        //Events

        event Action<IJalnetiaRequestResult> OnConnect;

        event Action<IJalnetiaRequestResult> OnDisconnect;

        event Action<IJalnetiaRequestResult> OnSetSoftwareEnabled;

        /// <summary>
        /// Network list is delivered together with the result; check result.Error before reading
        /// it.
        /// </summary>
        event JalnetiaActionWithResult<IList<IJalnetiaNetworkDescription>> OnQueryAvailableNetworks;

        event Action<IJalnetiaNetwork> OnNetwork;

        event Action<JalnetiaDeviceStatus> OnStatusChange;

        event Action<JalnetiaNetworkRegistrationStatus> OnNetworkRegistrationStatus;
    }

    /// <summary>
    /// Identity of a device; DeviceInstanceId is the key used by IJalnetiaManager.Start and
    /// SelectDevice.
    /// </summary>
    public interface IJalnetiaDeviceDescription
    {
        string DeviceInstanceId { get; }
        string Model { get; }
        string Manufacturer { get; }
        string FriendlyName { get; }
        string Imei { get; }
    }

    /// <summary>
    /// Names one interface method that needs elevated rights.
    /// </summary>
    public interface IJalnetiaFunctionDescription
    {
        Type InterfaceType { get; }
        string MethodName { get; }
    }

    public interface IJalnetiaDriverInfo
    {
        string FriendlyName { get; }
        string Version { get; }
        string Class { get; }
    }
}
