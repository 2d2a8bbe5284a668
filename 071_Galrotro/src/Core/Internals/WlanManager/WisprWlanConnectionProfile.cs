namespace Galrotro.Core.Internals.WlanManager
{
    using Galrotro.Core.Contracts;
    using Galrotro.Core.Interfaces;
    using Galrotro.Platform;

    /// <summary>
    /// Describes the property of a WISPr profile.
    /// </summary>
    internal class WisprWlanConnectionProfile : WlanConnectionProfile, IWisprWlanConnectionProfile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WisprWlanConnectionProfile"/> class.
        /// </summary>
        /// <param name="parent">
        /// The parent object.
        /// </param>
        /// <param name="name">
        /// The name of the profile.
        /// </param>
        /// <param name="autoVpn">
        /// Marks a preconfigured profile.
        /// </param>
        /// <param name="preferred">
        /// Determines whether this profile is the 'best' choice for an automatic trigger.
        /// </param>
        /// <param name="preferredLocked">
        /// Determines whether the preferred flag may be changed.
        /// </param>
        /// <param name="profileMode">
        /// Determines the wlan authentication mode.
        /// </param>
        /// <param name="authenticationInfo">
        /// Wispr authentication data used if's a wlan hotspot.
        /// </param>
        internal WisprWlanConnectionProfile(
            WlanProfileHandling parent,
            string name,
            bool autoVpn,
            bool preferred,
            bool preferredLocked,
            L2WlanConnectionProfileMode profileMode,
            WISPrData authenticationInfo)
            : base(parent, name, autoVpn, preferred, preferredLocked, profileMode)
        {
            // The setter is private, so the hotspot login data is fixed for the lifetime of this
            // profile object.
            this.AuthenticationInfo = authenticationInfo;
        }

        #region Properties (1) 

        /// <summary>
        /// Gets the data used for the wispr authentication.
        /// </summary>
        public WISPrData AuthenticationInfo
        {
            get;
            private set;
        }

        #endregion Properties 
    }
}
