using Galrotro.Base.Win32;

namespace Galrotro.Base.Win32
{
    /// <summary>
    /// No members yet. The type only reserves the name in this namespace.
    /// </summary>
    public class MisaliaHash
    {
    }
}
