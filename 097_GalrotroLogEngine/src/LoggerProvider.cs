/*
 * Hands out cached Logger instances, each bound to a PhysicalLogger chosen by a physical name, and
 * offers static helpers that write straight to the default physical logger. Requests flow from
 * GetKnownLogger, which turns an enum value into a logger name and prefix, into GetLogger, which
 * keys its cache on name plus prefix and, on a miss, gets or creates the PhysicalLogger through
 * GetPhysicalLogger. The default physical name is the app domain name cut at its first dot, so
 * "Client.exe" yields "Client". defaultPhysicalLogger stays null until a logger for that name is
 * first requested. CloseAllLoggers empties the physical dictionary but leaves cached Loggers and
 * defaultPhysicalLogger as they are.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace Galrotro.LogEngine
{
    /// <summary>
    /// Logger provider.
    /// </summary>
    public static class LoggerProvider
    {
        /// <summary>
        /// Information of the global physical logger file.
        /// </summary>
        private static readonly string defaultPhysicalName =
            LogEngineUtility.GetAppDomainName();

        /// <summary>
        /// Information of the global physical logger file.
        /// </summary>
        private static PhysicalLogger defaultPhysicalLogger = null;

        /// <summary>
        /// Known Logical logger names.
        /// </summary>
        private const string BaseLoggerName = "BaseLogger";

        /// <summary>
        /// Known Logical logger name.
        /// </summary>
        private const string BaseLoggerDefaultPrefix = "BAS";

        /// <summary>
        /// Known Logical logger name.
        /// </summary>
        private const string DeviceAccessLoggerName = "DeviceAccessLogger";

        /// <summary>
        /// Known Logical logger name.
        /// </summary>
        private const string DeviceAccessLoggerDefaultPrefix = "DEV";

        /// <summary>
        /// Known Logical logger name.
        /// </summary>
        private const string CoreLoggerName = "CoreLogger";

        /// <summary>
        /// Known Logical logger name.
        /// </summary>
        private const string CoreLoggerDefaultPrefix = "COR";

        /// <summary>
        /// Known Logical logger name.
        /// </summary>
        private const string GuiLoggerName = "GuiLogger";

        /// <summary>
        /// Known Logical logger name.
        /// </summary>
        private const string GuiLoggerDefaultPrefix = "GUI";

        /// <summary>
        /// Known Logical logger name.
        /// </summary>
        private const string ControlLoggerName = "ControlLogger";

        /// <summary>
        /// Known Logical logger name.
        /// </summary>
        private const string ControlLoggerDefaultPrefix = "CTL";

        /// <summary>
        /// Known Logical logger name.
        /// </summary>
        private const string JalnetiaLoggerName = "JalnetiaLogger";

        /// <summary>
        /// Known Logical logger name.
        /// </summary>
        private const string JalnetiaLoggerDefaultPrefix = "DAL";

        /// <summary>
        /// Trace utility logical logger name
        /// </summary>
        private const string TracerName = "Tracer";

        /// <summary>
        /// Trace utility logical logger prefix
        /// </summary>
        private const string TracerDefaultPrefix = "TRC";

        /// <summary>
        /// StatusLogger logical logger name
        /// </summary>
        private const string StatusLoggerName = "StatusLogger";

        /// <summary>
        /// StatusLogger logical logger prefix
        /// </summary>
        private const string StatusLoggerDefaultPrefix = "STATUS";

        /// <summary>
        /// pre-allocated logical Loggers.
        /// </summary>
        private static readonly Dictionary<string, Logger> logicalLoggers = new Dictionary<string, Logger>(128);

        /// <summary>
        /// Object used for synchronisation of logger provider.
        /// </summary>
        private static readonly object logicalLoggersLock = new object();

        /// <summary>
        /// List of Physical loggers.
        /// </summary>
        private static readonly Dictionary<string, PhysicalLogger> physicalLoggers = new Dictionary<string, PhysicalLogger>(4);

        /// <summary>
        /// Object used for synchronisation of the physical loggers.
        /// </summary>
        private static readonly object physicalLoggersLock = new object();

        /// <summary>
        /// logical logger instance for the StatusLog.
        /// </summary>
        private static Logger statusLogger = null;

        /// <summary>
        /// Object used for synchronisation of debug GUI.
        /// </summary>
        private static readonly object statusLoggerLock = new object();

        /// <summary>
        /// true if to remove physical log file or not.
        /// </summary>
        private static bool removeLogFile = false;

        /// <summary>
        /// true if to remove physical log file if error are present.
        /// </summary>
        private static bool removeLogFileIfNoErrors = false;

        /// <summary>
        /// last date & time to calculate the timing.
        /// </summary>
        private static DateTime lastDateTime = DateTime.MinValue;

        /// <summary>
        /// gets a naming string.
        /// </summary>
        /// <returns>with the name.</returns>
        public static string GetDefaultLogFileName()
        {
            // defaultPhysicalLogger is assigned only inside GetPhysicalLogger. Before any logger
            // for the default physical name has been requested it is still null, so callers must
            // first obtain such a logger, for example through GetKnownLogger.
            return defaultPhysicalLogger.CurrentLogFile;
        }

        /// <summary>
        /// Gets a known logger.
        /// </summary>
        /// <param name="loggerType">known logger type.</param>
        /// <returns>a <see cref="Logger"/>.</returns>
        public static Logger GetKnownLogger(KnownLoggerType loggerType)
        {
            // A null prefix takes the default-prefix branch of the three-argument overload, so the
            // logger's prefix is just the type's tag, e.g. "COR" for CoreLogger. Output goes to
            // the default physical name.
            return GetKnownLogger(loggerType, null, defaultPhysicalName);
        }

        /// <summary>
        /// Gets a known logger.
        /// </summary>
        /// <param name="loggerType">known logger type.</param>
        /// <param name="loggerPrefix">prefix string.</param>
        /// <returns>a <see cref="Logger"/>.</returns>
        public static Logger GetKnownLogger(KnownLoggerType loggerType, string loggerPrefix)
        {
            // A non-empty prefix is appended after the type's tag with a space, so (CoreLogger,
            // "X") gets the prefix "COR X". A null or empty prefix behaves like the one-argument
            // overload.
            return GetKnownLogger(loggerType, loggerPrefix, defaultPhysicalName);
        }

        /// <summary>
        /// Gets a known logger.
        /// </summary>
        /// <param name="loggerType">known logger type.</param>
        /// <param name="loggerPrefix">prefix string.</param>
        /// <param name="physicalName">name of the physical log file.</param>
        /// <returns>a <see cref="Logger"/>.</returns>
        public static Logger GetKnownLogger(
                KnownLoggerType loggerType,
                string loggerPrefix,
                string physicalName)
        {
            // Every case assigns both locals and the default case throws, which is what lets the
            // code after the switch read them without a definite-assignment error.
            string loggerName;
            string defaultPrefix;

            // Each enum value maps to a logger name and a short tag. The name is also the
            // TraceSwitch name the Logger constructor reads its level from, and the tag starts
            // every line's logger prefix. Several values share one tag, so the tag alone doesn't
            // tell loggers apart. The cache key in GetLogger uses name and final prefix together,
            // so each distinct name still gets its own Logger.
            switch (loggerType)
            {
                // GenericLogger is what the static Logger.Exception helper requests, so every
                // exception logged that way carries the "GEN" tag and goes to the default physical
                // name.
                case KnownLoggerType.GenericLogger:
                    loggerName = "GenericLogger";
                    defaultPrefix = "GEN";
                    break;

                // Six cases, BaseLogger through JalnetiaLogger, take their name and tag from the
                // class constants. All other cases, GenericLogger included, use string literals.
                case KnownLoggerType.BaseLogger:
                    loggerName = BaseLoggerName;
                    defaultPrefix = BaseLoggerDefaultPrefix;
                    break;

                case KnownLoggerType.DeviceAccessLogger:
                    loggerName = DeviceAccessLoggerName;
                    defaultPrefix = DeviceAccessLoggerDefaultPrefix;
                    break;

                case KnownLoggerType.CoreLogger:
                    loggerName = CoreLoggerName;
                    defaultPrefix = CoreLoggerDefaultPrefix;
                    break;

                // GuiLogger here and GUILogger further down differ only in letter case. The cache
                // dictionary uses the default case-sensitive string comparer, so they become two
                // separate Logger objects with two separate cache entries.
                case KnownLoggerType.GuiLogger:
                    loggerName = GuiLoggerName;
                    defaultPrefix = GuiLoggerDefaultPrefix;
                    break;

                // ControlLogger's tag is "CTL", not "CON". The nine cases below that start with
                // Con or Cont all use "CON", so a search for "CON" doesn't find this logger's
                // lines.
                case KnownLoggerType.ControlLogger:
                    loggerName = ControlLoggerName;
                    defaultPrefix = ControlLoggerDefaultPrefix;
                    break;

                // JalnetiaLogger's tag is "DAL", while the eight Jalnetia entries further down use
                // "JAL". Filtering log lines by tag has to cover both.
                case KnownLoggerType.JalnetiaLogger:
                    loggerName = JalnetiaLoggerName;
                    defaultPrefix = JalnetiaLoggerDefaultPrefix;
                    break;

                // Tags are not fixed-width. A2, C, CP, BL, L2, OS, UI and Ui give tags shorter
                // than three characters, so the prefix column in log headers doesn't line up
                // across loggers.
                case KnownLoggerType.A2:
                    loggerName = "A2";
                    defaultPrefix = "A2";
                    break;

                // ABCModel, Abc, AbcHandling and AbcWWan all share "ABC". Their lines differ only
                // by what comes after the tag and by the trace switch each name reads.
                case KnownLoggerType.ABCModel:
                    loggerName = "ABCModel";
                    defaultPrefix = "ABC";
                    break;

                case KnownLoggerType.Abc:
                    loggerName = "Abc";
                    defaultPrefix = "ABC";
                    break;

                case KnownLoggerType.AbcHandling:
                    loggerName = "AbcHandling";
                    defaultPrefix = "ABC";
                    break;

                case KnownLoggerType.AbcWWan:
                    loggerName = "AbcWWan";
                    defaultPrefix = "ABC";
                    break;

                case KnownLoggerType.AccessLayer:
                    loggerName = "AccessLayer";
                    defaultPrefix = "ACC";
                    break;

                case KnownLoggerType.Acquisition:
                    loggerName = "Acquisition";
                    defaultPrefix = "ACQ";
                    break;

                // All is an ordinary logger here with its own name and the tag "ALL". Nothing in
                // this method makes it select or affect other loggers.
                case KnownLoggerType.All:
                    loggerName = "All";
                    defaultPrefix = "ALL";
                    break;

                case KnownLoggerType.AlwaysBestConnected:
                    loggerName = "AlwaysBestConnected";
                    defaultPrefix = "ALW";
                    break;

                // Six Application-related values share "APP": AppMixed, AppServices, Application,
                // ApplicationHost, ApplicationHostLogger and ApplicationStart.
                case KnownLoggerType.AppMixed:
                    loggerName = "AppMixed";
                    defaultPrefix = "APP";
                    break;

                case KnownLoggerType.AppServices:
                    loggerName = "AppServices";
                    defaultPrefix = "APP";
                    break;

                case KnownLoggerType.Application:
                    loggerName = "Application";
                    defaultPrefix = "APP";
                    break;

                case KnownLoggerType.ApplicationHost:
                    loggerName = "ApplicationHost";
                    defaultPrefix = "APP";
                    break;

                case KnownLoggerType.ApplicationHostLogger:
                    loggerName = "ApplicationHostLogger";
                    defaultPrefix = "APP";
                    break;

                case KnownLoggerType.ApplicationStart:
                    loggerName = "ApplicationStart";
                    defaultPrefix = "APP";
                    break;

                case KnownLoggerType.BLL:
                    loggerName = "BLL";
                    defaultPrefix = "BLL";
                    break;

                case KnownLoggerType.Back:
                    loggerName = "Back";
                    defaultPrefix = "BAC";
                    break;

                case KnownLoggerType.Background:
                    loggerName = "Background";
                    defaultPrefix = "BAC";
                    break;

                // Base and BaseFramework use "BAS", the same tag as the BaseLogger constant, but
                // their different names keep them in separate cache entries.
                case KnownLoggerType.Base:
                    loggerName = "Base";
                    defaultPrefix = "BAS";
                    break;

                case KnownLoggerType.BaseFramework:
                    loggerName = "BaseFramework";
                    defaultPrefix = "BAS";
                    break;

                case KnownLoggerType.Bl:
                    loggerName = "Bl";
                    defaultPrefix = "BL";
                    break;

                // The three BusinessLogic values share "BUS", while BLL and Bl use their own short
                // tags "BLL" and "BL".
                case KnownLoggerType.BusinessLogic:
                    loggerName = "BusinessLogic";
                    defaultPrefix = "BUS";
                    break;

                case KnownLoggerType.BusinessLogicCore:
                    loggerName = "BusinessLogicCore";
                    defaultPrefix = "BUS";
                    break;

                case KnownLoggerType.BusinessLogicLayerLogger:
                    loggerName = "BusinessLogicLayerLogger";
                    defaultPrefix = "BUS";
                    break;

                case KnownLoggerType.C:
                    loggerName = "C";
                    defaultPrefix = "C";
                    break;

                case KnownLoggerType.CP:
                    loggerName = "CP";
                    defaultPrefix = "CP";
                    break;

                case KnownLoggerType.CallContext:
                    loggerName = "CallContext";
                    defaultPrefix = "CAL";
                    break;

                case KnownLoggerType.CheckOpCo:
                    loggerName = "CheckOpCo";
                    defaultPrefix = "CHE";
                    break;

                case KnownLoggerType.Common:
                    loggerName = "Common";
                    defaultPrefix = "COM";
                    break;

                case KnownLoggerType.CommonDialogs:
                    loggerName = "CommonDialogs";
                    defaultPrefix = "COM";
                    break;

                case KnownLoggerType.CommonImplementation:
                    loggerName = "CommonImplementation";
                    defaultPrefix = "COM";
                    break;

                // Common, CommonDialogs, CommonImplementation, Communication and Component all
                // share "COM".
                case KnownLoggerType.Communication:
                    loggerName = "Communication";
                    defaultPrefix = "COM";
                    break;

                case KnownLoggerType.Component:
                    loggerName = "Component";
                    defaultPrefix = "COM";
                    break;

                case KnownLoggerType.ConWwan:
                    loggerName = "ConWwan";
                    defaultPrefix = "CON";
                    break;

                case KnownLoggerType.Configuration:
                    loggerName = "Configuration";
                    defaultPrefix = "CON";
                    break;

                case KnownLoggerType.ConflictManager:
                    loggerName = "ConflictManager";
                    defaultPrefix = "CON";
                    break;

                case KnownLoggerType.Connection:
                    loggerName = "Connection";
                    defaultPrefix = "CON";
                    break;

                case KnownLoggerType.ConnectionManagerMaster:
                    loggerName = "ConnectionManagerMaster";
                    defaultPrefix = "CON";
                    break;

                case KnownLoggerType.ConnectivityManager_LocalService:
                    loggerName = "ConnectivityManager_LocalService";
                    defaultPrefix = "CON";
                    break;

                case KnownLoggerType.Connectivity_SDK:
                    loggerName = "Connectivity_SDK";
                    defaultPrefix = "CON";
                    break;

                case KnownLoggerType.Console:
                    loggerName = "Console";
                    defaultPrefix = "CON";
                    break;

                case KnownLoggerType.ControllerUserInterface:
                    loggerName = "ControllerUserInterface";
                    defaultPrefix = "CON";
                    break;

                // Core, CoreGeneral, CoreL0Mobile, CoreMobile and CorePinLogic share "COR" with
                // CoreLogger. Calling Logger.GetLogger("Core", "COR") directly produces the same
                // cache key as KnownLoggerType.Core without a prefix, so both return one object.
                case KnownLoggerType.Core:
                    loggerName = "Core";
                    defaultPrefix = "COR";
                    break;

                case KnownLoggerType.CoreGeneral:
                    loggerName = "CoreGeneral";
                    defaultPrefix = "COR";
                    break;

                case KnownLoggerType.CoreL0Mobile:
                    loggerName = "CoreL0Mobile";
                    defaultPrefix = "COR";
                    break;

                case KnownLoggerType.CoreMobile:
                    loggerName = "CoreMobile";
                    defaultPrefix = "COR";
                    break;

                case KnownLoggerType.CorePinLogic:
                    loggerName = "CorePinLogic";
                    defaultPrefix = "COR";
                    break;

                case KnownLoggerType.Csm:
                    loggerName = "Csm";
                    defaultPrefix = "CSM";
                    break;

                case KnownLoggerType.Custom:
                    loggerName = "Custom";
                    defaultPrefix = "CUS";
                    break;

                case KnownLoggerType.DTA:
                    loggerName = "DTA";
                    defaultPrefix = "DTA";
                    break;

                case KnownLoggerType.DaHelper_Nfr:
                    loggerName = "DaHelper_Nfr";
                    defaultPrefix = "DAH";
                    break;

                case KnownLoggerType.Data:
                    loggerName = "Data";
                    defaultPrefix = "DAT";
                    break;

                case KnownLoggerType.DatabaseSQLite:
                    loggerName = "DatabaseSQLite";
                    defaultPrefix = "DAT";
                    break;

                // Default is just a logger called "Default" with tag "DEF". It is not the default
                // physical logger and not the switch's default branch.
                case KnownLoggerType.Default:
                    loggerName = "Default";
                    defaultPrefix = "DEF";
                    break;

                case KnownLoggerType.DeskLight:
                    loggerName = "DeskLight";
                    defaultPrefix = "DES";
                    break;

                // Device, DeviceAccess and DeviceAdapter share "DEV" with DeviceAccessLogger.
                case KnownLoggerType.Device:
                    loggerName = "Device";
                    defaultPrefix = "DEV";
                    break;

                case KnownLoggerType.DeviceAccess:
                    loggerName = "DeviceAccess";
                    defaultPrefix = "DEV";
                    break;

                case KnownLoggerType.DeviceAdapter:
                    loggerName = "DeviceAdapter";
                    defaultPrefix = "DEV";
                    break;

                case KnownLoggerType.Diagnostic:
                    loggerName = "Diagnostic";
                    defaultPrefix = "DIA";
                    break;

                case KnownLoggerType.DisplayMessages:
                    loggerName = "DisplayMessages";
                    defaultPrefix = "DIS";
                    break;

                case KnownLoggerType.Driver:
                    loggerName = "Driver";
                    defaultPrefix = "DRI";
                    break;

                case KnownLoggerType.Engine:
                    loggerName = "Engine";
                    defaultPrefix = "ENG";
                    break;

                // FACTORY and Factory differ only in case. They are two cache entries that both
                // print "FAC".
                case KnownLoggerType.FACTORY:
                    loggerName = "FACTORY";
                    defaultPrefix = "FAC";
                    break;

                case KnownLoggerType.Factory:
                    loggerName = "Factory";
                    defaultPrefix = "FAC";
                    break;

                case KnownLoggerType.FenreTix:
                    loggerName = "FenreTix";
                    defaultPrefix = "FEN";
                    break;

                case KnownLoggerType.File:
                    loggerName = "File";
                    defaultPrefix = "FIL";
                    break;

                case KnownLoggerType.FileLogger:
                    loggerName = "FileLogger";
                    defaultPrefix = "FIL";
                    break;

                case KnownLoggerType.Framework:
                    loggerName = "Framework";
                    defaultPrefix = "FRA";
                    break;

                case KnownLoggerType.GSM:
                    loggerName = "GSM";
                    defaultPrefix = "GSM";
                    break;

                // GUI, GUILogger, GUI_CONTROLLER and the Gui* values below all print "GUI", as
                // does GuiLogger.
                case KnownLoggerType.GUI:
                    loggerName = "GUI";
                    defaultPrefix = "GUI";
                    break;

                case KnownLoggerType.GUILogger:
                    loggerName = "GUILogger";
                    defaultPrefix = "GUI";
                    break;

                case KnownLoggerType.GUI_CONTROLLER:
                    loggerName = "GUI_CONTROLLER";
                    defaultPrefix = "GUI";
                    break;

                case KnownLoggerType.Galrotro:
                    loggerName = "Galrotro";
                    defaultPrefix = "GAL";
                    break;

                case KnownLoggerType.GalrotroCore:
                    loggerName = "GalrotroCore";
                    defaultPrefix = "GAL";
                    break;

                case KnownLoggerType.GalrotroMainBusinessLayer:
                    loggerName = "GalrotroMainBusinessLayer";
                    defaultPrefix = "GAL";
                    break;

                case KnownLoggerType.GalrotroSoftware:
                    loggerName = "GalrotroSoftware";
                    defaultPrefix = "GAL";
                    break;

                // GeneralAndDeviceMonitoring and GeneralDiagnostics print "GEN", the same tag as
                // GenericLogger, which Logger.Exception uses.
                case KnownLoggerType.GeneralAndDeviceMonitoring:
                    loggerName = "GeneralAndDeviceMonitoring";
                    defaultPrefix = "GEN";
                    break;

                case KnownLoggerType.GeneralDiagnostics:
                    loggerName = "GeneralDiagnostics";
                    defaultPrefix = "GEN";
                    break;

                case KnownLoggerType.Global:
                    loggerName = "Global";
                    defaultPrefix = "GLO";
                    break;

                case KnownLoggerType.GlobalWifi:
                    loggerName = "GlobalWifi";
                    defaultPrefix = "GLO";
                    break;

                case KnownLoggerType.Gui:
                    loggerName = "Gui";
                    defaultPrefix = "GUI";
                    break;

                case KnownLoggerType.GuiChange:
                    loggerName = "GuiChange";
                    defaultPrefix = "GUI";
                    break;

                case KnownLoggerType.GuiDeviceView:
                    loggerName = "GuiDeviceView";
                    defaultPrefix = "GUI";
                    break;

                case KnownLoggerType.GuiForStatus:
                    loggerName = "GuiForStatus";
                    defaultPrefix = "GUI";
                    break;

                case KnownLoggerType.GuiModel:
                    loggerName = "GuiModel";
                    defaultPrefix = "GUI";
                    break;

                case KnownLoggerType.GuiViewLogger:
                    loggerName = "GuiViewLogger";
                    defaultPrefix = "GUI";
                    break;

                case KnownLoggerType.GuiVisibility:
                    loggerName = "GuiVisibility";
                    defaultPrefix = "GUI";
                    break;

                case KnownLoggerType.Gui_Model:
                    loggerName = "Gui_Model";
                    defaultPrefix = "GUI";
                    break;

                // Five Internal/Infrastructure values print "INT", and InfrastructureExtension
                // prints "INF".
                case KnownLoggerType.InfrastructureExtension:
                    loggerName = "InfrastructureExtension";
                    defaultPrefix = "INF";
                    break;

                case KnownLoggerType.InternalComponent:
                    loggerName = "InternalComponent";
                    defaultPrefix = "INT";
                    break;

                case KnownLoggerType.InternalSDK:
                    loggerName = "InternalSDK";
                    defaultPrefix = "INT";
                    break;

                case KnownLoggerType.InternalTechnicalInfo:
                    loggerName = "InternalTechnicalInfo";
                    defaultPrefix = "INT";
                    break;

                case KnownLoggerType.Internal_Port:
                    loggerName = "Internal_Port";
                    defaultPrefix = "INT";
                    break;

                case KnownLoggerType.Internals:
                    loggerName = "Internals";
                    defaultPrefix = "INT";
                    break;

                case KnownLoggerType.Jalnetia:
                    loggerName = "Jalnetia";
                    defaultPrefix = "JAL";
                    break;

                case KnownLoggerType.JalnetiaClient:
                    loggerName = "JalnetiaClient";
                    defaultPrefix = "JAL";
                    break;

                case KnownLoggerType.JalnetiaClientFactory:
                    loggerName = "JalnetiaClientFactory";
                    defaultPrefix = "JAL";
                    break;

                case KnownLoggerType.JalnetiaErrors:
                    loggerName = "JalnetiaErrors";
                    defaultPrefix = "JAL";
                    break;

                case KnownLoggerType.JalnetiaManager:
                    loggerName = "JalnetiaManager";
                    defaultPrefix = "JAL";
                    break;

                case KnownLoggerType.JalnetiaSDK:
                    loggerName = "JalnetiaSDK";
                    defaultPrefix = "JAL";
                    break;

                case KnownLoggerType.JalnetiaSdk:
                    loggerName = "JalnetiaSdk";
                    defaultPrefix = "JAL";
                    break;

                case KnownLoggerType.JalnetiaSdkWrapper_CqAgent:
                    loggerName = "JalnetiaSdkWrapper_CqAgent";
                    defaultPrefix = "JAL";
                    break;

                case KnownLoggerType.KLT_File:
                    loggerName = "KLT_File";
                    defaultPrefix = "KLT";
                    break;

                case KnownLoggerType.L0Event:
                    loggerName = "L0Event";
                    defaultPrefix = "L0E";
                    break;

                case KnownLoggerType.L1UnderlyingSdk:
                    loggerName = "L1UnderlyingSdk";
                    defaultPrefix = "L1U";
                    break;

                case KnownLoggerType.L2:
                    loggerName = "L2";
                    defaultPrefix = "L2";
                    break;

                case KnownLoggerType.L3SoftwareConflicts:
                    loggerName = "L3SoftwareConflicts";
                    defaultPrefix = "L3S";
                    break;

                // LogTypeApp, Logic and logVerbose all print "LOG", and logVerbose starts with a
                // lowercase letter.
                case KnownLoggerType.LogTypeApp:
                    loggerName = "LogTypeApp";
                    defaultPrefix = "LOG";
                    break;

                case KnownLoggerType.Logic:
                    loggerName = "Logic";
                    defaultPrefix = "LOG";
                    break;

                case KnownLoggerType.MAIN_SERVICE_THREAD:
                    loggerName = "MAIN_SERVICE_THREAD";
                    defaultPrefix = "MAI";
                    break;

                case KnownLoggerType.MISALIA:
                    loggerName = "MISALIA";
                    defaultPrefix = "MIS";
                    break;

                case KnownLoggerType.MOBILE:
                    loggerName = "MOBILE";
                    defaultPrefix = "MOB";
                    break;

                case KnownLoggerType.MachineLog:
                    loggerName = "MachineLog";
                    defaultPrefix = "MAC";
                    break;

                case KnownLoggerType.Managers:
                    loggerName = "Managers";
                    defaultPrefix = "MAN";
                    break;

                case KnownLoggerType.Master:
                    loggerName = "Master";
                    defaultPrefix = "MAS";
                    break;

                case KnownLoggerType.MbnDeviceAccess:
                    loggerName = "MbnDeviceAccess";
                    defaultPrefix = "MBN";
                    break;

                case KnownLoggerType.MbnNotifier:
                    loggerName = "MbnNotifier";
                    defaultPrefix = "MBN";
                    break;

                case KnownLoggerType.Mda:
                    loggerName = "Mda";
                    defaultPrefix = "MDA";
                    break;

                case KnownLoggerType.MisaliaApps:
                    loggerName = "MisaliaApps";
                    defaultPrefix = "MIS";
                    break;

                case KnownLoggerType.MisaliaLogger:
                    loggerName = "MisaliaLogger";
                    defaultPrefix = "MIS";
                    break;

                case KnownLoggerType.Miscellaneous:
                    loggerName = "Miscellaneous";
                    defaultPrefix = "MIS";
                    break;

                case KnownLoggerType.MiscellaneousLogger:
                    loggerName = "MiscellaneousLogger";
                    defaultPrefix = "MIS";
                    break;

                // Seven Mobile values print "MOB": MOBILE, Mobile, MobileBroadBand, MobileConnect,
                // MobileCore, MobileDevices and MobileGatewayWrapperService.
                case KnownLoggerType.Mobile:
                    loggerName = "Mobile";
                    defaultPrefix = "MOB";
                    break;

                case KnownLoggerType.MobileBroadBand:
                    loggerName = "MobileBroadBand";
                    defaultPrefix = "MOB";
                    break;

                case KnownLoggerType.MobileConnect:
                    loggerName = "MobileConnect";
                    defaultPrefix = "MOB";
                    break;

                case KnownLoggerType.MobileCore:
                    loggerName = "MobileCore";
                    defaultPrefix = "MOB";
                    break;

                case KnownLoggerType.MobileDevices:
                    loggerName = "MobileDevices";
                    defaultPrefix = "MOB";
                    break;

                case KnownLoggerType.MobileGatewayWrapperService:
                    loggerName = "MobileGatewayWrapperService";
                    defaultPrefix = "MOB";
                    break;

                case KnownLoggerType.ModelServiceController:
                    loggerName = "ModelServiceController";
                    defaultPrefix = "MOD";
                    break;

                case KnownLoggerType.Modem:
                    loggerName = "Modem";
                    defaultPrefix = "MOD";
                    break;

                case KnownLoggerType.Module:
                    loggerName = "Module";
                    defaultPrefix = "MOD";
                    break;

                case KnownLoggerType.NabAbc:
                    loggerName = "NabAbc";
                    defaultPrefix = "NAB";
                    break;

                case KnownLoggerType.Network:
                    loggerName = "Network";
                    defaultPrefix = "NET";
                    break;

                case KnownLoggerType.NetworkConfig:
                    loggerName = "NetworkConfig";
                    defaultPrefix = "NET";
                    break;

                case KnownLoggerType.NotConnectedModel:
                    loggerName = "NotConnectedModel";
                    defaultPrefix = "NOT";
                    break;

                case KnownLoggerType.NotificationAreaBase:
                    loggerName = "NotificationAreaBase";
                    defaultPrefix = "NOT";
                    break;

                case KnownLoggerType.NtService:
                    loggerName = "NtService";
                    defaultPrefix = "NTS";
                    break;

                case KnownLoggerType.OS:
                    loggerName = "OS";
                    defaultPrefix = "OS";
                    break;

                case KnownLoggerType.Operational:
                    loggerName = "Operational";
                    defaultPrefix = "OPE";
                    break;

                case KnownLoggerType.PCUI:
                    loggerName = "PCUI";
                    defaultPrefix = "PCU";
                    break;

                case KnownLoggerType.Pin:
                    loggerName = "Pin";
                    defaultPrefix = "PIN";
                    break;

                case KnownLoggerType.Platform:
                    loggerName = "Platform";
                    defaultPrefix = "PLA";
                    break;

                case KnownLoggerType.Presentation:
                    loggerName = "Presentation";
                    defaultPrefix = "PRE";
                    break;

                case KnownLoggerType.Presenter:
                    loggerName = "Presenter";
                    defaultPrefix = "PRE";
                    break;

                case KnownLoggerType.ProcessInternal:
                    loggerName = "ProcessInternal";
                    defaultPrefix = "PRO";
                    break;

                case KnownLoggerType.ProfileName:
                    loggerName = "ProfileName";
                    defaultPrefix = "PRO";
                    break;

                case KnownLoggerType.Program:
                    loggerName = "Program";
                    defaultPrefix = "PRO";
                    break;

                case KnownLoggerType.QUALALIA:
                    loggerName = "QUALALIA";
                    defaultPrefix = "QUA";
                    break;

                case KnownLoggerType.QualaliaServiceManager:
                    loggerName = "QualaliaServiceManager";
                    defaultPrefix = "QUA";
                    break;

                case KnownLoggerType.QuickstartLogfile:
                    loggerName = "QuickstartLogfile";
                    defaultPrefix = "QUI";
                    break;

                case KnownLoggerType.ReportingManager:
                    loggerName = "ReportingManager";
                    defaultPrefix = "REP";
                    break;

                case KnownLoggerType.Roaming:
                    loggerName = "Roaming";
                    defaultPrefix = "ROA";
                    break;

                case KnownLoggerType.RoutingTableMngr:
                    loggerName = "RoutingTableMngr";
                    defaultPrefix = "ROU";
                    break;

                // SESSION_MANAGER and SessionManager are different names, not just different case,
                // and they share "SES" with Ses_Wlan, SessEth and Session.
                case KnownLoggerType.SESSION_MANAGER:
                    loggerName = "SESSION_MANAGER";
                    defaultPrefix = "SES";
                    break;

                case KnownLoggerType.SUBSCRIPTION_DEBUG:
                    loggerName = "SUBSCRIPTION_DEBUG";
                    defaultPrefix = "SUB";
                    break;

                case KnownLoggerType.Scomui:
                    loggerName = "Scomui";
                    defaultPrefix = "SCO";
                    break;

                case KnownLoggerType.Service:
                    loggerName = "Service";
                    defaultPrefix = "SER";
                    break;

                case KnownLoggerType.ServiceLogger:
                    loggerName = "ServiceLogger";
                    defaultPrefix = "SER";
                    break;

                case KnownLoggerType.Ses_Wlan:
                    loggerName = "Ses_Wlan";
                    defaultPrefix = "SES";
                    break;

                case KnownLoggerType.SessEth:
                    loggerName = "SessEth";
                    defaultPrefix = "SES";
                    break;

                case KnownLoggerType.Session:
                    loggerName = "Session";
                    defaultPrefix = "SES";
                    break;

                case KnownLoggerType.SessionManager:
                    loggerName = "SessionManager";
                    defaultPrefix = "SES";
                    break;

                case KnownLoggerType.SettingsLogger:
                    loggerName = "SettingsLogger";
                    defaultPrefix = "SET";
                    break;

                case KnownLoggerType.SmartCard:
                    loggerName = "SmartCard";
                    defaultPrefix = "SMA";
                    break;

                case KnownLoggerType.SmsContactManager:
                    loggerName = "SmsContactManager";
                    defaultPrefix = "SMS";
                    break;

                case KnownLoggerType.SslServerCheck:
                    loggerName = "SslServerCheck";
                    defaultPrefix = "SSL";
                    break;

                case KnownLoggerType.StateMachine:
                    loggerName = "StateMachine";
                    defaultPrefix = "STA";
                    break;

                // Status yields a logger named "Status" with tag "STA" on the default physical
                // name. That is a different object from the LogStatus logger, which is named
                // "StatusLogger" with prefix "STATUS" and writes to its own "STATUS" physical
                // name.
                case KnownLoggerType.Status:
                    loggerName = "Status";
                    defaultPrefix = "STA";
                    break;

                case KnownLoggerType.TCPROCESS:
                    loggerName = "TCPROCESS";
                    defaultPrefix = "TCP";
                    break;

                case KnownLoggerType.TRAY:
                    loggerName = "TRAY";
                    defaultPrefix = "TRA";
                    break;

                case KnownLoggerType.Tool:
                    loggerName = "Tool";
                    defaultPrefix = "TOO";
                    break;

                // Trace, TRAY and TrayApplication all print "TRA". The logger from GetTracerLogger
                // prints "TRC" instead.
                case KnownLoggerType.Trace:
                    loggerName = "Trace";
                    defaultPrefix = "TRA";
                    break;

                case KnownLoggerType.TrayApplication:
                    loggerName = "TrayApplication";
                    defaultPrefix = "TRA";
                    break;

                case KnownLoggerType.UI:
                    loggerName = "UI";
                    defaultPrefix = "UI";
                    break;

                case KnownLoggerType.UICore:
                    loggerName = "UICore";
                    defaultPrefix = "UIC";
                    break;

                // The literal tags follow the name's first three characters upper-cased,
                // underscore included. That is how UI_SYNCHRONIZATION gets "UI_" and VF_Base gets
                // "VF_".
                case KnownLoggerType.UI_SYNCHRONIZATION:
                    loggerName = "UI_SYNCHRONIZATION";
                    defaultPrefix = "UI_";
                    break;

                case KnownLoggerType.UNITTEST:
                    loggerName = "UNITTEST";
                    defaultPrefix = "UNI";
                    break;

                // UI and Ui differ only in case, so they are separate cache entries that both
                // print "UI".
                case KnownLoggerType.Ui:
                    loggerName = "Ui";
                    defaultPrefix = "UI";
                    break;

                // Unknown is a logger tagged "UNK". It is unrelated to the "? " level prefix
                // Logger writes for unrecognised trace levels.
                case KnownLoggerType.Unknown:
                    loggerName = "Unknown";
                    defaultPrefix = "UNK";
                    break;

                case KnownLoggerType.Update:
                    loggerName = "Update";
                    defaultPrefix = "UPD";
                    break;

                case KnownLoggerType.Usage:
                    loggerName = "Usage";
                    defaultPrefix = "USA";
                    break;

                case KnownLoggerType.User:
                    loggerName = "User";
                    defaultPrefix = "USE";
                    break;

                case KnownLoggerType.UserInterface:
                    loggerName = "UserInterface";
                    defaultPrefix = "USE";
                    break;

                case KnownLoggerType.Ussd:
                    loggerName = "Ussd";
                    defaultPrefix = "USS";
                    break;

                // VERBOSE is only a name and tag. It doesn't make the logger verbose, because the
                // level still comes from the TraceSwitch named "VERBOSE".
                case KnownLoggerType.VERBOSE:
                    loggerName = "VERBOSE";
                    defaultPrefix = "VER";
                    break;

                case KnownLoggerType.VF_Base:
                    loggerName = "VF_Base";
                    defaultPrefix = "VF_";
                    break;

                case KnownLoggerType.VMobileGeneral:
                    loggerName = "VMobileGeneral";
                    defaultPrefix = "VMO";
                    break;

                case KnownLoggerType.VNL:
                    loggerName = "VNL";
                    defaultPrefix = "VNL";
                    break;

                case KnownLoggerType.VcmTraceLogger:
                    loggerName = "VcmTraceLogger";
                    defaultPrefix = "VCM";
                    break;

                case KnownLoggerType.View:
                    loggerName = "View";
                    defaultPrefix = "VIE";
                    break;

                case KnownLoggerType.ViewDevice:
                    loggerName = "ViewDevice";
                    defaultPrefix = "VIE";
                    break;

                case KnownLoggerType.ViewLayer:
                    loggerName = "ViewLayer";
                    defaultPrefix = "VIE";
                    break;

                case KnownLoggerType.ViewModelConnectionManager:
                    loggerName = "ViewModelConnectionManager";
                    defaultPrefix = "VIE";
                    break;

                case KnownLoggerType.Views:
                    loggerName = "Views";
                    defaultPrefix = "VIE";
                    break;

                case KnownLoggerType.VpnHandler:
                    loggerName = "VpnHandler";
                    defaultPrefix = "VPN";
                    break;

                case KnownLoggerType.VpnMonitor:
                    loggerName = "VpnMonitor";
                    defaultPrefix = "VPN";
                    break;

                case KnownLoggerType.VpnProcessLogger:
                    loggerName = "VpnProcessLogger";
                    defaultPrefix = "VPN";
                    break;

                // WLanConnection and WlanConnection differ only in case. Both print "WLA" with
                // WLanModel, WlanCore and WlanSessionLog.
                case KnownLoggerType.WLanConnection:
                    loggerName = "WLanConnection";
                    defaultPrefix = "WLA";
                    break;

                case KnownLoggerType.WLanModel:
                    loggerName = "WLanModel";
                    defaultPrefix = "WLA";
                    break;

                case KnownLoggerType.Web_Session:
                    loggerName = "Web_Session";
                    defaultPrefix = "WEB";
                    break;

                case KnownLoggerType.Windows:
                    loggerName = "Windows";
                    defaultPrefix = "WIN";
                    break;

                case KnownLoggerType.WlanConnection:
                    loggerName = "WlanConnection";
                    defaultPrefix = "WLA";
                    break;

                case KnownLoggerType.WlanCore:
                    loggerName = "WlanCore";
                    defaultPrefix = "WLA";
                    break;

                case KnownLoggerType.WlanSessionLog:
                    loggerName = "WlanSessionLog";
                    defaultPrefix = "WLA";
                    break;

                case KnownLoggerType.WspRmg:
                    loggerName = "WspRmg";
                    defaultPrefix = "WSP";
                    break;

                case KnownLoggerType.WwanConnection:
                    loggerName = "WwanConnection";
                    defaultPrefix = "WWA";
                    break;

                case KnownLoggerType.WwanManager:
                    loggerName = "WwanManager";
                    defaultPrefix = "WWA";
                    break;

                case KnownLoggerType.XmlFileLog:
                    loggerName = "XmlFileLog";
                    defaultPrefix = "XML";
                    break;

                case KnownLoggerType.logVerbose:
                    loggerName = "logVerbose";
                    defaultPrefix = "LOG";
                    break;

                case KnownLoggerType.xArUplugin:
                    loggerName = "xArUplugin";
                    defaultPrefix = "XAR";
                    break;

                default:
                    // Any value without a case throws here, e.g. an integer cast to
                    // KnownLoggerType that matches no case. The message shows the value, and no
                    // logger is created or cached.
                    throw new ArgumentException(string.Format("Logger type is wrong ({0})", loggerType));
            }

            // for instance "ID1" + "-" + "CLD1" = "ID1-CLD1"
            // for instance "ID2" + "-" + "CLD1" = "ID2-CLD1"
            if (string.IsNullOrEmpty(loggerPrefix))
            {
                // Null and empty both select the bare tag, so this path never passes a null prefix
                // to GetLogger's null check.
                loggerPrefix = defaultPrefix;
            }
            else
            {
                // Tag first, then the caller's prefix, separated by one space. For example,
                // ("GUI", "Main") becomes "GUI Main", and that whole string is part of the cache
                // key.
                loggerPrefix = string.Format("{0} {1}", defaultPrefix, loggerPrefix);
            }

            // physicalName is forwarded unchecked. A null here throws ArgumentNullException in
            // GetLogger, while the one- and two-argument overloads always supply
            // defaultPhysicalName.
            return GetLogger(loggerName, loggerPrefix, physicalName);
        }

        /// <summary>
        /// Write to special logger.
        /// </summary>
        /// <param name="format">
        /// format string.
        /// </param>
        /// <param name="arguments">
        /// argument array.
        /// </param>
        public static void LogStatus(string format, params object[] arguments)
        {
            // The lock covers only the lazy creation, so two threads can't both build and store a
            // status logger. The Log call below runs outside it.
            lock (statusLoggerLock)
            {
                if (statusLogger == null)
                {
                    // The third argument is the physical name, here "STATUS", so status lines go
                    // to a physical logger of their own rather than the default one. The Logger is
                    // cached under "StatusLogger:STATUS".
                    statusLogger = GetLogger(StatusLoggerName, StatusLoggerDefaultPrefix, StatusLoggerDefaultPrefix);
                }
            }

            // This uses Logger's format overload. Nothing is written when the status logger's
            // switch level is below Info, and a format string that doesn't fit its arguments is
            // logged as "* invalid format *".
            statusLogger.Log(TraceLevel.Info, format, arguments);
        }

        /// <summary>
        /// Opens all tracing/debug streams.
        /// </summary>
        public static void OpenAllLoggers()
        {
            try
            {
                // Holding physicalLoggersLock keeps GetPhysicalLogger from adding entries while
                // the dictionary is enumerated.
                lock (physicalLoggersLock)
                {
                    foreach (PhysicalLogger pl in physicalLoggers.Values)
                    {
                        // Open is called on every registered physical logger, including those
                        // created with isActive false by GetUniqueLogFilePath.
                        pl.Open();
                    }

                    // The static flag is set only after the loop completes. If any Open throws,
                    // the remaining loggers are skipped, the flag is left as it was, and the
                    // exception is swallowed below.
                    PhysicalLogger.OpenFiles = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Closes all tracing/debug streams.
        /// </summary>
        public static void CloseAllLoggers()
        {
            try
            {
                lock (physicalLoggersLock)
                {
                    foreach (PhysicalLogger pl in physicalLoggers.Values)
                    {
                        // Both remove flags apply only to the default physical logger.
                        bool isDefault = pl == defaultPhysicalLogger;
                        // Only the default physical logger receives the removal flags. Every other
                        // one, such as the STATUS file, gets false for both, so
                        // MarkDefaultLogFileForRemoving never affects them.
                        pl.Close(isDefault && removeLogFile, isDefault && removeLogFileIfNoErrors);
                    }

                    // After Clear, later GetPhysicalLogger calls build new PhysicalLogger objects,
                    // but cached Loggers keep the instances they were built with.
                    // defaultPhysicalLogger still points to the closed one until the default name
                    // is requested again. If a Close throws, Clear is skipped.
                    physicalLoggers.Clear();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// if default log file shall be destroyed in <see cref="CloseAllLoggers"/> method.
        /// </summary>
        /// <param name="alsoWhenItContainsErrors">also if it contains errors.</param>
        public static void MarkDefaultLogFileForRemoving(bool alsoWhenItContainsErrors)
        {
            // true sets removeLogFile and false sets removeLogFileIfNoErrors. Nothing shown clears
            // either flag, so calling with true and then false leaves both set, and both go to
            // Close.
            if (alsoWhenItContainsErrors)
            {
                removeLogFile = true;
            }
            else
            {
                removeLogFileIfNoErrors = true;
            }
        }

        /// <summary>
        /// Writes a first 250 byte to log for csharp based executables.
        /// </summary>
        /// <returns>string of bytes.</returns>
        public static string GetFirst250ErrorBytesFromDefaultLogFile()
        {
            try
            {
                // The error text comes from the default physical logger. If that reference is
                // still null, the exception lands in the catch and its message is returned
                // instead.
                string value = defaultPhysicalLogger.ConvertErrorsToString(" ");
                int max = value.Length;

                StringBuilder sb = new StringBuilder(400);
                // The text is filtered character by character. Angle brackets, ampersand, the
                // listed umlaut letters and ß are dropped, any whitespace including tabs and line
                // breaks becomes one space, and everything else is copied.
                for (int i = 0; i < max; i++)
                {
                    char c = value[i];
                    switch (c)
                    {
                        // Each of these cases only breaks without appending, which is how the
                        // character is removed.
                        case '<':
                            break;
                        case '>':
                            break;
                        case 'ü':
                            break;
                        case 'Ü':
                            break;
                        case 'ß':
                            break;
                        case 'ä':
                            break;
                        case 'Ä':
                            break;
                        case 'ö':
                            break;
                        case 'Ö':
                            break;
                        case '&':
                            break;
                        default:
                            {
                                if (char.IsWhiteSpace(c))
                                {
                                    sb.Append(' ');
                                }
                                else
                                {
                                    sb.Append(c);
                                }
                            }

                            break;
                    }
                }

                // The replace is a single pass. "a  b" becomes "a b", but four spaces in a row
                // only shrink to two.
                value = sb.ToString().Replace("  ", " ");
                // Truncation counts characters, not bytes, so a 300-character result keeps
                // characters 0 to 249.
                if (value.Length > 250)
                {
                    return value.Substring(0, 250);
                }
                else
                {
                    return value;
                }
            }
            catch (Exception ex)
            {
                // A failure returns the exception message in place of error text, so a caller
                // receives a string either way.
                return ex.Message;
            }
        }

        /// <summary>
        /// Get a unique log file base on CoreName.
        /// The log file must be in the APP DATA directory
        /// </summary>
        /// <param name="coreName">
        /// Core Name of the log file
        /// </param>
        /// <returns>
        /// A unique log file path.
        /// </returns>
        public static string GetUniqueLogFilePath(string coreName)
        {
            // Passing false registers the physical logger as inactive. It stays in the dictionary,
            // so a second call with the same coreName returns the same instance and path, and
            // OpenAllLoggers later calls Open on it. If coreName equals the default physical name
            // and no default logger exists yet, this becomes the default, created inactive.
            PhysicalLogger pl = GetPhysicalLogger(coreName, false);
            return pl.CurrentLogFile;
        }

        /// <summary>
        /// Writes a time stamp in the default log file.
        /// </summary>
        /// <param name="phaseId">
        /// method/task description.
        /// </param>
        [DebuggerStepThrough]
        public static void WriteElapsedTimeToDefaultLogFile(string phaseId)
        {
            // Measures from lastDateTime, the exit time of the previous elapsed-time entry. On the
            // very first call it is still DateTime.MinValue, so the start prints as 00:00:00.000
            // and Elapsed spans from year 1 to now.
            WriteElapsedTimeToDefaultLogFile(phaseId, lastDateTime);
        }

        /// <summary>
        /// Writes a time stamp in the default log file.
        /// </summary>
        /// <param name="phaseId">
        /// method/task description.
        /// </param>
        /// <param name="startTime">
        /// starting time.
        /// </param>
        [DebuggerStepThrough]
        public static void WriteElapsedTimeToDefaultLogFile(string phaseId, DateTime startTime)
        {
            // One DateTime.Now read serves as both the printed exit time and the new lastDateTime,
            // so consecutive entries chain without a gap.
            DateTime exitTime = DateTime.Now;
            TimeSpan elapsedTime = exitTime - startTime;

            // PadRight(32) pads shorter phase names so "Start:" lines up, while longer names push
            // the columns right. phaseId must not be null. Only time of day is printed, so a phase
            // crossing midnight shows an exit earlier than its start, while Elapsed stays correct.
            defaultPhysicalLogger.WriteLine(
                "######## " + phaseId.PadRight(32) +
                "Start: " + Logger.FormatHHmmssfff(startTime) +
                "; Exit: " + Logger.FormatHHmmssfff(exitTime) +
                "; Elapsed: " + elapsedTime,
                true);

            // A minimal performance line, the private memory figure, follows every timing entry.
            defaultPhysicalLogger.WriteLine(OsSpecific.GetPerformanceData(true), true);

            // This overload updates lastDateTime even when given an explicit startTime, so the
            // next parameterless call measures from here.
            lastDateTime = exitTime;
        }

        /// <summary>
        /// Adds an entry to the default with
        /// summary of the errors in the log file.
        /// </summary>
        [DebuggerStepThrough]
        public static void WriteErrorSummaryToDefaultLogFile()
        {
            try
            {
                // The header is a blank line, 40 asterisks, and a count such as "Errors(3)" for
                // three recorded errors, then a newline. WriteErrors then appends the entries
                // themselves.
                defaultPhysicalLogger.WriteLine(
                    Environment.NewLine +
                    new string('*', 40) +
                    "Errors(" +
                    defaultPhysicalLogger.NumberOfErrors +
                    ")" +
                    Environment.NewLine,
                    false);
                defaultPhysicalLogger.WriteErrors();
            }
            catch (Exception ex)
            {
                // Failures, including a null default logger, go to System.Diagnostics.Trace rather
                // than the log file, so they reach any attached Trace listener.
                Trace.WriteLine("LogErrorSummary:" + ex);
            }
        }

        /// <summary>
        /// Form log lines as remoting server and then adds it to the log file.
        /// Log is just a single line
        /// </summary>
        /// <param name="logMessage">
        /// Line to log
        /// </param>
        [DebuggerStepThrough]
        [Obsolete("Only allowed if caller is a remoting client!")]
        public static void WriteApiMessageToDefaultLogFile(string logMessage)
        {
            if (String.IsNullOrEmpty(logMessage))
            {
                logMessage = "* IsNullOrEmpty *";
            }
            else
            {
                // Only one trailing newline is cut. A message ending in two keeps one, which the
                // indent step below turns into a final line of five blanks.
                if (logMessage.EndsWith(Environment.NewLine, StringComparison.Ordinal))
                {
                    logMessage = logMessage.Substring(
                            0,
                            logMessage.Length - Environment.NewLine.Length);
                }
            }

            // Doubled newlines collapse in a single pass, so three in a row become two. Every
            // remaining newline then gets five blanks after it, indenting continuation lines.
            logMessage = logMessage
                .Replace(
                    Environment.NewLine + Environment.NewLine,
                    Environment.NewLine)
                .Replace(Environment.NewLine, Environment.NewLine + "     "); // 5 blanks

            string message;

            // The header is two dashes, the OS thread id zero-padded to four digits (42 gives
            // 0042, longer ids print in full), the time and the message, e.g. "--0042 13:05:09.120
            // text". It carries no level letter, thread name or logger prefix, and no Logger level
            // check applies.
            message =
                "--" +
                OsSpecific.GetCurrentThreadId().ToString("D4") +   // thread id
                " " +
                Logger.FormatHHmmssfff(DateTime.Now) +  // time-stamp
                " " +
                logMessage;

            // write the log in a physical logger...
            defaultPhysicalLogger.WriteLog(TraceLevel.Info, message);
        }

        /// <summary>
        /// Gets trace utility logger instance
        /// </summary>
        /// <returns>tracer logger instance</returns>
        internal static Logger GetTracerLogger()
        {
            // Tracer always uses the default physical name and the fixed tag "TRC", distinct from
            // the "TRA" tag of the Trace known logger.
            return GetLogger(TracerName, TracerDefaultPrefix, defaultPhysicalName);
        }

        /// <summary>
        /// Gets a logger.
        /// </summary>
        /// <param name="loggerName">
        /// logger name.
        /// </param>
        /// <param name="loggerPrefix">
        /// prefix string for messages.
        /// </param>
        /// <param name="physicalName">
        /// physical objec name.
        /// </param>
        /// <returns>
        /// <see cref="Logger"/>.
        /// </returns>
        internal static Logger GetLogger(string loggerName, string loggerPrefix)
        {
            // Reached from Logger.GetLogger. The prefix is used as given, without the tag that
            // GetKnownLogger prepends.
            return GetLogger(loggerName, loggerPrefix, defaultPhysicalName);
        }

        private static Logger GetLogger(string loggerName, string loggerPrefix, string physicalName)
        {
            // Only null is rejected, so empty strings pass all three checks and become part of the
            // key or the physical name.
            if (loggerName == null)
            {
                throw new ArgumentNullException("loggerName");
            }

            if (loggerPrefix == null)
            {
                throw new ArgumentNullException("loggerPrefix");
            }

            if (physicalName == null)
            {
                throw new ArgumentNullException("physicalName");
            }

            // Check if logger has previously been allocated
            lock (logicalLoggersLock)
            {
                // For example, "CoreLogger" with prefix "COR X" gives the key "CoreLogger:COR X".
                // physicalName is not part of the key.
                string key = loggerName + ":" + loggerPrefix;
                Logger logger;
                // A hit returns the cached instance whatever physicalName was passed, so the first
                // request for a name and prefix fixes which physical logger that Logger writes to.
                if (logicalLoggers.TryGetValue(key, out logger))
                {
                    return logger;
                }

                // Get physical logger
                PhysicalLogger physicalLogger = GetPhysicalLogger(physicalName, true);
                // The Logger constructor writes its own start line and reads its level from a
                // TraceSwitch named loggerName, so this happens once per key. It runs while
                // logicalLoggersLock is held, and GetPhysicalLogger takes physicalLoggersLock
                // inside it.
                Logger newLogger = new Logger(loggerName, loggerPrefix, physicalLogger);

                // Lookup and Add happen under the same lock, so two threads asking for one key
                // can't both reach Add and hit a duplicate-key exception.
                logicalLoggers.Add(key, newLogger);
                return newLogger;
            }
        }

        /// <summary>
        /// Gets reference to an object of <see cref="PhysicalLogger"/>.
        /// </summary>
        /// <param name="physicalName">
        /// name of the physical log file.
        /// </param>
        /// <param name="isActive">
        /// true if is active or inactive at startup.
        /// </param>
        /// <returns>
        /// reference to a <see cref="PhysicalLogger"/>.
        /// </returns>
        private static PhysicalLogger GetPhysicalLogger(string physicalName, bool isActive)
        {
            PhysicalLogger pl;
            lock (physicalLoggersLock)
            {
                // Creation and registration happen under physicalLoggersLock, so one name maps to
                // one PhysicalLogger until CloseAllLoggers clears the dictionary.
                if (!physicalLoggers.TryGetValue(physicalName, out pl))
                {
                    // isActive only matters on the first request for a name. Later callers get the
                    // existing instance whatever flag they pass.
                    pl = new PhysicalLogger(physicalName, isActive);
                    physicalLoggers.Add(physicalName, pl);

                    // The default reference is set only when that exact name is created. After
                    // CloseAllLoggers it changes only when the default name is requested again.
                    if (physicalName == defaultPhysicalName)
                    {
                        defaultPhysicalLogger = pl;
                    }
                }
            }

            return pl;
        }
    }
}
