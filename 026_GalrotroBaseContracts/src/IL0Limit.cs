/*
 * A mutable usage limit holding data and time amounts, a UseData flag, a TFU prevention setting,
 * two warning flags and a start day.
 */
using Galrotro.Data;

namespace Galrotro.Base.Contracts
{
    public interface IL0Limit
    {
        long Data { get; set; }
        long Time { get; set; }
        bool UseData { get; set; }
        TFU Prevent { get; set; }
        bool WarnBefore { get; set; }
        bool WarnWhen { get; set; }
        int StartDay { get; set; }
    }
}
