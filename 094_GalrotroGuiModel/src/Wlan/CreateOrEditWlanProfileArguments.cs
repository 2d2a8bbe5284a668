/*
 * Carries the state for creating or editing a WLAN profile, with the owning Form. The constructor
 * records the starting profile and flags in the Old* properties, which only it sets, and builds
 * CurrentProfile from the old profile. The public profile properties read and write
 * CurrentProfile, so afterwards the edits can be compared with the Old* values.
 */
using System.Windows.Forms;

using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Wlan
{
    internal class CreateOrEditWlanProfileArguments : ICreateOrEditWlanProfileArguments
    {
        public Form Owner { get; private set; }

        public string Ssid
        {
            get { return CurrentProfile.Ssid; }
            set { CurrentProfile.Ssid = value; }
        }

        /// <summary>
        /// Fixed at construction, unlike ProfileIsPreferred, which is publicly settable.
        /// </summary>
        public bool ProfilePreferenceCanBeChanged { get; private set; }

        public bool ProfileIsPreferred { get; set; }

        public L2WlanConnectionType ConnectionType
        {
            get { return CurrentProfile.ConnectionType; }
            set { CurrentProfile.ConnectionType = value; }
        }

        public L2WlanConnectionProfileMode ConnectionMode
        {
            get { return CurrentProfile.ConnectionMode; }
            set { CurrentProfile.ConnectionMode = value; }
        }

        /// <summary>
        /// Exposed as SecurityType but stored as the profile's AuthenticationType.
        /// </summary>
        public L2WlanAuthenticationType SecurityType
        {
            get { return CurrentProfile.AuthenticationType; }
            set { CurrentProfile.AuthenticationType = value; }
        }

        public L2WlanEncryptionType EncryptionType
        {
            get { return CurrentProfile.EncryptionType; }
            set { CurrentProfile.EncryptionType = value; }
        }

        public L2WlanSystemProfileCharacterType CharacterType
        {
            get { return CurrentProfile.CharacterType; }
            set { CurrentProfile.CharacterType = value; }
        }

        /// <summary>
        /// Stored in the profile as NetworkKeyOrPassPhrase.
        /// </summary>
        public string Password
        {
            get { return CurrentProfile.NetworkKeyOrPassPhrase; }
            set { CurrentProfile.NetworkKeyOrPassPhrase = value; }
        }

        public bool AutoVpnIsAllowed { get; private set; }
        public bool AutoVpnIsConfigured { get; set; }

        internal WlanSystemProfile OldProfile { get; private set; }
        internal bool OldProfileExists { get; private set; }
        internal bool OldProfileIsPreferred { get; private set; }
        internal bool OldAutoVpnIsConfigured { get; private set; }
        internal WlanSystemProfile CurrentProfile { get; private set; }

        internal CreateOrEditWlanProfileArguments(Form owner, bool exists, WlanSystemProfile oldProfile, bool preferenceCanBeChanged, bool profileIsPreferred, bool autoVpnIsAllowed, bool autoVpnIsConfigured)
        {
            Owner = owner;
            OldProfileExists = exists;
            OldProfile = oldProfile;
            OldProfileIsPreferred = profileIsPreferred;
            OldAutoVpnIsConfigured = autoVpnIsConfigured;
            // Edits made through the public properties go to this new profile object, not to
            // OldProfile.
            CurrentProfile = new WlanSystemProfile(OldProfile);
            ProfilePreferenceCanBeChanged = preferenceCanBeChanged;
            // ProfileIsPreferred and AutoVpnIsConfigured start equal to their Old* counterparts,
            // so a later difference means one of them was set to another value after construction.
            ProfileIsPreferred = profileIsPreferred;
            AutoVpnIsAllowed = autoVpnIsAllowed;
            AutoVpnIsConfigured = autoVpnIsConfigured;
        }
    }
}
