/*
 * Declares the shared state enums: GPS device states, GPS LED images, connection states
 * (EUninitialised is an alias with the same value as ENotInitialised), request states, and MISALIA
 * run states with the action each calls for.
 */
namespace RalnoRen
{
    internal enum GpsSystemState
    {
        EGpsUninitialized,
        EGpsDeviceNotPresent,
        EGpsDeviceOff,
        EGpsDeviceHasFix,
        EGpsDeviceHasNoFix,
        EGpsDeviceNotResponding
    }
    
    
    public enum GpsLedsImage
    {
        GpsDeviceNotFound,
        GpsDeviceDisabled,
        GpsDeviceAquiringFix,
        GpsDeviceAquiredFix
    }

    public enum ConnectionState
    {
        ENotInitialised,
        EConnected,
        EDisconnected,
        EBingApiDisconnected,
        EvfCellDisconnected,

        // Names the core/GUI use
        EUninitialised = ENotInitialised
    };

    /// <summary>
    /// This enum represents the current MyLocation internal state.
    /// </summary>
    internal enum RequestState
    {
        ENoRequests,
        ESearchInProgress,
        ECellIdRequestInProgress
    };

    /// <summary>
    /// Members take values from zero in declared order, so ENoActionRequired is the default of an
    /// unset field.
    /// </summary>
    internal enum MISALIAStateAction
    {
        ENoActionRequired,
        EDisplayMessage,
        ECloseApplication
    }

    internal enum MISALIAState
    {
        ENotRunning,
        ERunning,
        ERunningNoNetwork
    }
}
