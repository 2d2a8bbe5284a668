/*
 * Three probe settings, from excluding all new devices to complete probing.
 */
namespace QUALALIA.ConnectionServices
{
    #region ProbeMethod

    internal enum ProbeMethod
    {
        ExcludeAllNewDevices,
        ExcludeUnsupportedNewDevices,
        Complete,
    }

    #endregion ProbeMethod
}
