using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;

namespace Galrotro.Base.Win32
{
    /// <summary>
    /// Text forms of the connection-manager values that Wcm prints.
    /// </summary>
    internal static class Cmodule
    {
        /// <summary>
        /// Two spaces for each level, e.g. level 2 gives four spaces.
        /// </summary>
        internal static string IndentString(int indent)
        {
            return new string(' ', Math.Max(indent, 0) * 2);
        }

        /// <summary>
        /// The time in UTC as "yyyy-MM-dd HH:mm:ss"; a zero time gives "0".
        /// </summary>
        internal static string FileTimeToString(FILETIME fileTime)
        {
            long ticks = ((long)(uint)fileTime.dwHighDateTime << 32) | (uint)fileTime.dwLowDateTime;
            if (ticks == 0)
            {
                return "0";
            }
            return DateTime.FromFileTimeUtc(ticks).ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// For example one month gives "0y 1m 0d 00:00:00.000".
        /// </summary>
        internal static string TimeIntervalToString(WCM_TIME_INTERVAL interval)
        {
            return string.Format("{0}y {1}m {2}d {3:D2}:{4:D2}:{5:D2}.{6:D3}", interval.wYear, interval.wMonth, interval.wDay, interval.wHour, interval.wMinute, interval.wSecond, interval.wMilliseconds);
        }

        /// <summary>
        /// Names the cost flags that are set, joined by '|'; no flag gives "Unknown".
        /// </summary>
        internal static string ConnectionCostToString(uint connectionCost)
        {
            List<string> names = new List<string>();
            if ((connectionCost & 0x00000001) != 0) names.Add("Unrestricted");
            if ((connectionCost & 0x00000002) != 0) names.Add("Fixed");
            if ((connectionCost & 0x00000004) != 0) names.Add("Variable");
            if ((connectionCost & 0x00010000) != 0) names.Add("OverDataLimit");
            if ((connectionCost & 0x00020000) != 0) names.Add("Congested");
            if ((connectionCost & 0x00040000) != 0) names.Add("Roaming");
            if ((connectionCost & 0x00080000) != 0) names.Add("ApproachingDataLimit");
            return names.Count == 0 ? "Unknown" : string.Join("|", names);
        }

        internal static string CostSourceToString(uint costSource)
        {
            switch (costSource)
            {
                case 0:
                    return "Default";
                case 1:
                    return "GroupPolicy";
                case 2:
                    return "User";
                case 3:
                    return "Operator";
                default:
                    return "Unknown";
            }
        }
    }
}
