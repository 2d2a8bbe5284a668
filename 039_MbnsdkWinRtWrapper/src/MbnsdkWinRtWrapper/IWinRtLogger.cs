/*
 * Declares one logging method taking a trace level and message.
 */
using System.Diagnostics;
using Windows.Foundation;

namespace MbnsdkWinRtWrapper
{
    public interface IWinRtLogger
    {
        void Log(TraceLevel level, string message);
    }
}
