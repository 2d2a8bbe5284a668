/*
 * Replays recorded connection events from a text file and raises them through
 * ReportingNotifications as if a device had reported them. IsEnabled reads two registry values and
 * decides whether replay is configured. Simulate then reads the file named by the path value line
 * by line, splits each line on semicolons and dispatches on the first field to build the matching
 * event args. The parse helpers turn text fields into bearer, reason and flag values, and log text
 * they do not recognise. The static flags are shared: a rejected configuration or a finished
 * replay clears shouldRun, so later Simulate calls return at once.
 */
using System;
using System.Threading;
using System.Globalization;
using System.Diagnostics;

using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using Galrotro.Data;
using System.IO;
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Obridex
{
    static class Simulation
    {
        /// <summary>
        /// Latches to true once the configuration check passes, so later IsEnabled calls skip the
        /// registry reads.
        /// </summary>
        static bool isEnabled = false;
        /// <summary>
        /// Cleared when the configuration is missing or a replay has finished; IsEnabled and
        /// Simulate both stop early once it is false, and nothing in this class sets it back to
        /// true.
        /// </summary>
        static bool shouldRun = true; 
        /// <summary>
        /// Holds the uppercased StatOption value; replay needs it to contain "REPLAY;".
        /// </summary>
        static string regStatOption = String.Empty; 
        /// <summary>
        /// Holds the replay file path; IsEnabled fills it in and Simulate opens it.
        /// </summary>
        static string regStatPath = String.Empty;

        static Logger logger;        

        public static bool IsEnabled()
        {
            if (isEnabled)
            {
                return isEnabled;
            }

            // A failed check is remembered here, so the registry is not read again after replay
            // has been ruled out.
            if (!shouldRun)
            {
                return false;
            }

            regStatOption = RegistryData.ReadVfUser("StatOption", true).ToUpper(CultureInfo.InvariantCulture);
            regStatPath = RegistryData.ReadVfUser("StatPath", true);

            // Uppercasing above makes the "REPLAY;" test case-insensitive: "Replay;x" becomes
            // "REPLAY;X" and passes. An empty path fails even when the option matches.
            if ((String.IsNullOrEmpty(regStatOption) || (regStatOption.Contains("REPLAY;") == false)) || String.IsNullOrEmpty(regStatPath))
            {
                shouldRun = false;
                return false;
            }

            isEnabled = true;
            return isEnabled;
        }

        public static void Simulate()
        {
            
            // The logger is fetched before anything else so that the Parse helpers can log bad
            // fields during the replay.
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Communication);

            // Depends on IsEnabled having succeeded, because only that fills regStatPath; after a
            // completed replay this returns immediately.
            if (shouldRun == false) { return; }

            StreamReader replayFileReader = new StreamReader(regStatPath);
            string replayFileLine;
            // Each line reads "command;tickOffset;arg2;...". Fields 5 and 6 are read for every
            // command, so every line needs at least seven fields.
            while ((replayFileLine = replayFileReader.ReadLine()) != null)
            {
                string[] replayFileLineParts = replayFileLine.Split(';');

                // Field 1 becomes the tick offset attached to whichever event this line raises.
                long tickOffset = long.Parse(replayFileLineParts[1]);

                UInt32 myHdrRxBitDataRate, myHdrTxBitDataRate;
                // A field 5 or 6 that is not a valid UInt32 is blanked, so the connected events
                // below receive either a number string or "". For example, "abc" becomes "" and
                // "5000" stays "5000".
                try { myHdrRxBitDataRate = UInt32.Parse(replayFileLineParts[5]); }
                catch { replayFileLineParts[5] = String.Empty; }

                try { myHdrTxBitDataRate = UInt32.Parse(replayFileLineParts[6]); }
                catch { replayFileLineParts[6] = String.Empty; }
            
                // Always zero here; it is passed into both the connection-established and the
                // connection-broken events.
                ulong downloadRemainingDownloads = 0;

                switch (replayFileLineParts[0])
                {              
                    // Field 2 is the bearer name, field 3 is "true" or "false", field 4 is passed
                    // as raw text, and fields 5 and 6 are the validated rate strings.
                    case "ReportPPPConnected":   
                        ConnectionEstablishedEventArgs pppEstEvent = new ConnectionEstablishedEventArgs(tickOffset, ParseBearer(replayFileLineParts[2]),
                                    ParseBool(replayFileLineParts[3]), replayFileLineParts[4], 
                                    downloadRemainingDownloads, replayFileLineParts[5], replayFileLineParts[6]);
                        ReportingNotifications.NotifyAboutPppConnectionEstablished(pppEstEvent);
                        break;
             
                    case "ReportConnected":
                        ConnectionEstablishedEventArgs connEvent = new ConnectionEstablishedEventArgs(tickOffset, ParseBearer(replayFileLineParts[2]), 
                                    ParseBool(replayFileLineParts[3]), replayFileLineParts[4], 
                                    downloadRemainingDownloads, replayFileLineParts[5], replayFileLineParts[6]);
                        ReportingNotifications.NotifyAboutConnectionEstablished(connEvent);
                        break;

                    case "ReportChange_Bearer":
                        BearerChangedEventArgs bearerChgEvent = new BearerChangedEventArgs(tickOffset, ParseBearer(replayFileLineParts[2]));
                        ReportingNotifications.NotifyAboutBearerChanged(bearerChgEvent);
                        break;

                    case "ReportChange_Roaming":
                        RoamingChangedEventArgs roamingChgEvent = new RoamingChangedEventArgs(tickOffset, ParseBool(replayFileLineParts[2]));
                        ReportingNotifications.NotifyAboutRoamingChanged(roamingChgEvent);
                        break;
 
                    // Fields 2 and 3 are passed on as raw strings, with no validation.
                    case "ReportChange_LacCellId":
                        LocationChangedEventArgs lacCidChgEvent = new LocationChangedEventArgs(tickOffset, replayFileLineParts[2], replayFileLineParts[3]);
                        ReportingNotifications.NotifyAboutLocationChanged(lacCidChgEvent);
                        break;

                    // Fields 2 and 3 must parse as UInt32. Unlike fields 5 and 6 they have no
                    // fallback, so a bad value throws out of Simulate.
                    case "ReportRxTx":
                        ThroughputChangedEventArgs rxTxEvent = new ThroughputChangedEventArgs(tickOffset, UInt32.Parse(replayFileLineParts[2]), UInt32.Parse(replayFileLineParts[3]));
                        ReportingNotifications.NotifyAboutThroughputChanged(rxTxEvent);
                        break;
         
                    // Raises the breaking notification with an empty text field. Field 2 may list
                    // several reasons separated by commas.
                    case "ReportDisconnect":
                        string downloadReason = String.Empty;
                        ConnectionBrokenEventArgs Disconnect = new ConnectionBrokenEventArgs(tickOffset, ParseReason(replayFileLineParts[2]), downloadReason, downloadRemainingDownloads);
                        ReportingNotifications.NotifyAboutConnectionBreaking(Disconnect);
                        break;                   

                    case "ReportDisconnected":
                        // Blocks the replaying thread for one second before the broken
                        // notification, which also delays every line after it.
                        System.Threading.Thread.Sleep(1000);
                        ConnectionBrokenEventArgs disconnected = new ConnectionBrokenEventArgs(tickOffset, ParseReason(replayFileLineParts[2]), replayFileLineParts[3], downloadRemainingDownloads);
                        ReportingNotifications.NotifyAboutConnectionBroken(disconnected);
                        break;

                    default:

                        // Unknown commands are logged and skipped, and the replay continues with
                        // the next line.
                        if (logger != null) { logger.Log(TraceLevel.Error, "Simulate: unknown order " + replayFileLineParts[0]); }
                        break;
                }

            }

            // Marks the replay as done so a second Simulate call does nothing. IsEnabled keeps
            // returning true through the cached isEnabled.
            shouldRun = false;
        }


        /// <summary>
        /// Matches the name case-insensitively, so "HSDPA" gives ConnectionType.HSDPA. An
        /// unrecognised name is logged and mapped to ConnectionType.Unknown.
        /// </summary>
        static ConnectionType ParseBearer(string txt)
        {
            switch (txt.ToLower())
            {
                case "unknown":
                    return ConnectionType.Unknown;
                case "gprs":
                    return ConnectionType.GPRS;
                case "g3":
                    return ConnectionType.G3;
                case "hsdpa":
                    return ConnectionType.HSDPA;
                case "edge":
                    return ConnectionType.EDGE;
                case "hsupa":
                    return ConnectionType.HSUPA;
                case "hspaplus":
                    return ConnectionType.HSPAplus;
                case "hspaplusdual":
                    return ConnectionType.HSPAplusDual;
                case "csd":
                    return ConnectionType.CSD;
                case "hscsd":
                    return ConnectionType.HSCSD;
                case "gsm":
                    return ConnectionType.GSM;
                case "noservice":
                    return ConnectionType.NoService;
            }

            if (logger != null) { logger.Log(TraceLevel.Error, "Simulate: ParseBearer: " + txt); }
            return ConnectionType.Unknown;
        }

        /// <summary>
        /// Combines comma-separated tokens into one flag value, starting from UnknownCause. For
        /// example, "ByUser, Shutdown" is lowercased, split and trimmed into "byuser" and
        /// "shutdown", giving UnknownCause | ByUser | Shutdown. Unrecognised tokens are logged and
        /// ignored.
        /// </summary>
        static DisconnectReason ParseReason(string txt)
        {
            DisconnectReason reason = DisconnectReason.UnknownCause;

            string[] reasonParts = txt.ToLower().Split(',');
            foreach (string reasonPart in reasonParts)
            {
                switch (reasonPart.Trim())
                {
                    case "unknowncause":
                        reason = reason | DisconnectReason.UnknownCause;
                        break;

                    case "byuser":
                        reason = reason | DisconnectReason.ByUser;
                        break;

                    case "shutdown":
                        reason = reason | DisconnectReason.Shutdown;
                        break;

                    case "raserror":
                        reason = reason | DisconnectReason.RasError;
                        break;

                    case "vmcinternalerror":
                        reason = reason | DisconnectReason.QUALALIAInternalError;
                        break;

                    case "lostnetwork":
                        reason = reason | DisconnectReason.LostNetwork;
                        break;

                    case "unknownsim":
                        reason = reason | DisconnectReason.UnknownSim;
                        break;

                    case "nodisconnectafterconnect":
                        reason = reason | DisconnectReason.NoDisconnectAfterConnect;
                        break;

                    case "wansdkerror":
                        reason = reason | DisconnectReason.WanSdkError;
                        break;

                    case "couldnotcamponselectedoperator":
                        reason = reason | DisconnectReason.CouldNotCampOnSelectedOperator;
                        break;

                    case "byuserstandby":
                        reason = reason | DisconnectReason.ByUserStandBy;
                        break;

                    case "connecttolan":
                        reason = reason | DisconnectReason.ConnectToLan;
                        break;
                    
                    case "connecttopreferredwlan":
                        reason = reason | DisconnectReason.ConnectToLan;
                        break;

                    case "connecttootherwlan":
                        reason = reason | DisconnectReason.ConnectToOtherWlan;
                        break;

                    case "phaseconnecting":
                        reason = reason | DisconnectReason.PhaseConnecting;
                        break;

                    case "phaseconnected":
                        reason = reason | DisconnectReason.PhaseConnected;
                        break;
                    
                    default:

                        if (logger != null) { logger.Log(TraceLevel.Error, "Simulate: ParseReason: " + reasonPart); }
                        break;
                }
            }
            return reason;
        }

        /// <summary>
        /// Accepts "true" or "false" in any case; anything else is logged and read as false.
        /// </summary>
        static bool ParseBool(string txt)
        {
            switch (txt.ToLower())
            {
                case "true":
                    return true;
                case "false":
                    return false;
            }

            if (logger != null) { logger.Log(TraceLevel.Error, "Simulate: ParseBool: " + txt); }
            return false;
        }

       

    }
}
