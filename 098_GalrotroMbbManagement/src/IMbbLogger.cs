using System.Diagnostics;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Log sink handed to MbbManager.GetObject; MbbLogger passes every message of the library to it.
    /// </summary>
    public interface IMbbLogger
    {
        void Log(TraceLevel level, string message);
    }
}
