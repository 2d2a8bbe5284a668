/*
 * Holds internal timing, threshold and network-list values as a plain serializable object. The
 * constructor gives each value a default, and Settings.ReadSettings replaces each one with the
 * text of a matching element under Intern, falling back to the same numbers when that element is
 * missing. ToString joins all values into a multi-line text that Settings.ToString puts at the top
 * of its dump.
 */
using System;
using Galrotro.Data;

namespace Galrotro.SettingsManager
{
    #region INTERNALS
    /// <summary>
    /// Class for storing Internal settings.
    /// </summary>
    [Serializable]
    public class Internals
    {
        public int WaitSimReady { get; set; }

        public string WlanStopList { get; set; }

        public int WaitUntilReportingFinished { get; set; }

        public int CheckForOpcofileChanged { get; set; }

        public int WwanIdleTime { get; set; }

        public int WwanIdleThreshold { get; set; }

        public int WlanIdleTime { get; set; }

        public int WlanIdleThreshold { get; set; }

        public Internals()
        {
            WaitUntilReportingFinished = 8;
            CheckForOpcofileChanged = 60;
            // Comma-separated names, kept with a trailing comma.
            WlanStopList = "Local Area,LAN,1394,";
            WaitSimReady = 30;
            WwanIdleTime = 10;
            WwanIdleThreshold = 256;
            WlanIdleTime = 8;
            WlanIdleThreshold = 512;
        }

        public override string ToString()
        {
            return string.Concat("WaitRep=", WaitUntilReportingFinished, " WaitSimReady=", WaitSimReady, ";OpcoChanged=", CheckForOpcofileChanged, Environment.NewLine, ";Wlan=", WlanStopList, Environment.NewLine, ";WwanIdleTime=", WwanIdleTime, ";WwanIdleThreshold=", WwanIdleThreshold, Environment.NewLine, ";WlanIdleTime=", WlanIdleTime, ";WlanIdleThreshold=", WlanIdleThreshold);
        }
    }
    #endregion
}
