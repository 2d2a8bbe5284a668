namespace Galrotro.DeviceAccess.Obridex
{
    /// <summary>
    /// RTEN090200646 - V2.1.3 - EV#15084: PLMN structure (operator) and access tech (service) selection.
    /// </summary>
    internal class DeviceSettings
    {
        /// <summary>
        /// Each settings instance owns one selection object. Its cache starts invalid, so the card
        /// is queried on first use.
        /// </summary>
        private OpServSelection opServSel = new OpServSelection();

        internal OpServSelection OpServSel
        {
            get
            {
                return opServSel;
            }
        }

        private UsrConnProfile usrConnProf = new UsrConnProfile();

        /// <summary>
        /// RTEN090200646 - V2.1.3 - EV#15084: PLMN structure (operator) and access tech (service) selection.
        /// </summary>
        internal UsrConnProfile UsrConnProf
        {
            get
            {
                return usrConnProf;
            }
        }
    }
}
