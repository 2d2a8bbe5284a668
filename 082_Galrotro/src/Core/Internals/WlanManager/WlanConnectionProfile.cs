/*
 * Holds one WLAN profile: a name and SSID fixed at construction, plus AutoVpn, Preferred, Locked
 * and mode values that code in this assembly can change. A copy constructor duplicates another
 * profile. The copy always starts valid. InvalidateObject clears the valid flag, which is only
 * reported through IsValidObject.
 */
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;

namespace Galrotro.Core.Internals.WlanManager
{
    class WlanConnectionProfile : IL2WlanConnectionProfile, IL0UserWlanProfile
    {
        protected readonly string name;
        protected readonly string ssid;
        bool isValidObject;

        public string Name => name;
        public string Ssid => ssid;

        public bool AutoVpn { get; internal set; }
        public bool IsValidObject => isValidObject;

        public bool Preferred { get; internal set; }
        /// <summary>
        /// Internal, so Locked is not part of the public profile surface, but it does appear in
        /// ToString.
        /// </summary>
        internal bool Locked { get; set; }

        public L2WlanConnectionProfileMode ProfileMode { get; internal set; }

        #region internal methods

        /// <summary>
        /// Nothing here checks this flag; it only changes what IsValidObject reports.
        /// </summary>
        internal void InvalidateObject()
        {
            isValidObject = false;
        }

        #endregion

        #region construction

        internal WlanConnectionProfile(string name, string ssid, bool autoVpn, bool preferred, bool locked, L2WlanConnectionProfileMode profileMode)
        {
            this.name = name;
            this.ssid = ssid;
            AutoVpn = autoVpn;
            isValidObject = true;
            Preferred = preferred;
            Locked = locked;
            ProfileMode = profileMode;
        }

        /// <summary>
        /// Copies every field from existing, which must be non-null; the validity is not copied, so
        /// the copy is valid even if the original was invalidated.
        /// </summary>
        internal WlanConnectionProfile(WlanConnectionProfile existing)
        {
            name = existing.name;
            ssid = existing.ssid;
            AutoVpn = existing.AutoVpn;
            isValidObject = true;
            Preferred = existing.Preferred;
            Locked = existing.Locked;
            ProfileMode = existing.ProfileMode;
        }

        #endregion

        #region object overrides

        /// <summary>
        /// Produces a bracketed key=value list; the WISPr subclass repeats this layout and adds its
        /// authentication info.
        /// </summary>
        public override string ToString()
        {
            string temp = string.Format("[Name={0};Ssid={1};AutoVpn={2};Preferred={3};Locked={4};ProfileMode={5}]",
                                        name, ssid, AutoVpn.ToString(), Preferred.ToString(), Locked.ToString(), ProfileMode.ToString());
            return temp;
        }

        #endregion
    }
}
