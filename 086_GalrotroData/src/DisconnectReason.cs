namespace Galrotro.Data
{
  /// <summary>
  /// Entries without explicit values continue counting from the previous one, so ByUser is 1 and
  /// RASerror is 4, and inserting an entry shifts every later value.
  /// </summary>
  [System.Serializable]
  [System.Runtime.InteropServices.ComVisible(false)]
  [System.Flags]
  public enum DisconnectReason
  {
    /*Do not change values of existing entries. */

    //general reasons (0-10)
    UnknownCause,
    ByUser,
    /// <summary>
    /// The value 2 is skipped on purpose, so Shutdown is 3 and the values after it follow from 3.
    /// </summary>
    Shutdown = 3,
    RASerror,
    QUALALIAInternalError,
    LostNetwork,
    UnknownSim,
    NoDisconnectAfterConnect,
    WanSdkError,
    CouldNotCampOnSelectedOperator,

    //WLAN disconnect reason
    ByUserStandby,
    ConnectToLan,
    ConnectToPreferredWlan,
    ConnectToOtherWlan,
    ConnectToWAN,

    //WISPr disconnect reasons (16-35)

    WisprAuthNoDevice,
    WisprAuthNoSim,
    WisprAuthNoIpAddress,
    WisprAuthNoDns,
    WisprAuthRoutingError,
    WisprAuthHttpException,
    WisprAuthWisprTimeout,
    WisprAuthMissingInitialEmbeddedWisprXml,
    WisprAuthResponseXmlNotWellFormed,
    WisprAuthByLoadingWisprPlugIn,
    WisprAuthLoginAccessReject,
    WisprAuthRadiusServerError,
    WisprAuthNetworkAdministratorError,
    WisprAuthLoginAborted,
    WisprAuthWisprServerInternalError,
    WisprAuthUnknown,
    WisprAuthNotHTTPS,
    WisprAuthNoServerCertificate,
    WisprAuthWrongFingerprint,
    WisprAuthWrongPublicKey,

    //36
    GlWiFiUserNotRegistered,        //access reject corresponds with access denied
    GlWiFiConnectionTimeOutReached, //access reject corresponds with final stage login not completed
    GlWiFiServiceUnavailable,
    GlWiFiWISPrLogOnTimeOut,
    NetworkError,


    //phase reasons
    /// <summary>
    /// disconnect by user in connecting phase
    /// </summary>
    PhaseConnecting = 4096,
    /// <summary>
    /// disconnect by user in connected phase
    /// </summary>
    PhaseConnected = 8192
  } // ..enum
} // ..namespace
