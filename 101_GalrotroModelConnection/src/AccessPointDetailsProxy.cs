/*
 * Maps the access point interface straight onto an IMobileCoreProfile with no caching:
 * AccessPointName reads and writes Apn, Username reads and writes User, and the other four use
 * same-named profile fields. Every setter first compares with the stored value and returns early
 * when they are equal, so an unchanged value never reaches the profile's setter. This lets
 * AccessPointDetails.UpdateProxy assign all six fields without touching the ones that did not
 * change.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Model.Connection
{
    internal sealed class AccessPointDetailsProxy : IAccessPointDetails
    {       
        /// <summary>
        /// The profile is held rather than copied, so changes made to it elsewhere show up in later
        /// reads.
        /// </summary>
        public Core.Contracts.IMobileCoreProfile Profile { get; private set; }

        public AccessPointDetailsProxy(Core.Contracts.IMobileCoreProfile profile)
        {
            Profile = profile;
        }

        #region IAccessPointDetails Members

        public string AccessPointName
        {
            get
            {
                return Profile.Apn;
            }
            set
            {
                // Ordinal string equality: a null value over a stored empty string counts as
                // different and is written.
                if (Profile.Apn == value) return;
                Profile.Apn = value;
            }
        }

        public bool UseAuthentication
        {
            get
            {
                return Profile.UseAuthentication;
            }
            set
            {
                if (Profile.UseAuthentication == value) return;
                Profile.UseAuthentication = value;
            }
        }

        public string Username
        {
            get
            {
                return Profile.User;
            }
            set
            {
                if (Profile.User == value) return;
                Profile.User = value;
            }
        }

        public string Password
        {
            get
            {
                return Profile.Password;
            }
            set
            {
                if (Profile.Password == value) return;
                Profile.Password = value;
            }
        }

        public bool RequestAuthenticationDetails
        {
            get
            {
                return Profile.RequestAuthenticationDetails;
            }
            set
            {
                if (Profile.RequestAuthenticationDetails == value) return;
                Profile.RequestAuthenticationDetails = value;
            }
        }

        public bool EnableIpv6
        {
            get
            {
                return Profile.EnableIpv6;
            }
            set
            {
                if (Profile.EnableIpv6 == value) return;
                Profile.EnableIpv6 = value;
            }          
        }
               
        #endregion
    }
}
