/*
 * Groups one operator/service selection object and one user connection profile, both created with
 * the instance and exposed through getter-only properties.
 */
namespace QUALALIA.ConnectionServices
{
    internal class DeviceSettings
    {
        OpServSelection opServSel = new OpServSelection();
        UsrConnProfile usrConnProf = new UsrConnProfile();

        // Sim settings
        internal OpServSelection OpServSel { get { return opServSel; } }
        internal UsrConnProfile UsrConnProf { get { return usrConnProf; } }
    }
}
