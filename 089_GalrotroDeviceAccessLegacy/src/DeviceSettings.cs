/*
 * Holds one operator service selection object and one user connection profile object; each is
 * created with the settings object and has only a getter, so callers can change its contents but
 * can't replace it.
 */
using Galrotro.DataAccessor;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.SettingsManager.Misc;
using Galrotro.SettingsManager;
using Galrotro.DeviceAccess.LegacyWrapper;


namespace Galrotro.DeviceAccess.Legacy
{
	internal class DeviceSettings
	{
        internal OpServSelection OpServSel
        {
            get { return this.opServSel; }
        }
        internal UsrConnProfile UsrConnProf
        {
            get { return this.usrConnProf; }
        }
        private OpServSelection opServSel = new OpServSelection();
        private UsrConnProfile  usrConnProf = new UsrConnProfile();
    }
}
