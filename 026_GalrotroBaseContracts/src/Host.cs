using System;

namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Enum for clarity of options
    /// </summary>
    public enum Host
    {
        /// <summary>
        /// The main application will never start automatically
        /// </summary>
        Never = 0,

        /// <summary>
        /// The main application will only start automatically when first connecting (after being plugged in)
        /// </summary>
        MobileConnect = 1,

        /// <summary>
        /// The SMS application will be started instead of the main application
        /// </summary>
        SMS = 2,

        /// <summary>
        /// Both options allowed
        /// </summary>
        Both = 3,

        /// <summary>
        /// Names the 112 plug-in code uses for the values above.
        /// </summary>
        None = Never,
        Container = MobileConnect,
        Sms = SMS,
        ContainerAndSms = Both
    }
}
