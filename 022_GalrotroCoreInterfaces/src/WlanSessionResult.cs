namespace Galrotro.Core.Interfaces
{
	/// <summary>
	/// Success is 0, so an unset value reads as Success.
	/// </summary>
	internal enum WlanSessionResult
	{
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
		/// These members classify exceptions raised during the session.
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

		/// <summary>
		/// From here the members report SSL checks and hotspot server replies.
		/// </summary>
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
		/// Members above run 0 to 34 without gaps, so inserting one before Unknown would make a
		/// second 35 and duplicate Unknown's value.
		/// </summary>
		Unknown = 35
	}
}
