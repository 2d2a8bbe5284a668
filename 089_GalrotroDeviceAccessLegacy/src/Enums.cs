using System;

namespace Galrotro.DeviceAccess.Legacy
{
    // avoid magic numbers
    enum SessionState
    {
        Idle = 0,
        Inactive,
        Active,
        CancelDisconnect
    }

    /// <summary>
    /// Bit flags; several may be set at once, for example CardDetected | NetworkAvailable gives
    /// 0x0005.
    /// </summary>
    [Flags]
    internal enum CallbackState
    {
        None =                                   0,
        CardDetected =                           0x0001, 
        CardLocked =                             0x0002, 
        NetworkAvailable =                       0x0004,
        NoService =                              0x0008,


        DeviceInfoReady =                        0x0010,        
        NetworkAvailableAutoReconnect =          0x0020,
        Connected =                              0x0040,
        WanSdkDisabled =                         0x0080,

        CardUnstable =                           0x0100,
        FirstNetworkAvailableRecd =              0x0200,
        InheritedConnectionDetected =            0x0400
    };

    // avoid magic numbers
    enum SessionManagerState
    {
        Startup = 0,
        Idle,
        SingleSession
    }

    enum ProbeMethod
    {
        ExcludeAllNewDevices = 0,
        ExcludeUnsupportedNewDevices,
        Complete
    }

    enum SdkState
    {
        Initializing,
        Running,
        Stopping,
        Stopped,
        Resetting,
        ResetPaused
    }

    enum AddingState
    {
        NotAdding = 0,                   // Not adding new device.
        Adding,                          // Just starting.
        KnownDeviceInserted,             // A device is ready and it is registered.
        NewDeviceNotConfirmed,           // A device is ready but it is not yet registered.
        NewDeviceConfirmed               // A device is ready and it is confirmed registered.
    }

    enum ProgressBarAction
    {
        Unknown = 0,
        ManuallySelectOperator,
        ResumeFromStandby
    }

    #region Input/Output Request Operations

    enum SyncRunState
    {
        Normal,             // Ready to process requests
        Suspend,            // Request processing suspended (Host stand-by)
        Resume,             // Request processing resumed (Host running after stand-by)
        Exit,               // Leave Specialised Operation mode. 
        Close,              // Closure request
        Kill,               // Kill specialised operation. 
    }

    /// <summary>
    /// Standard and Normal share value 0, so they compare equal and ToString may give either name.
    /// </summary>
    enum SyncExecStrategy
    {
        Standard = 0,   // Try to execute request as soon as possible.
        Normal = 0,     // Try to execute request as soon as possible.
        Suspend,        // Try to execute request only if not in Suspend mode..
        Exit,           // Try to execute request and leave Specialised Operation mode. 
        Cleanup,        // Release resources
        Resume,         // Notify that communication to Device can be resumed. 
    }

    enum SyncExecAction
    {
        Block,
        Execute,
        Postpone,
        Discard,
        InternalError,
    }

    // 2008-06-24: If manual operator selection fails while we're connected,
    // we want to schedule a disconnect after a while.
    enum SyncDelayKind
    {
        Unspecified = 0,
        ManualSelectOperator,
        UssdRequest,
        GetDisconnectionError,
        SacContinue,
        ResumeFromStandby,
        CardNotDetectedTimeout
    }
    #endregion
}
