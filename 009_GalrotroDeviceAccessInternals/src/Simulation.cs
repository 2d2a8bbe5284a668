/*
 * Replays a recorded statistics session from a text file by feeding each line into StatisticData
 * as if the events were happening live. IsEnabled reads the StatOption and StatPath registry
 * values and decides once whether replay is on. Simulate then opens the path IsEnabled cached,
 * splits every line on semicolons, and dispatches on the event name using the Parse helpers.
 * IsEnabled must run before Simulate, because only it fills regStatPath. After one full pass
 * Simulate switches itself off.
 */
using System;
using System.Globalization;
using System.IO;
using System.Diagnostics;
using System.Threading;

using Galrotro.LogEngine;
using Galrotro.Data;
using Microsoft.Win32;
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Internals
{
    public static class Simulation
    {
        /// <summary>
        /// isEnabled and shouldRun form three states: not yet checked (false, true), replay on
        /// (true, true) and settled off (false, false). After Simulate finishes they are (true,
        /// false), so IsEnabled keeps returning true while Simulate does nothing.
        /// </summary>
        private static bool isEnabled = false;
        private static bool shouldRun = true;
        private static string regStatOption = string.Empty;
        private static string regStatPath = string.Empty;
        private static Logger logger;

        public static bool IsEnabled()
        {
            if (isEnabled)
            {
                // already enabled, leave it there
                return true;
            }

            if (!shouldRun)
            {
                // already handled, disabled, return false and do nothing
                return false;
            }

            // Upper-casing lets the token match in any case, so "replay;" counts the same as
            // "REPLAY;".
            regStatOption = RegistryData.ReadVfUser("StatOption", true).ToUpper(CultureInfo.InvariantCulture);
            regStatPath = RegistryData.ReadVfUser("StatPath", true);
            // Replay needs REPLAY followed by a semicolon and a non-empty path. "RECORD;REPLAY;"
            // passes, but "REPLAY" alone fails and fixes shouldRun at false, so the registry is
            // not read again.
            if (string.IsNullOrEmpty(regStatOption) || regStatOption.Contains("REPLAY;")==false || string.IsNullOrEmpty(regStatPath))
            {
                shouldRun = false;
                return false;
            }

            isEnabled = true;
            return isEnabled;
        }


        public static void Simulate()
        {
            logger = Logger.GetLogger(CommonStrings.ConnectionServicesLoggerName, CommonStrings.ConnectionServicesLoggerId);

            // shoud not run, return
            if (!shouldRun) return;

            StreamReader sr = new StreamReader(regStatPath);
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                // Each line has the form name;tick;args. For example, "ReportRxTx;12345;100;200"
                // gives name ReportRxTx, tick 12345 and counters 100 and 200. A line with too few
                // fields or a non-numeric tick throws out of Simulate before shouldRun is cleared.
                string[] field = line.Split(new char[] { ';' });
                long tickCount = long.Parse(field[1]);

                switch (field[0])
                {
                    case "ReportPPPConnected":
                        StatisticData.ReportPPPConnected(tickCount, ParseBearer(field[2]), ParseBool(field[3]), field[4], field[5], field[6]);
                        break;
                    case "ReportConnected":
                        StatisticData.ReportConnected(tickCount, ParseBearer(field[2]), ParseBool(field[3]), field[4], field[5], field[6]);
                        break;
                    case "ReportChange_Bearer":
                        StatisticData.ReportChange(tickCount, ParseBearer(field[2]));
                        break;
                    case "ReportChange_Roaming":
                        StatisticData.ReportChange(tickCount, ParseBool(field[2]));
                        break;
                    case "ReportChange_LacCellId":
                        StatisticData.ReportChange(tickCount, field[2], field[3]);
                        break;
                    case "ReportRxTx":
                        // Counters are parsed as 32-bit values and widened for ReportRxTx, so a
                        // recorded counter above UInt32.MaxValue makes Parse throw.
                        StatisticData.ReportRxTx(tickCount, UInt32.Parse(field[2]), UInt32.Parse(field[3]));
                        break;
                    case "ReportDisconnect":
                        StatisticData.ReportDisconnect(tickCount, ParseReason(field[2]));
                        break;
                    case "ReportDisconnected":
                        // Replay waits one second of real time before the disconnected event. The
                        // tick passed on is still the recorded one.
                        Thread.Sleep(1000);
                        StatisticData.ReportDisconnected(tickCount, ParseReason(field[2]), field[3]);
                        break;
                    default:
                        // Unknown event names are logged and skipped, and the loop goes on with
                        // the next line.
                        if (logger != null) { logger.Log(TraceLevel.Error, "Simulate: unknown order " + field[0]); }
                        break;
                }
            }
            // Reached only after the whole file is read, so every later call returns at once.
            shouldRun = false;
        }

        /// <summary>
        /// Maps bearer text to ConnectionType without regard to case, so "HspaPlus" is lowered to
        /// hspaplus and gives hspaPlus. The text "gsm" is what yields gsmCs. Any other text is
        /// logged and becomes unknown.
        /// </summary>
        private static ConnectionType ParseBearer(string txt)
        {
            switch (txt.ToLower())
            {
                case "unknown": return ConnectionType.unknown;
                case "gprs":    return ConnectionType.gprs;
                case "g3":      return ConnectionType.g3;
                case "hsdpa":   return ConnectionType.hsdpa;
                case "edge":    return ConnectionType.edge;
                case "hsupa":   return ConnectionType.hsupa;
                case "hspaplus": return ConnectionType.hspaPlus;
                case "hspaplusdual": return ConnectionType.hspaPlusDual;
                case "csd":     return ConnectionType.csd;
                case "hscsd":   return ConnectionType.hscsd;
                case "gsm":     return ConnectionType.gsmCs;
                case "noservice": return ConnectionType.noService;
            }
            if (logger != null) { logger.Log(TraceLevel.Error, "Simulate: ParseBearer: " + txt); }
            return ConnectionType.unknown;
        }

        /// <summary>
        /// Builds a DisconnectReason by OR-ing one flag per comma-separated word, the form an
        /// enum's ToString gives for combined flags. For example, "byUser, lostNetwork" is lowered,
        /// split and trimmed into byuser and lostnetwork, and both flags are OR-ed onto the
        /// starting unknownCause value. Unrecognised words are logged and add nothing.
        /// </summary>
        private static DisconnectReason ParseReason(string txt)
        {
            DisconnectReason dr = DisconnectReason.unknownCause;
            string[] words = txt.ToLower().Split(new char[] { ',' });
            foreach (string word in words)
            {
                switch (word.Trim())
                {
                    case "unknowncause":
                        dr = dr | DisconnectReason.unknownCause; 
                        break;
                    case "byuser":
                        dr = dr | DisconnectReason.byUser;
                        break;
                    case "shutdown":
                        dr = dr | DisconnectReason.shutdown;
                        break;
                    case "raserror":
                        dr = dr | DisconnectReason.pppError;
                        break;
                    case "vmcinternalerror":
                        dr = dr | DisconnectReason.internalError;
                        break;
                    case "lostnetwork":
                        dr = dr | DisconnectReason.lostNetwork;
                        break;
                    case "unknownsim":
                        dr = dr | DisconnectReason.unknownSim;
                        break;
                    case "nodisconnectafterconnect":
                        dr = dr | DisconnectReason.noDisconnect;
                        break;
                    case "wansdkerror":
                        dr = dr | DisconnectReason.wanSDKError;
                        break;
                    case "couldnotcamponselectedoperator":
                        dr = dr | DisconnectReason.connectionNAS;
                        break;
                    case "byuserstandby":
                        dr = dr | DisconnectReason.standby;
                        break;
                    case "connecttolan":
                        dr = dr | DisconnectReason.connectToLan;
                        break;
                    // connecttolan and connecttopreferredwlan both set the same connectToLan flag.
                    case "connecttopreferredwlan":
                        dr = dr | DisconnectReason.connectToLan;
                        break;
                    case "connecttootherwlan":
                        dr = dr | DisconnectReason.connectToOtherWlan;
                        break;
                    case "phaseconnecting":
                        dr = dr | DisconnectReason.phaseConnecting;
                        break;
                    case "phaseconnected":
                        dr = dr | DisconnectReason.phaseConnected;
                        break;
                    default:
                        if (logger != null) { logger.Log(TraceLevel.Error, "Simulate: ParseReason: " + word); }
                        break;
                }
            }
            return dr;
        }

        /// <summary>
        /// Accepts true or false in any case, matching bool.ToString output such as "True".
        /// Anything else is logged and read as false.
        /// </summary>
        private static bool ParseBool(string txt)
        {
            switch (txt.ToLower())
            {
                case "true": return true;
                case "false": return false;
            }
            if (logger != null) { logger.Log(TraceLevel.Error, "Simulate: ParseBool: " + txt); }
            return false;
        }    

    }
}
