/*
 * A WLAN profile copied from an existing one, with WISPr authentication info attached.
 * WlanConnection.IsWisprConnection recognises a connection by this profile type, and such a
 * connection starts with IsLoggedIn false.
 */
using Galrotro.Base.Contracts;
using Galrotro.Core.Interfaces;

namespace Galrotro.Core.Internals.WlanManager
{
    class WisprWlanConnectionProfile : WlanConnectionProfile, IWisprWlanConnectionProfile
    {
        public IL0OpcoWlanWispr AuthenticationInfo { get; private set; }

        #region construction

        /// <summary>
        /// base(existing) copies the name, SSID and flags; the new profile starts valid even if the
        /// existing one was invalidated.
        /// </summary>
        internal WisprWlanConnectionProfile(WlanConnectionProfile existing, IL0OpcoWlanWispr authenticationInfo) : base(existing)
        {
            AuthenticationInfo = authenticationInfo;
        }

        #endregion

        #region object overrides

        public override string ToString()
        {
            // Same layout as the base ToString with AuthenticationInfo appended;
            // AuthenticationInfo is dereferenced directly, so it must be non-null here.
            string temp = string.Format("[Name={0};Ssid={1};AutoVpn={2};Preferred={3};Locked={4};ProfileMode={5};AuthenticationInfo={6}]",
                                        name, ssid, AutoVpn.ToString(), Preferred.ToString(), Locked.ToString(),
                                        ProfileMode.ToString(), AuthenticationInfo.ToString());
            return temp;
        }

        #endregion
    }
}
