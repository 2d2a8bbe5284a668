using System.Runtime.InteropServices;

namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Values are stored as 0 to 2.
    /// </summary>
    [ComVisible(false)]
    [System.Serializable]
    public enum L0AbcSuspendMethod
    {
        StepDown = 0,
        Manual = 1,
        SpecialManual = 2,
        None = StepDown,

        // Names the core and the GUI use
        Automatic = StepDown,
    }
}
