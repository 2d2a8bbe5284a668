namespace Galrotro.Core.Internals.WlanManager
{
    using System;

    using Galrotro.Core.Contracts;

    /// <summary>
    /// Describes the properties of a Wlan profile.
    /// </summary>
    internal class WlanConnectionProfile : IWlanConnectionProfile
    {
        /// <summary>
        /// Give us the opportunity to call back.
        /// </summary>
        private readonly WlanProfileHandling parent;

        /// <summary>
        /// The name of the profile.
        /// </summary>
        private readonly string name;

        /// <summary>
        /// Determines whether the profile will trigger automatically. It's used if a profile code is displayed with 'R*'.
        /// </summary>
        private bool autoVpn;

        /// <summary>
        /// The profile is related to a network. Is a network present, a ssid is present as well.
        /// </summary>
        private bool isValidObject;

        /// <summary>
        /// Determines whether this profile is the 'best' choice for an automatic trigger.
        /// </summary>
        private bool preferred;

        /// <summary>
        /// Determines whether the Preferred flag may be changed.
        /// </summary>
        private readonly bool preferredLocked;

        /// <summary>
        /// Describes the ProfileMode of the Wlan profile.
        /// </summary>
        private L2WlanConnectionProfileMode profileMode;

        /// <summary>
        /// Initializes a new instance of the <see cref="WlanConnectionProfile"/> class. 
        /// </summary>
        /// <param name="parent">
        /// Allows callback to the parent.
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
        internal WlanConnectionProfile(
            WlanProfileHandling parent,
            string name,
            bool autoVpn,
            bool preferred,
            bool preferredLocked,
            L2WlanConnectionProfileMode profileMode)
        {
            this.parent = parent;
            this.name = name;
            this.autoVpn = autoVpn;
            // A new profile always starts valid; only InvalidateObject clears the flag, and after
            // that every setter throws.
            this.isValidObject = true;
            this.preferred = preferred;
            this.preferredLocked = preferredLocked;
            this.profileMode = profileMode;
        }

        /// <summary>
        /// Gets the name of the profile.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the profile will trigger automatically. It's used if a profile code is displayed with 'R*'.
        /// </summary>
        public bool AutoVpn
        {
            get
            {
                return this.autoVpn;
            }

            set
            {
                // Validation comes before the equality check, so even a no-op assignment on an
                // invalidated profile throws InvalidOperationException.
                this.Validator();

                if (this.autoVpn == value)
                {
                    return;
                }

                // The local field is not written here; the parent is expected to persist the
                // change and call back through the internal SetAutoVpn.
                this.parent.SetAutoVpn(this, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="IWlanConnectionProfile"/> is valid.
        /// </summary>
        public bool IsValidObject
        {
            get
            {
                return this.isValidObject;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this Profile is the 'best' choice for an automatic trigger.
        /// </summary>
        public bool Preferred
        {
            get
            {
                return this.preferred;
            }

            set
            {
                this.Validator();

                if (this.preferred == value)
                {
                    return;
                }

                // A locked profile silently ignores a change of Preferred instead of throwing, so
                // callers cannot tell the request was dropped.
                if (this.preferredLocked)
                {
                    return;
                }

                // As with AutoVpn, the new value only reaches this object if the parent calls back
                // through SetPreferred.
                this.parent.SetPreferred(this, value);
            }
        }

        /// <summary>
        /// Gets the authentication mode of this profile.
        /// </summary>
        public L2WlanConnectionProfileMode ProfileMode
        {
            get
            {
                return this.profileMode;
            }
        }

        /// <summary>
        /// Sets the properties off this profile.
        /// </summary>
        /// <param name="autoVpn">
        /// Determines whether the profile will trigger automatically. It's used if a profile code is displayed with 'R*'.
        /// </param>
        /// <param name="preferred">
        /// Determines whether this profile is the 'best' choice for an automatic trigger.
        /// </param>
        public void SetAutoVpnAndPreferred(bool autoVpn, bool preferred)
        {
            this.Validator();

            bool isPreferredFlagChanged = this.preferred != preferred;
            // When the Preferred flag is locked and would change, the whole call is dropped,
            // including any AutoVpn change requested with it.
            if (this.preferredLocked)
            {
                if (isPreferredFlagChanged)
                {
                    return;
                }
            }

            // The parent is only called when at least one of the two flags actually differs; for
            // example AutoVpn true to true with Preferred false to false returns here.
            if (this.autoVpn == autoVpn)
            {
                if (!isPreferredFlagChanged)
                {
                    return;
                }
            }

            // Both flags go to the parent in one call so it can apply them together rather than as
            // two separate updates.
            this.parent.SetAutoVpnAndPreferred(this, autoVpn, preferred);
        }

        /// <summary>
        /// Invalidates this profile.
        /// </summary>
        internal void InvalidateObject()
        {
            // Once cleared there is no way to make the object valid again; the parent must create
            // a new profile instead.
            this.isValidObject = false;
        }

        /// <summary>
        /// Sets the AutoVpn flag of this profile.
        /// </summary>
        /// <param name="autoVpn">
        /// Determines whether the profile will trigger automatically. It's used if a profile code is displayed with 'R*'.
        /// </param>
        internal void SetAutoVpn(bool autoVpn)
        {
            // Internal setters bypass Validator and the lock, so the parent can update the cached
            // state even on an invalidated or locked profile.
            this.autoVpn = autoVpn;
        }

        /// <summary>
        /// Set the preferred flag.
        /// </summary>
        /// <param name="preferred">
        /// Determines whether this profile is the 'best' choice for an automatic trigger.
        /// </param>
        internal void SetPreferred(bool preferred)
        {
            this.preferred = preferred;
        }

        /// <summary>
        /// Sets the ProfileMode flag.
        /// </summary>
        /// <param name="profileMode">
        /// Describes the authentication mode of this profile.
        /// </param>
        internal void SetProfileMode(L2WlanConnectionProfileMode profileMode)
        {
            this.profileMode = profileMode;
        }

        /// <summary>
        /// Checks if this profile is valid and throws an InvalidOperationException if it's not.
        /// </summary>
        private void Validator()
        {
            if (this.isValidObject)
            {
                return;
            }

            throw new InvalidOperationException();
        }
    }
}
