// Stand-in for the exception types of the CSL.LightweightConnectionClient SDK, written from their caller (081's
// GlobalWifi, which maps each to an L2GlobalWifiFunctionResult).
using System;

namespace CSL.LightweightConnectionClient.Exceptions
{
    public class LightweightConnectionClientException : Exception
    {
        public LightweightConnectionClientException() { }
        public LightweightConnectionClientException(string message) : base(message) { }
    }

    public class AlreadyConnectedException : LightweightConnectionClientException { }
    public class AlreadyRegisteredException : LightweightConnectionClientException { }
    public class ApplicationDeactivatedException : LightweightConnectionClientException { }
    public class DeviceNotAuthorizedException : LightweightConnectionClientException { }
    public class HotspotDirectoryNotFoundException : LightweightConnectionClientException { }
    public class InvalidContentException : LightweightConnectionClientException { }
    public class InvalidCredentialsException : LightweightConnectionClientException { }
    public class MaximumDevicesReachedException : LightweightConnectionClientException { }
    public class NoActiveSessionFoundException : LightweightConnectionClientException { }
    public class NoInternetConnectionAvailableException : LightweightConnectionClientException { }
    public class NotRegisteredException : LightweightConnectionClientException { }
    public class OperationInProgressException : LightweightConnectionClientException { }
    public class ServiceUnavailableException : LightweightConnectionClientException { }
    public class SsidNotInHotspotDirectoryException : LightweightConnectionClientException { }
    public class UserNotAuthorizedException : LightweightConnectionClientException { }
}
