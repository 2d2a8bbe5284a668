using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Contracts
{
    /// <summary>
    /// Explicit values keep the numbers stable for anything that stores or maps them; Unknown is 0,
    /// the default.
    /// </summary>
    public enum L1NetworkQueryType { Unknown = 0, ManualSearch = 1, FirstNwAvailableTimeout = 2 };

    /// <summary>
    /// Two GetalvoZoAsyncCall overloads take different device access types; a null argument has no
    /// single overload to match and needs a cast.
    /// </summary>
    public interface IL1AsyncCallProvider
    {
        /// <summary>
        /// Gets the async call.
        /// </summary>
        /// <param name="mobileDeviceAccess">The mobile device access.</param>
        /// <returns></returns>
        IL1MobileAsyncCall GetalvoZoAsyncCall(IMobileConnectionServices mobileDeviceAccess);
        IL1SmsAsyncCall GetSmsAsyncCall(ISmsHandler smsDeviceAccess);
        IL1MobileAsyncCall GetalvoZoAsyncCall(IL1MobileDeviceAccess mobileDeviceAccess);
    }
	
	public interface IL1MobileAsyncCall {
        void AsyncSignal(OpCode operation);

        void AsyncQueryAvailableNetworks(L1NetworkQueryType type);
    }

    public interface IL1SmsAsyncCall {
        /// <summary>
        /// The result arrives through the callback rather than a return value; true or false is
        /// passed by the implementation.
        /// </summary>
        void AsyncCheckNoSpaceOnSim(System.Action<bool> callback);
        void AsyncRemoveSmsMessages();
    }
}
