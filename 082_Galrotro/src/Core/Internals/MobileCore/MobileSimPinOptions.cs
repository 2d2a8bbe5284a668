namespace Galrotro.Core.Internals.MobileCore
{
    using Galrotro.Core.Contracts;

    /// <summary>
    /// Every option defaults to false until a core fills it in through the internal setters.
    /// </summary>
    internal class MobileSimPinOptions : IL2MobileSimPinOptions
    {
        /// <summary>
        /// Gets a value indicating whether saving the PIN is allowed.
        /// </summary>
        public bool SavingPinIsAllowed { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the PIN is saved.
        /// </summary>
        public bool PinIsSaved { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the property ChangingPinIsAllowed is available.
        /// </summary>
        public bool ChangingPinIsAllowed { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the property TogglingPinIsAllowed is available.
        /// </summary>
        public bool TogglingPinIsAllowed { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the PIN is enabled on SIM or not.
        /// </summary>
        public bool PinIsEnabled { get; internal set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MobileSimPinOptions"/> class.
        /// </summary>
        internal MobileSimPinOptions()
        {
            // Explicit false values keep all PIN operations disallowed until the device reports
            // otherwise.
            this.SavingPinIsAllowed = false;
            this.PinIsSaved = false;
            this.ChangingPinIsAllowed = false;
            this.TogglingPinIsAllowed = false;
            this.PinIsEnabled = false;
        }
    }
}
