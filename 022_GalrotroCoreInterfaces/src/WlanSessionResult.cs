/*
 * Outcomes of a WLAN session: missing prerequisites, plug-in errors, WISPr login results and SSL
 * checks. The first block runs from 0 to 35, and the core's names follow either as new explicit
 * values 36 to 58 or as aliases of earlier members.
 */
namespace Galrotro.Core.Interfaces
{
	internal enum WlanSessionResult
	{
		/// <summary>
		/// Success is 0, so a default-initialized result reads as Success; Default and Succeeded
		/// are aliases of it.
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

		/// <summary>
		/// Plug-in failures take the values 12 to 16, and each one has a LoginFailedPlugIn alias
		/// below.
		/// </summary>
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

		// https endpoint authentication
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
		/// 35 is also the value Unknown would get implicitly, and the explicit values start right
		/// after it.
		/// </summary>
		Unknown = 35,

		// Names the core uses
		LoginFailedUnknown = 36,
		/// <summary>
		/// OK is 37, a separate value from Success (0), so a test against Success does not match
		/// OK.
		/// </summary>
		OK = 37,
		WISPrLogoffFailed = 38,
		NoWISPrConnection = 39,
		OSBrowserNotDetected = 40,
		BrowserNotInstalled = 41,
		BrowserUnknown = 42,
		BrowserNotStarted = 43,
		BrowserProcessNotStarted = 44,
		BadHtmlWithRedirectToWISPr = 45,
		UrlDetected = 46,
		DeviceDetected = 47,
		NoOpenPageCancelled = 48,
		NoUrlAvailable = 49,
		BrowserClosed = 50,
		HtmlUnknown = 51,
		NoDnsRegistryPath = 52,
		PrivacySOP = 53,
		PrivacySession = 54,
		WISPrWebAppFinishedWithError = 55,
		WISPrWebAppNotFinished = 56,
		WISPrBrowserFinishedWithError = 57,
		WISPrBrowserNotFinished = 58,
		/// <summary>
		/// Each alias below equals an earlier value, so a switch cannot list an alias beside its
		/// target. NoNetworkAdapterData, NoIpAddress and WisprLoginAborted have no alias.
		/// </summary>
		Default = Success,
		Succeeded = Success,
		NetworkNotDetected = NotConnected,
		DeviceNotDetected = NoDevice,
		DnsNotDetected = NoDns,
		SimIsEmpty = NoSim,
		SimImsiIsEmpty = NoValidSIM,
		SimOwnNumberIsEmpty = NoMSISDN,
		WlanProfileNotDetected = NoWlanProfile,
		AuthenticationInfoNotDetected = NoAuthenticationInfo,
		WISPrRequestUnsuccessful = RoutingError,
		LoginFailedPlugIn = PlugInException,
		LoginFailedPlugInParameters = ParameterException,
		LoginFailedPlugInHttp = HttpException,
		LoginFailedPlugInMessage = MessageBodyException,
		LoginFailedPlugInXmlException = XmlException,
		LoginFailedProfileNotFound = NoWisprProfile,
		LoginFailedAlgorithmNone = NoWisprAlgorithm,
		LoginFailedUser = WisprLoginAccessReject,
		LoginFailedPending = WisprAuthenticationPending,
		LoginSucceeded = WisprLoginSucceeded,
		Disconnected = WisprLogoffSucceeded,
		LoginFailedCertificateForOrigin = SslNoHttps,
		LoginFailedCertificatePolicy = SslException,
		LoginFailedCertificateFingerprint = SslFingerprintNotEqual,
		LoginFailedCertificatePublicKey = SslPublicKeyNotEqual,
		WisprMissingXml = WisprMissingInitialEmbeddedXml,
		LoginFailedPlugInXmlMalformed = WisprResponseXmlNotWellFormed,
		LoginFailedNetworkAdmin = WisprNetworkAdministratorError,
		LoginFailedRadius = WisprRadiusServerError,
		LoginFailedGateway = WisprServerInternalError,
		ReplyTimeOut = WisprTimeout,
		LoginFailedBusinessLogic = BusinessLogicException,
	}
}
