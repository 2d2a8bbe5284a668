/*
 * Editable snapshot of a WLAN profile's name, AutoVpn and Preferred values, taken in the
 * constructor; SetData writes edits back to the same profile and reports whether anything was
 * written.
 */
namespace Galrotro.Core.Contracts
{
    public class DataHolder
    {
        readonly IWlanConnectionProfile profile;

        public string Name { get; private set; }

        public bool AutoVpn { get; set; }
        public bool Preferred { get; set; }

        public DataHolder(IWlanConnectionProfile p)
        {
            profile = p;
            AutoVpn = p.AutoVpn;
            Name = p.Name;
            Preferred = p.Preferred;
        }

        /// <summary>
        /// Compares the edited values with the profile's current ones. If both differ, one combined
        /// call writes both. If only Preferred differs, its setter is used. For example, a holder
        /// with AutoVpn true and Preferred false, against a profile with false and true, takes the
        /// combined branch and returns true. With no difference nothing is written and false is
        /// returned. Name is never written back.
        /// </summary>
        public bool SetData()
        {
            bool ret = false;

            if ((AutoVpn != profile.AutoVpn) && (Preferred != profile.Preferred))
            {
                profile.SetAutoVpnAndPreferred(AutoVpn, Preferred);
                ret = true;
            }
            else
            {
                if (AutoVpn != profile.AutoVpn)
                {
                    // AutoVpn is read-only on the profile; Preferred is unchanged here, so the
                    // combined call writes AutoVpn alone.
                    profile.SetAutoVpnAndPreferred(AutoVpn, Preferred);
                    ret = true;
                }
                else if (Preferred != profile.Preferred)
                {
                    profile.Preferred = Preferred;
                    ret = true;
                }
            }



            return ret;
        }
    }
}
