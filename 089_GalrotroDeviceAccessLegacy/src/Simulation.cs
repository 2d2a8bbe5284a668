/*
 * Replays a recorded connection log so that the same notifications and CurrentInformation updates
 * a real device would produce can be driven from a file, for testing. IsEnabled reads two user
 * registry values and caches the result. Replay requires an option containing "REPLAY;" and a
 * non-empty file path. Simulate must follow a successful IsEnabled, because it takes the file path
 * from the state IsEnabled filled in. It reads the file line by line, dispatches on the first
 * semicolon-separated field, and uses the helper parsers to turn text fields into enums and
 * booleans. After one full replay the shared shouldRun flag stays false, so the file is replayed
 * at most once.
 */
using System;
using System.Diagnostics;
using System.IO;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Legacy
{
    internal static class Simulation
    {

        /// <summary>
        /// Assigned only at the start of Simulate; the parse helpers check for null because they
        /// log through it.
        /// </summary>
        private static Logger logger;
        /// <summary>
        /// isEnabled caches a positive result and shouldRun a negative one (or a finished replay),
        /// so the registry is read at most once per successful decision.
        /// </summary>
        private static bool isEnabled = false;
        private static bool shouldRun = true;
        private static string regStatOption = String.Empty;
        private static string regStatPath = String.Empty;

        #region methods  create and provide the logger object

        /// <summary>
        /// Check if the registry settings are enabled to simulate a
        /// connection as read from a file.
        /// </summary>
        /// <returns><c>true</c> if simulation is on, <c>false</c> otherwise</returns>
        public static bool IsEnabled()
        {
            if (isEnabled)
            {
                return true;
            }
            if (!shouldRun)
            {
                return false;
            }
            // Upper-cased with the invariant culture so the "REPLAY;" test below is
            // case-insensitive.
            regStatOption = RegistryData.ReadVfUser("StatOption", true).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            regStatPath = RegistryData.ReadVfUser("StatPath", true);
            // For example, "TRACE;replay;" with a path enables replay, while "REPLAY" without the
            // semicolon or an empty path disables it permanently.
            if (String.IsNullOrEmpty(regStatOption) || !regStatOption.Contains("REPLAY;") || String.IsNullOrEmpty(regStatPath))
            {
                shouldRun = false;
                return false;
            }
            isEnabled = true;
            return isEnabled;
        }

        #endregion

        #region methods  connection simulation which is still done with Galrotro OWN PHONE statistics

        /// <summary>
        /// Read connection simulation data from file and replay
        /// the connection correspondingly. Just for test purposes.
        /// </summary>
        public static void Simulate()
        {
            // The logger is fetched even when replay will not run.
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.StateMachine);
            if (!shouldRun)
            {
                return;
            }
            var sr = new StreamReader(regStatPath);
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                // Record layout: field 0 is the command and field 1 the ticks as Int64. A
                // malformed number throws from Int64.Parse, and a line with too few fields throws
                // on indexing, which ends the replay.
                var values = line.Split(';');
                var ticks = Int64.Parse(values[1]);
                // Every replayed event is reported with position 0.
                var position = (ulong)0;
                switch (values[0])
                {
                    // Fields 2 to 6 are bearer name, roaming flag, and three text values passed
                    // through in order; the PPP and final connected records share this layout.
                    case "ReportPPPConnected":
                        var post31 = new ConnectionEstablishedEventArgs(
                            ticks,
                            ParseBearer(values[2]),
                            ParseBool(values[3]),
                            values[4],
                            position,
                            values[5],
                            values[6]);
                        ReportingNotifications.NotifyAboutPppConnectionEstablished(post31);
                        break;
                    case "ReportConnected":
                        var post32 = new ConnectionEstablishedEventArgs(
                            ticks,
                            ParseBearer(values[2]),
                            ParseBool(values[3]),
                            values[4],
                            position,
                            values[5],
                            values[6]);
                        ReportingNotifications.NotifyAboutConnectionEstablished(post32);
                        break;
                    case "ReportChange_Bearer":
                        // Only the bearer and ticks are set on the network info; every other
                        // property keeps its default.
                        ReportingNotifications.NotifyAboutNetworkCarrierChanged(new MobileNetworkInfo
                            {
                                RadioAccessTechnology = ParseBearer(values[2]),
                                CarrierChangeTicks = ticks
                            });
                        break;
                    case "ReportChange_Roaming":
                        CurrentInformation.UpdateNetworkInfo(ParseBool(values[2]), ticks);
                        break;
                    case "ReportChange_LacCellId":
                        // Field 3 is passed as the first argument and field 2 as the second, with
                        // an empty third value.
                        CurrentInformation.UpdateNetworkInfo(values[3], values[2], String.Empty, ticks);
                        break;
                    case "ReportRxTx":
                        // Byte counts are parsed as UInt32 and then widened to long, so a negative
                        // value or one above 4294967295 throws.
                        CurrentInformation.UpdateConnectionInfo((long)UInt32.Parse(values[2]), (long)UInt32.Parse(values[3]), ticks);
                        break;
                    case "ReportDisconnect":
                        {
                            // The breaking event always carries an empty text, unlike
                            // ReportDisconnected, which takes it from field 3.
                            var preDisc = String.Empty;
                            var post2 = new ConnectionBrokenEventArgs(ticks, ParseReason(values[2]), preDisc, position);
                            ReportingNotifications.NotifyAboutConnectionBreaking(post2);
                        }
                        break;
                    case "ReportDisconnected":
                        // Blocks the replay thread for one second before reporting the final
                        // disconnect.
                        System.Threading.Thread.Sleep(1000);
                        var post3 = new ConnectionBrokenEventArgs(ticks, ParseReason(values[2]), values[3], position);
                        ReportingNotifications.NotifyAboutConnectionBroken(post3);
                        break;
                    default:
                        // Unknown commands are logged and skipped; the replay continues with the
                        // next line.
                        if (logger != null)
                        {
                            logger.Log(TraceLevel.Error, "Simulate: unknown order " + values[0]);
                        }
                        break;
                }
            }
            // Marks the replay as done so later Simulate calls return immediately, while IsEnabled
            // keeps returning true.
            shouldRun = false;
        }

        #endregion

        #region methods - needed for connection simulation

        /// <summary>
        /// Maps a bearer name case-insensitively, for example "LTE" becomes Lte; unrecognised names
        /// such as "5g" are logged and become Unknown.
        /// </summary>
        private static ConnectionType ParseBearer(string txt)
        {
            switch (txt.ToLower())
            {
                case "unknown":
                    return ConnectionType.Unknown;
                case "gprs":
                    return ConnectionType.Gprs;
                case "g3":
                    return ConnectionType.G3;
                case "hsdpa":
                    return ConnectionType.Hsdpa;
                case "edge":
                    return ConnectionType.Edge;
                case "hsupa":
                    return ConnectionType.Hsupa;
                case "hspaplus":
                    return ConnectionType.HspaPlus;
                case "hspaplusdual":
                    return ConnectionType.HspaPlusDual;
                case "csd":
                    return ConnectionType.Csd;
                case "wlan":
                    return ConnectionType.Wlan;
                case "hscsd":
                    return ConnectionType.Hscsd;
                case "gsm":
                    return ConnectionType.Gsm;
                case "noservice":
                    return ConnectionType.NoService;
                case "lte1":
                    return ConnectionType.Lte1;
                case "lte2":
                    return ConnectionType.Lte2;
                case "lte3":
                    return ConnectionType.Lte3;
                case "lte4":
                    return ConnectionType.Lte4;
                case "lte5":
                    return ConnectionType.Lte5;
                case "lte6":
                    return ConnectionType.Lte6;
                case "lte":
                    return ConnectionType.Lte;
                case "hspa":
                    return ConnectionType.Hspa;
            }
            if (logger != null)
            {
                logger.Log(TraceLevel.Error, "Simulate: ParseBearer: " + txt);
            }
            return ConnectionType.Unknown;
        }

        /// <summary>
        /// Accepts a comma-separated list: each token is trimmed and ORed into a flag set that
        /// starts from UnknownCause. For example, "byUser, lostNetwork" gives UnknownCause |
        /// UserRequested | LostNetwork, and unknown tokens are logged and ignored.
        /// </summary>
        private static DisconnectReason ParseReason(string txt)
        {
            var reason = DisconnectReason.UnknownCause;
            var txtList = txt.ToLower().Split(',');
            foreach (var onetxt in txtList)
            {
                switch (onetxt.Trim())
                {
                    case "unknowncause":
                        reason |= DisconnectReason.UnknownCause;
                        break;
                    case "byuser":
                        reason |= DisconnectReason.UserRequested;
                        break;
                    case "shutdown":
                        reason |= DisconnectReason.RasShutdownUsed;
                        break;
                    case "raserror":
                        reason |= DisconnectReason.RasErrorOccured;
                        break;
                    case "vmcinternalerror":
                        reason |= DisconnectReason.QualaliaInternalError;
                        break;
                    case "lostnetwork":
                        reason |= DisconnectReason.LostNetwork;
                        break;
                    case "unknownsim":
                        reason |= DisconnectReason.UnknownSim;
                        break;
                    case "nodisconnectafterconnect":
                        reason |= DisconnectReason.NoActiveConnectionAfterConnectDial;
                        break;
                    case "wansdkerror":
                        reason |= DisconnectReason.WanSdkError;
                        break;
                    case "couldnotcamponselectedoperator":
                        reason |= DisconnectReason.CouldNotCampOnSelectedOperator;
                        break;
                    case "byuserstandby":
                        reason |= DisconnectReason.UserRequestedStandBy;
                        break;
                    case "connecttolan":
                        reason |= DisconnectReason.ConnectToLan;
                        break;
                    case "connecttopreferredwlan":
                        reason |= DisconnectReason.ConnectToLan;
                        break;
                    case "connecttootherwlan":
                        reason |= DisconnectReason.ConnectToOtherWlan;
                        break;
                    case "phaseconnecting":
                        reason |= DisconnectReason.PhaseConnecting;
                        break;
                    case "phaseconnected":
                        reason |= DisconnectReason.PhaseConnected;
                        break;
                    default:
                        if (logger != null)
                        {
                            logger.Log(TraceLevel.Error, "Simulate: ParseReason: " + onetxt);
                        }
                        break;
                }
            }
            return reason;
        }

        /// <summary>
        /// Only "true" and "false", in any case, are accepted; any other text is logged and treated
        /// as false.
        /// </summary>
        private static bool ParseBool(string txt)
        {
            switch (txt.ToLower())
            {
                case "true":
                    return true;
                case "false":
                    return false;
            }
            if (logger != null)
            {
                logger.Log(TraceLevel.Error, "Simulate: ParseBool: " + txt);
            }
            return false;
        }

        #endregion
    }
}
