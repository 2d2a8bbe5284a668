using System;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// State flags of a provider; the values are those of MBN_PROVIDER_STATE. A provider whose
    /// state is not known yet has None, which device-access callers also name Off and
    /// Uninitialized.
    /// </summary>
    [Flags]
    public enum MbbProviderState
    {
        None = 0,
        Off = None,
        Uninitialized = None,
        Home = 1,
        Forbidden = 2,
        Preferred = 4,
        Visible = 8,
        Registered = 16
    }
}
