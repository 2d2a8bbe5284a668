/*
 * Settable implementation of IL2WlanSystemProfile, with an empty constructor and a copy
 * constructor that takes all eight properties from another instance.
 */
using System;

namespace Galrotro.Core.Contracts
{
    public class WlanSystemProfile : IL2WlanSystemProfile
    {
        public string Name { get; set; }
        public string Ssid { get; set; }
        public L2WlanConnectionType ConnectionType { get; set; }
        public L2WlanConnectionProfileMode ConnectionMode { get; set; }
        public L2WlanAuthenticationType AuthenticationType { get; set; }
        public L2WlanEncryptionType EncryptionType { get; set; }
        public L2WlanSystemProfileCharacterType CharacterType { get; set; }
        public String NetworkKeyOrPassPhrase { get; set; }

        /// <summary>
        /// Leaves the string properties null and the enum properties at their zero values.
        /// </summary>
        public WlanSystemProfile() :
            base()
        {
        }

        /// <summary>
        /// Copies each property one by one, so a property added to the interface must also be added
        /// here. Strings are shared references, but since strings are immutable, later edits to one
        /// object don't affect the other. A null argument throws NullReferenceException on the
        /// first read.
        /// </summary>
        public WlanSystemProfile(IL2WlanSystemProfile right)
        {
            AuthenticationType = right.AuthenticationType;
            CharacterType = right.CharacterType;
            ConnectionMode = right.ConnectionMode;
            ConnectionType = right.ConnectionType;
            EncryptionType = right.EncryptionType;
            Name = right.Name;
            NetworkKeyOrPassPhrase = right.NetworkKeyOrPassPhrase;
            Ssid = right.Ssid;
        }
    }

}
