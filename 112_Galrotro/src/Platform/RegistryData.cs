using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Microsoft.Win32;
using Galrotro.Api;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace Galrotro.Platform
{
    /// <summary>
    /// Access to the application's registry data
    /// </summary>
    public static class RegistryData
    {

        // for registry boolean values
        internal const string True  = "true";
        internal const string False = "false";



        #region Events

        /// <summary>
        /// An event notification that registry values below the LRU key have been written.
        /// 
        /// The CallbackEventArgs class contains "Registry" and the registry key
        /// that has been changed.
        /// </summary>
        [field: NonSerialized] public static event EventHandler<CallbackEventArgs> OnPublishRegistry;

        #endregion


        /// <summary>
        /// read a value of type T from the given registry location
        /// </summary>
        /// <typeparam name="T">
        /// the type expected to be returned
        /// </typeparam>
        /// <param name="hive">
        /// registry hive
        /// </param>
        /// <param name="key">
        /// the registry key path
        /// </param>
        /// <param name="value">
        /// the name of the registry value
        /// </param>
        /// <param name="kind">
        /// the value of a type of registry for value in registry
        /// </param>
        /// <param name="data">
        /// the containter receiving the type T decoded value
        /// </param>
        /// <returns>
        /// true if value reached and converted to T
        /// </returns>
        public static bool GetRegistryValue<T>(RegistryHive hive, string key, string value, RegistryValueKind kind, out T data)
        {
            string sMsg = string.Empty;
            // Failure details come back only through sMsg, so a false result is logged as a
            // warning with that text rather than raising an exception.
            bool   bOf  = RegistryHandler.GetRegistryValue(hive, key, value, kind, out data, out sMsg);
            if (bOf)
            {
                // Values are padded to fixed widths (24 for the key, 18 for the value name) so
                // verbose log lines line up in columns.
                EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, key.PadRight(24) + " K=" + value.PadRight(18) + " " + data); 
            }
            else
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Warning, sMsg); 
            }
            return bOf;
        }


        /// <summary>
        /// Method to read VMG Registry params
        /// </summary>
        /// <param name="loc">
        /// Registry Location Common/VMG_LM/VMG_CU/LRU
        /// </param>
        /// <param name="entry">
        /// Registry Key
        /// </param>
        /// <returns>
        /// Value of the given registry string
        /// </returns>
        /// <VERSION STATUS=RFC>ReadMisaliaRegistry</VERSION>
        public static string ReadMisaliaRegistry(Where loc, string entry)
        {
            // Defaults treat the value as mandatory and log it, so a missing entry is logged at
            // Warning level.
            return ReadMisaliaRegistry(loc, entry, true, true);
        }


        /// <summary>
        /// Method to read VMG Registry params
        /// </summary>
        /// <param name="loc">
        /// Registry Location Common/VMG_LM/VMG_CU/LRU
        /// </param>
        /// <param name="entry">
        /// Registry Key
        /// </param>
        /// /// <param name="log">
        /// Log if exception
        /// </param>
        /// <returns>
        /// Value of the given registry string
        /// </returns>
        /// <VERSION STATUS=RFC>ReadMisaliaRegistry</VERSION>
        public static string ReadMisaliaRegistry(Where loc, string entry, bool log )
        {
            // The log-only overload still treats the value as mandatory, so a missing value is
            // reported as a warning.
            return ReadMisaliaRegistry(loc, entry, true, log);
        }



        /// <summary>
        /// Method to read Platform Registry params
        /// </summary>
        /// <param name="loc">
        /// Registry Location VMG_LM,VMG_CU,LRU,MarketSegments
        /// </param>
        /// <param name="entry">
        /// Registry Key
        /// </param>
        /// <param name="mandatory">
        /// whether the registry is critical (warning log if failed)
        /// </param>
        /// <param name="log">
        /// log the value
        /// </param>
        /// <returns>
        /// Value of the given registry string
        /// </returns>
        /// <VERSION STATUS=RFC>ReadMisaliaRegistry</VERSION>
        public static string ReadMisaliaRegistry(Where loc, string entry, bool mandatory, bool log)
        {
            string sKey;
            RegistryHive hive;

            // Each location maps to one fixed hive and key path; adding a Where member requires a
            // case here, or the default throws.
            switch (loc)
            {
                case Where.Common:
                    hive = RegistryHive.LocalMachine;
                    sKey = "SOFTWARE\\Galrotro\\Common";
                    break;

                case Where.InstalledFeatures:
                    hive = RegistryHive.LocalMachine;
                    sKey = "SOFTWARE\\Galrotro\\Common\\Installed Features";
                    break;

                case Where.MisaliaGlobal:
                    hive = RegistryHive.LocalMachine;
                    sKey = "SOFTWARE\\Galrotro\\MISALIA";
                    break;

                case Where.MisaliaUser:
                    hive = RegistryHive.CurrentUser;
                    sKey = "SOFTWARE\\Galrotro\\MISALIA";
                    break;

                case Where.LRU:
                    hive = RegistryHive.CurrentUser;
                    sKey = "SOFTWARE\\Galrotro\\MISALIA\\LRU";
                    break;

                case Where.MarketSegments:
                    hive = RegistryHive.CurrentUser;
                    sKey = "SOFTWARE\\Galrotro\\MISALIA\\MarketSegments";
                    break;

                default:
                    // The message carries the numeric value of loc because an undefined enum value
                    // has no name to print.
                    throw new ArgumentException("loc=" + (int)loc);
            }


            try
            {
                string msg = string.Empty;
                string strVal = string.Empty;

                bool rok = RegistryHandler.GetRegistryValue(hive, sKey, entry, RegistryValueKind.String, out strVal, out msg);

                if (rok)
                {
                    if (log)
                    {
                        EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, sKey.PadRight(24) + " K=" + entry.PadRight(18) + " " + strVal);
                    }
                }
                else
                {
                    // A missing optional value is logged at Info, and only mandatory values
                    // escalate to Warning.
                    var tl = TraceLevel.Info;

                    if (mandatory) { tl = TraceLevel.Warning; }

                    EnvironmentData.BaseLogger.Log(tl, msg);
                }

                // Callers always receive a non-null string, and a missing or null value collapses
                // to empty.
                if (String.IsNullOrEmpty(strVal)) { strVal = String.Empty; }

                return strVal;
            }
            catch (Exception ex)
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "ReadMisaliaRegistry: " + sKey + ": " + entry);
                // Exceptions are swallowed and logged, so callers cannot tell a failed read from
                // an empty value.
                return String.Empty;
            }
        }

     
        /// <summary>
        /// Method to write Galrotro - user data
        /// </summary>
        /// <param name="entry">
        /// Registry Key
        /// </param>
        /// <param name="value">
        /// Value to be set in registry
        /// </param>
        public static void WriteVfUser(string entry, string value)
        {
            // This always writes a string value under the current user's application key.
            SetRegistryEntry(RegistryHive.CurrentUser, CommonStrings.RegistryKeyCurrentUser, entry, RegistryValueKind.String, value);
        }




        /// <VERSION STATUS=RFC>SetRegistryEntry</VERSION>
        public static void SetRegistryEntry<T>(RegistryHive hive, string key, string value, RegistryValueKind kind, T data)
        {
            string sMsg = string.Empty;
            RegistryHandler.SetRegistryEntry(hive, key, value, kind, data, out sMsg); 
            // Errors are reported only through a non-empty message, and an empty message is taken
            // as success.
            if (!string.IsNullOrEmpty(sMsg))
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Warning, sMsg);
            }
        }



        /// <summary>
        /// This wraps the out-message overload, logs any message at Error level unless logging is
        /// false, and returns null on failure.
        /// </summary>
        public static string ReadRegistryEntry(string key, bool logging = true)
        {
            string message = string.Empty;
            string value = ReadRegistryEntry(key, out message);

            if (!string.IsNullOrEmpty(message))
            {
                if (logging) { EnvironmentData.BaseLogger.Log(TraceLevel.Error, message); }
            }

            return value;
        }


        /// <summary>
        /// Method to read any registry entry
        /// </summary>
        /// <param name="key">
        /// HKEY_LOCAL_MACHINE\SOFTWARE\Galrotro\VMG
        /// </param>
        /// <param name="message">
        /// error message if any
        /// </param>
        /// <returns>
        /// Value of the given registry string
        /// </returns>
        /// <VERSION STATUS=RFC>ReadRegistryEntry</VERSION>
        public static string ReadRegistryEntry(string key, out string message)
        {
            message = string.Empty;
            string entryPath;
            RegistryKey regKey;

            if (string.IsNullOrEmpty(key))
            {
                // An empty key is reported through message, and the method returns null instead of
                // throwing.
                message = "ReadRegistryEntry Entry=" + key + " is empty!";
                return null;
            }

            try
            {
                // The prefix checks are ordinal and case-sensitive and need the trailing
                // backslash, so abbreviations such as HKLM are rejected.
                if (key.StartsWith("HKEY_LOCAL_MACHINE\\", StringComparison.Ordinal))
                {
                    regKey = Registry.LocalMachine;
                }
                else if (key.StartsWith("HKEY_CLASSES_ROOT\\", StringComparison.Ordinal))
                {
                    regKey = Registry.ClassesRoot;
                }
                else if (key.StartsWith("HKEY_CURRENT_USER\\", StringComparison.Ordinal))
                {
                    regKey = Registry.CurrentUser;
                }
                else
                {
                    message = "ReadRegistryEntry Entry=" + key + " not supported!";
                    return null;
                }


                if (regKey != null)
                {
                    // Position of the first backslash; the shortest accepted root name,
                    // HKEY_CLASSES_ROOT, puts it at index 17.
                    int pos = key.IndexOf('\\');

                    // A prefix match guarantees an index of at least 17, so this branch is a guard
                    // and is not a real parse step.
                    if (pos > 16)
                    {
                        // entryPath keeps the leading backslash, and the substrings below drop it.
                        entryPath = key.Substring(pos);
                        pos = entryPath.IndexOf(':');
                        // A colon after the path splits "path:valueName". For example,
                        // "\SOFTWARE\X:a\b" opens SOFTWARE\X and reads value "a\b". A colon at
                        // index 1 is not treated as a separator.
                        if (pos > 1)
                        { 
                            // value sub key path added, e.g.: HKEY_LOCAL_MACHINE\SOFTWARE\Galrotro\DeviceRecordingFilePath:mss\DefaultMaxSessionDuration
                            
                            string entryValue = entryPath.Substring(pos + 1);
                            entryPath = entryPath.Substring(1, pos - 1);

                            using (regKey = regKey.OpenSubKey(entryPath))
                            {
                                if (regKey != null)
                                {                                    
                                    // A missing value makes GetValue return null, and ToString
                                    // then throws, which the outer catch turns into a null result
                                    // with a message.
                                    return regKey.GetValue(entryValue).ToString();
                                }
                                else
                                {
                                    message = "ReadRegistryEntry Entry=" + entryPath + " not found!";
                                    return null;
                                }
                            }

                        }
                        else
                        { 
                            // normal registry query
                            entryPath = entryPath.Substring(1);

                            using (regKey = regKey.OpenSubKey(entryPath))
                            {
                                if (regKey != null)
                                {
                                    // The empty name reads the key's default value.
                                    return regKey.GetValue(string.Empty).ToString();
                                }
                                else
                                {
                                    message = "ReadRegistryEntry Entry=" + entryPath + " not found!";
                                    return null;
                                }
                            }
                        }

                    }
                    else
                    {
                        message = "ReadRegistryEntry Entry=" + key + " invalid!";
                        return null;
                    }
                }
                else
                {
                    message = "ReadRegistryEntry Entry=" + key + " is null!";
                    return null;
                }
            }
            catch (Exception ex)
            {
                message = "ReadRegistryEntry Entry=" + key + ": " + ex.ToString();
                return null;
            }
        }


        /// <summary>
        /// Method to read Galrotro registries
        /// </summary>
        /// <returns>
        /// all values found under HKEY_CURRENT_USER\SOFTWARE\Galrotro and HKEY_LOCAL_MACHINE\SOFTWARE\Galrotro
        /// </returns>
        public static string WriteRegistryInfo()
        {
            // The capacity is a starting size only, and the builder grows if the dump is larger.
            StringBuilder fileContents = new StringBuilder(40000);

            try
            {
                fileContents.AppendLine("CURRENT_USER\\SOFTWARE\\Galrotro - KEY's");

                using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Galrotro"))
                {
                    // A missing key gives null, which ReadKeys writes nothing for, so only the
                    // heading appears.
                    ReadKeys(fileContents, regKey, true);
                }

                fileContents.AppendLine("LOCAL_MACHINE\\SOFTWARE\\Galrotro - KEY's");

                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Galrotro"))
                {
                    ReadKeys(fileContents, regKey, true);
                }
            }
            catch (Exception ex)
            {
                fileContents.Append("WriteRegistryInfo: ").AppendLine(ex.ToString());
            }

            return fileContents.ToString();
        }


        /// <VERSION STATUS=RFC>GetCommandPath</VERSION>
        public static string GetCommandPath(string keyName)
        {
            if (string.IsNullOrEmpty(keyName))
            {
                // Passing an empty key name throws. The parameter name in the exception does not
                // match keyName.
                throw new ArgumentNullException("filename");
            }

            string cmdPath = null;

            try
            {
                // we want to get The Application CommandLine that apps install as their EXE to launch them.
                // eg: C:\Program Files (x86)\Common Files\Galrotro\Mobile Broadband\3.3r2\Galrotro.MobileBroadband2.exe "%1"

                string registryKey = string.Format("HKEY_CLASSES_ROOT\\Applications\\{0}\\shell\\open\\command", keyName);
                // The default value of the command key is read, and an empty default is returned
                // if the key or value is missing.
                cmdPath = (string)Registry.GetValue(registryKey, string.Empty, string.Empty);

                // trim off any quotes, and the %1 if it's there
                cmdPath = cmdPath.Trim(" %1\"".ToCharArray());
            }
            catch (Exception ex)
            {
                // A failure is logged only at Verbose level and gives null, which is different
                // from the empty string returned when the key is absent.
                EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, ex, "GetCommandPath: " + keyName);
            }

            return cmdPath;
        }



        #region MISALIA LRU Registry Access Info


        /// <summary>
        /// Method to set the LRU device values
        /// </summary>
        /// <param name="name">
        /// device name
        /// </param>
        /// <param name="model">
        /// device model
        /// </param>
        /// <param name="firmwareVersion">
        /// firmware
        /// </param>
        /// <param name="driverVersion">
        /// driver
        /// </param>
        /// <param name="manufacturer">
        /// manufacturer
        /// </param>
        /// <VERSION STATUS=RFC>WriteLastRecentlyUsedDevice</VERSION>
        public static void WriteLastRecentlyUsedDevice(string name, string model, string firmwareVersion, string driverVersion, string manufacturer)
        {
            try
            {
                string key = CommonStrings.RegistryKeyMisaliaLru;
                SetRegistryEntry(RegistryHive.CurrentUser, key, "Name", RegistryValueKind.String, name);
                SetRegistryEntry(RegistryHive.CurrentUser, key, "Model", RegistryValueKind.String, model);
                SetRegistryEntry(RegistryHive.CurrentUser, key, "FirmwareVersion", RegistryValueKind.String, firmwareVersion);
                SetRegistryEntry(RegistryHive.CurrentUser, key, "DriverVersion", RegistryValueKind.String, driverVersion);
                SetRegistryEntry(RegistryHive.CurrentUser, key, "Manufacturer", RegistryValueKind.String, manufacturer);

                // Listeners are notified once after all five values have been written, not after
                // each one.
                PublishRegistry(key);
            }
            catch (Exception ex)
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "WriteLastRecentlyUsedDevice");
            }
        }


        /// <summary>
        /// Method to set the LRU connection values
        /// </summary>
        /// <param name="imsi">
        /// device IMSI
        /// </param>
        /// <param name="apn">
        /// device APN
        /// </param>
        /// <param name="network">
        /// device network
        /// </param>
        /// <param name="roaming">
        /// roaming status
        /// </param>
        /// <param name="bearer">
        /// bearer
        /// </param>
        /// <param name="bearerName">
        /// name of the bearer, can be empty ("")
        /// </param>
        /// <VERSION STATUS=RFC> WriteLastRecentlyUsedConnection</VERSION>
        public static void WriteLastRecentlyUsedConnection(string imsi, string apn, string network, bool roaming, ConnectionType bearer, string bearerName)
        {
            try
            {
                string key = CommonStrings.RegistryKeyMisaliaLru;
                SetRegistryEntry(RegistryHive.CurrentUser, key, "IMSI", RegistryValueKind.String, imsi);
                SetRegistryEntry(RegistryHive.CurrentUser, key, "APN", RegistryValueKind.String, apn);
                SetRegistryEntry(RegistryHive.CurrentUser, key, "Network", RegistryValueKind.String, network);
                // Booleans are stored as their .NET text, "True" or "False", and not as the
                // lowercase True/False constants of this class.
                SetRegistryEntry(RegistryHive.CurrentUser, key, "Roaming", RegistryValueKind.String, roaming.ToString());
                // The bearer is stored by its enum member name, so renaming a ConnectionType
                // member changes what readers find.
                SetRegistryEntry(RegistryHive.CurrentUser, key, "Bearer", RegistryValueKind.String, bearer.ToString());
                SetRegistryEntry(RegistryHive.CurrentUser, key, "BearerName", RegistryValueKind.String, bearerName);

                PublishRegistry(key);
            }
            catch (Exception ex)
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "WriteLastRecentlyUsedConnection");
            }
        }


        /// <summary>
        /// Method to set the LRU connection values
        /// </summary>
        /// <param name="bearer">
        /// bearer
        /// </param>
        /// <param name="bearerName">
        /// name of the bearer, can be empty ("")
        /// </param>
        /// <VERSION STATUS=RFC>WriteLastRecentlyUsedBearer</VERSION>
        public static void WriteLastRecentlyUsedBearer(ConnectionType bearer, string bearerName)
        {
            try
            {
                string key = CommonStrings.RegistryKeyMisaliaLru;
                SetRegistryEntry(RegistryHive.CurrentUser, key, "Bearer", RegistryValueKind.String, bearer.ToString());
                SetRegistryEntry(RegistryHive.CurrentUser, key, "BearerName", RegistryValueKind.String, bearerName);
                PublishRegistry(key);
            }
            catch (Exception ex)
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "WriteLastRecentlyUsedBearer");
            }
        }


        /// <summary>
        /// Method to set the LRU connected value
        /// </summary>
        /// <param name="connected">
        /// connection status
        /// </param>
        /// <VERSION STATUS=RFC>WriteLastRecentlyUsedConnected</VERSION>
        public static void WriteLastRecentlyUsedConnected(string connected)
        {
            try
            {
                string key = CommonStrings.RegistryKeyMisaliaLru;
                SetRegistryEntry(RegistryHive.CurrentUser, key, "Connected", RegistryValueKind.String, connected);
                PublishRegistry(key);
            }
            catch (Exception ex)
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "WriteLastRecentlyUsedConnected");
            }
        }

        /// <summary>
        /// Method to set the LRU StartWhenDevicePluggedIn value
        /// </summary>
        /// <param name="start">
        /// start
        /// </param>
        public static void WriteLastRecentlyUsedStartWhenDevicePluggedIn(bool start)
        {
            try
            {
                string key = CommonStrings.RegistryKeyMisaliaLru;
                // Unlike the other LRU writers, this one raises no OnPublishRegistry event.
                SetRegistryEntry(RegistryHive.CurrentUser, key, "StartWhenDevicePluggedIn", RegistryValueKind.String, start.ToString());
            }
            catch (Exception ex)
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "WriteLastRecentlyUsedStartWhenDevicePluggedIn");
            }
        }


        /// <summary>
        /// Method to write LastRecentlyUsed Engine State
        /// </summary>
        /// <param name="value">
        /// value of last recently used device
        /// </param>
        /// <param name="data">
        /// value of the of the LRU is being written
        /// </param>
        /// <VERSION STATUS=RFC>WriteLastRecentlyUsed</VERSION>
        public static void WriteLastRecentlyUsed(string value, string data)
        {
            try
            {
                string key = CommonStrings.RegistryKeyMisaliaLru;
                // The value name is chosen by the caller, so any LRU value can be written, and an
                // event is raised.
                SetRegistryEntry(RegistryHive.CurrentUser, key, value, RegistryValueKind.String, data);
                PublishRegistry(key);
            }
            catch (Exception ex)
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "WriteLastRecentlyUsed");
            }

        }


        /// <summary>
        /// Like the overload below, this returns an empty string when the value is missing, but it
        /// also logs any failure as a warning.
        /// </summary>
        public static string ReadLastRecentlyUsed(string regString, bool log)
        {
            if (string.IsNullOrEmpty(regString))
            {
                throw new ArgumentNullException("regString");
            }

            string regValue = string.Empty;
            string message  = string.Empty;
            
            string key = CommonStrings.RegistryKeyMisaliaLru;            
            
            bool ok = RegistryHandler.GetRegistryValue(RegistryHive.CurrentUser, key, regString, RegistryValueKind.String, out regValue, out message);

            if (ok)
            {
                if (log)
                {
                    EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, key.PadRight(24) + " K=" + regString.PadRight(18) + " " + regValue);
                }
            }
            else
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Warning, message);
            }

            if (String.IsNullOrEmpty(regValue)) { regValue = String.Empty; }

            return regValue;
        }


        /// <summary>
        /// Method to read LastRecentlyUsedEngineState
        /// </summary>
        /// <param name="regString">
        /// value of last recently used device
        /// </param>
        /// <returns>
        /// value for the last sucessfully connected device.
        /// </returns>
        /// <VERSION STATUS=RFC>ReadLastRecentlyUsed</VERSION>
        public static string ReadLastRecentlyUsed(string regString)
        {
            if (string.IsNullOrEmpty(regString))
            {
                throw new ArgumentNullException("regString");
            }

            string message  = string.Empty;
            string key      = CommonStrings.RegistryKeyMisaliaLru;
            string regValue = string.Empty;
            // The result is ignored on purpose, so a missing value quietly gives an empty string
            // with no log entry.
            RegistryHandler.GetRegistryValue(RegistryHive.CurrentUser, key, regString, RegistryValueKind.String, out regValue, out message);

            if (String.IsNullOrEmpty(regValue)) { regValue = String.Empty; }

            return regValue;
        }

        #endregion MISALIA LRU Registry Access Info



        #region Helper methods

        /// <summary>
        /// Raise OnPublishRegistry Event
        /// </summary>
        /// <param name="key">
        /// The registry key which updated
        /// </param>
        private static void PublishRegistry(string key)
        {
            // The delegate is copied first so an unsubscribe on another thread between the check
            // and the call cannot cause a null invocation.
            EventHandler<CallbackEventArgs> handler = OnPublishRegistry;

            if (handler != null)
            {
                // The sender is null because the class is static, and the args carry the
                // "Registry" tag and the key that was written.
                handler(null, new CallbackEventArgs("Registry", key));
            }
        }

        /// <summary>
        /// Read all key values and append them to the string builder
        /// </summary>
        /// <param name="sb">
        /// StringBuilder instance
        /// </param>
        /// <param name="key">
        /// Registry Key
        /// </param>
        /// <param name="recursive">
        /// True/False to recursive
        /// </param>
        /// <returns>
        /// True/False
        /// </returns>
        private static bool ReadKeys(StringBuilder sb, RegistryKey key, bool recursive)
        {
            try
            {
                // A null key, such as a subkey that does not exist, adds nothing and returns
                // false.
                if (key == null) { return false; }

                try
                {
                    sb.AppendFormat("-There are {0} values for {1}.{2}", key.ValueCount.ToString(), key.Name, Environment.NewLine);
                }
                catch (Exception ex)
                {
                    sb.Append("#GetSubKeys: ").AppendLine(ex.ToString());
                }


                foreach (string valueName in key.GetValueNames())
                {
                    try
                    {
                        sb.Append(" ").Append(valueName.PadRight(33)).Append(": ");

                        // This value's data is masked in the dump and is never written out.
                        if (valueName == "LockingCode")
                        {
                            sb.AppendLine("???");
                        }
                        else
                        {
                            sb.AppendLine(key.GetValue(valueName).ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        // This handler reads the value again, so if that read is what failed, it
                        // throws into the outer catch and the rest of the key is skipped.
                        sb.Append("#GetSubKeys: ").Append(ex.ToString()).Append("; Key: ").AppendLine(key.GetValue(valueName).ToString());
                    }
                }


                foreach (string keyName in key.GetSubKeyNames())
                {
                    try
                    {
                        if (recursive)
                        {
                            // Subkeys are opened read-only and closed after each recursion step.
                            using (RegistryKey subKey = key.OpenSubKey(keyName, false))
                            {
                                ReadKeys(sb, subKey, true);
                            }
                        }
                        else
                        {
                            sb.Append(" ").Append(keyName).Append(": ").AppendLine(keyName);
                        }
                    }
                    catch (Exception ex)
                    {
                        sb.Append("#GetSubKeys: ").Append(ex.ToString()).Append(";\tKey: ").Append(key.ToString()).Append(" | Value: ").AppendLine(keyName);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                sb.Append("#GetSubKeys: ").AppendLine(ex.ToString());
                return false;
            }
        }


        #endregion Helper methods

        /// <summary>
        /// Migrate registry
        /// </summary>
        public static void MoveRegistryKey(RegistryHive hive, string srcKey, string targetKey,string[] values,string[] subkeys)
        {
            try
            {
                // The default registry view is used, so on 64-bit Windows a 32-bit process is
                // redirected to the 32-bit view.
                RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default);
                if (baseKey != null)
                {
                    RegistryKey targetRegKey = baseKey.OpenSubKey(targetKey, true);
                    // Both keys are opened writable because values and subkeys are deleted from
                    // the source after they are copied.
                    RegistryKey srcRegKey = baseKey.OpenSubKey(srcKey, true);
                    if (srcRegKey != null)
                    {
                        // copy values
                        List<string> valuelst = new List<string>(values.Length);
                        valuelst.AddRange(values);
                        string[] valueList = srcRegKey.GetValueNames();
                        foreach (var name in valueList)
                        {
                            // An empty values array means move every value, otherwise only the
                            // names listed.
                            if (valuelst.Count == 0 || valuelst.Contains(name))
                            {
                                object data = srcRegKey.GetValue(name);
                                RegistryValueKind kind = srcRegKey.GetValueKind(name);
                                // Copying keeps the value kind. A null target key throws, and the
                                // outer catch ends the whole move silently.
                                targetRegKey.SetValue(name, data, kind);
                                // Each value is deleted from the source right after it is written,
                                // so a failure part way leaves the data split across both keys.
                                srcRegKey.DeleteValue(name);
                            }
                        }

                        //copy subkeys
                        string[] subkeyList = srcRegKey.GetSubKeyNames();
                        List<string> subkeylst1 = new List<string>(subkeyList.Length);
                        subkeylst1.AddRange(subkeyList);
                        //exclude self key,sub key,grandsun key
                        if (targetKey.StartsWith(srcKey, StringComparison.Ordinal))
                        {
                            // For example, src "A\B" and target "A\B\C\D" give remain "C\D", then
                            // "C".
                            string remain = targetKey.Substring(srcKey.Length + 1);
                            if (remain.Contains("\\"))
                            {
                                remain = remain.Substring(0, remain.IndexOf('\\'));

                            }
                            subkeylst1.Remove(remain);
                        }
                        List<string> subkeylst = new List<string>(subkeys.Length);
                        subkeylst.AddRange(subkeys);
                        string[] subkeyList1 = targetRegKey.GetSubKeyNames();
                        List<string> targetkeylst = new List<string>(subkeyList1.Length);
                        targetkeylst.AddRange(subkeyList1);
                        foreach (var item in subkeylst1)
                        {
                            // An empty subkeys array means move every subkey, and nested calls
                            // always pass empty arrays so everything below is moved.
                            if (subkeylst.Count == 0 || subkeylst.Contains(item))
                            {
                                if (!targetkeylst.Contains(item))
                                {
                                    targetRegKey.CreateSubKey(item);
                                }
                                MoveRegistryKey(hive, srcKey + "\\" + item, targetKey + "\\" + item,new string[0], new string[0]);
                                // DeleteSubKey fails if the child still has subkeys, and that
                                // exception ends the move silently.
                                srcRegKey.DeleteSubKey(item);
                            }
                        }
                    }
                    // Only the base key is disposed here, and the source and target handles are
                    // left open.
                    baseKey.Dispose();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Registry locations read by ReadMisaliaRegistry
        /// </summary>
        public enum Where
        {
            /// <summary>
            /// ReadMisaliaRegistry maps each member to a fixed hive and path, so new members need a
            /// matching case there.
            /// </summary>
            Common = 0,
            InstalledFeatures = 1,
            MisaliaGlobal = 2,
            MisaliaUser = 3,
            LRU = 4,
            MarketSegments = 5,

            // Names the application host uses
            LocalMachine = MisaliaGlobal,
        }
    }
}
