using System;

namespace Galrotro.Data
{
    /// <summary>
    /// This enumeration is used for device switching.
    /// </summary>
    [Serializable]
    public enum SwitchingBehaviourMode
    {
        /// <summary>
        /// No automatic device switch is executed, ask the user.
        /// </summary>
        Prompt = 0,

        /// <summary>
        /// The automatic device switch is deactivated.
        /// </summary>
        Manual = 1,

        /// <summary>
        /// The advanced device switch is used.
        /// <para>
        /// Tip: User will be asked as many times as new devices are plugged.
        /// </para>
        /// </summary>
        Auto = 2,

        /// <summary>
        /// Names the Platform classes use for the values above.
        /// </summary>
        Automatic = Auto,

        /// <summary>
        /// Names the reporting uses: None is the manual mode; the band-filter modes switch with
        /// the band filter cleared or reset.
        /// </summary>
        None = Manual,
        BandFilterClear = 3,
        BandFilterReset = 4,

        // Names the core uses
        AlwaysAsk = Prompt,
        KeepAndFlushOnUserRequest = Prompt,
        UseAsNecessary = Manual,
        KeepAndSwitchAutomatically = Auto,

        // Names the GUI views use
        Off = Manual,

        // Names the application host uses
        AutoMode = Auto,
        ManualMode = Manual,
        Suspend = 100,
        Continue = 101,
        DifferentNetworkOnly = 102,
    }
}
