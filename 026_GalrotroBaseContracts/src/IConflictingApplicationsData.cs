namespace Galrotro.Base.Contracts {

    /// <summary>
    /// This interface provides information about the conflicting applications,
    /// controls the configuration of the ConflictManager and gives information about the ConflictManager in use.
    /// </summary>
    public interface IConflictingApplicationsData {
        /// <summary>
        /// Description of the currently active conditions for the conflicting applications.
        /// </summary>
        ConflictingAppsMode ConflictingApps {
            // Read-only here; unlike ConfAppsModeStatus, implementers decide how it changes.
            get;
        }

        /// <summary>
        /// Name of the type of the ConflictManager currently active.
        /// </summary>
        ConflictManagerType ConflictManagerType {
            get;
        }

        /// <summary>
        /// Valid value of the configuration of the operation mode of the ConflictManager.
        /// </summary>
        ConflictingAppsMode ConfAppsMode {
            // ConfAppsMode is the configured value, while ConfAppsModeStatus below is the live
            // mode.
            get;
        }

        /// <summary>
        /// Current operation mode of the ConflictManager.
        /// </summary>
        ConflictingAppsMode ConfAppsModeStatus {
            // This is the only settable member of the interface, so callers change the operating
            // mode through it.
            get;
            set;
        }
    }
}
