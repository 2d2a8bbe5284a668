/*
 * Lists notification states as int values.
 */
namespace Galrotro.Contracts.Model
{
    public enum NotificationState : int
    {
        None = 0,
        /// <summary>
        /// Members without a value count up from None, so NoDevice is 1 and
        /// BetterConnectionAvailable is 11.
        /// </summary>
        NoDevice,
        DeviceInUse,
        NoNetwork,
        NotConnected,
        Connecting,
        Connected,    
        NewConnectionAvailable,
        Disconnecting,
        Disconnect,   
        Connect,      
        BetterConnectionAvailable       
    }
}
