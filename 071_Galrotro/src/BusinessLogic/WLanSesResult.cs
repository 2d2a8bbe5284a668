/*
 * Lists result codes for a WLAN session: device, network and SIM checks, routing, HTTP and XML
 * errors, WISPr login and logoff outcomes, and SSL certificate checks.
 */
namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// State of the WLanSessionManager
    /// </summary>
    enum WLanSesResult
    {
        /// <summary>
        /// Success has no explicit value, so it is 0 and also the default of an unassigned
        /// WLanSesResult.
        /// </summary>
        Success,
        NotConnected,
        NoDevice,
        NoNetworkAdapterData,
        NoDns,
        NoIpAddress,
        NoSim,
        NoValidSIM,
        NoMSISDN,
        NoWlanProfile,
        NoAuthenticationInfo,
        RoutingError,
        PlugInException,
        ParameterException,
        HttpException,
        MessageBodyException,
        XmlException,
        NoWisprProfile,
        NoWisprAlgorithm,
        WisprLoginAborted,
        WisprLoginAccessReject,
        WisprAuthenticationPending,
        WisprLoginSucceeded,
        WisprLogoffSucceeded,
        SslNoHttps,
        SslException,
        SslFingerprintNotEqual,
        SslPublicKeyNotEqual,
        WisprMissingInitialEmbeddedXml,
        WisprResponseXmlNotWellFormed,
        WisprNetworkAdministratorError,
        WisprRadiusServerError,
        WisprServerInternalError,
        WisprTimeout,
        BusinessLogicException,
        /// <summary>
        /// Numbers follow declaration order, so inserting a member shifts every later code's
        /// integer value.
        /// </summary>
        Unknown
    }
}
