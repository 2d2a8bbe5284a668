using System;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using Microsoft.Win32;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Platform
{
    /// <summary>
    /// RegistryData.
    /// </summary>
    public static class RegistryData
    {
        /// <summary>
        /// Where.
        /// </summary>
        public enum Where
        {
            /// <summary>
            /// MISALIA Global value!.
            /// It is critical that this value is not overwritten during upgrade.
            /// </summary>
            MisaliaGlobal,

            /// <summary>
            /// VfUser value.
            /// It is critical that this value is not overwritten during upgrade.
            /// </summary>
            VfUser
        }

        #region Public methods

        /// <summary>
        /// ReadMisaliaRegistry
        /// </summary>
        /// <param name="where">Where.</param>
        /// <param name="value">Value.</param>
        /// <returns>RegistryValue.</returns>
        public static string ReadMisaliaRegistry(Where where, string value)
        {
            Tracer myLogger = new Tracer("Where=" + where + ",value=" + value);
            try
            {
                // Note that registry value names must not begin with a \ character, which is why registry values differ from file and directory paths. For example, use Software\Microsoft\Windows and not \Software\Microsoft\Windows.
                string subKey = OstProxy.OstComponent;
                if (where == Where.VfUser)
                {
                    // The per-user data is a subkey named after the current user's SID under the
                    // component key in LocalMachine.
                    subKey += @"\Users\" + OsSpecific.CurrentUserSid;
                }
                else if (where == Where.MisaliaGlobal)
                {
                    // nothing
                }
                else
                {
                    Debug.Fail("ReadMisaliaRegistry: " + where.ToString());
                }

                using (RegistryKey rc = Registry.LocalMachine.OpenSubKey(subKey))
                {
                    string val = string.Empty;
                    if (rc != null)
                    {
                        myLogger.WriteTraceLine("SubKeys: " + where.ToString() + @"\" + rc.SubKeyCount);
                        foreach (string s in rc.GetSubKeyNames())
                        {
                            myLogger.WriteTraceLine(" SubKey: " + where.ToString() + ":" + s);
                        }

                        myLogger.WriteTraceLine("Reading: " + where.ToString() + @"\" + OstProxy.OstComponent + "\" " + value);
                        // A missing value or one that is not a string gives null here and is
                        // turned into the empty string below.
                        val = rc.GetValue(value) as String;
                    }

                    if (String.IsNullOrEmpty(val))
                    {
                        myLogger.WriteDebugLine("ReadMisaliaRegistry " + where.ToString() + @"\" + OstProxy.OstComponent + "\" " + value + " UNAVAILABLE");
                        // Callers can tell no value apart from a failed read: a failure gives
                        // "UNAVAILABLE", while an absent or empty value gives the empty string.
                        val = string.Empty;
                    }
                    else
                    {
                        myLogger.WriteTraceLine("ReadMisaliaRegistry " + where.ToString() + " val=|" + val + '|');
                    }

                    return val;
                }
            }
            catch (Exception ex)
            {
                myLogger.WriteErrorLine("ERROR: MisaliaRegistry" + where.ToString() + '\\' + OstProxy.OstComponent + '\\' + value + '|' + ex.Message);
                // This sentinel is returned as an ordinary value, so it can become part of a path
                // such as the setup directory.
                return "UNAVAILABLE";
            }
        }

        /// <summary>
        /// WriteMisaliaRegistry.
        /// </summary>
        /// <param name="where">Where.</param>
        /// <param name="value">Value.</param>
        /// <param name="val">Val.</param>
        /// <returns>True if written.</returns>
        /// <exception>No exception should be thrown.</exception>
        public static bool WriteMisaliaRegistry(Where where, string value, string val)
        {
            // Note that registry value names must not begin with a \ character, which is why registry values differ from file and directory paths. For example, use Software\Microsoft\Windows and not \Software\Microsoft\Windows.
            try
            {
                if (where == Where.VfUser)
                {
                    string key = OstProxy.OstComponent + @"\Users\" + OsSpecific.CurrentUserSid;
                    // Passing true means registry errors throw and are caught below, so the caller
                    // only ever sees false.
                    bool b = WriteStringRegistry(key, value, val, true);
                    return b;
                }
                else if (where == Where.MisaliaGlobal)
                {
                    string key = OstProxy.OstComponent;
                    bool b = WriteStringRegistry(key, value, val, true);
                    return b;
                }
                else
                {
                    Debug.Fail("WriteMisaliaRegistry: " + where);
                }

                return false;
            }
            catch (Exception e)
            {
                new Tracer("ERROR: WriteMisaliaRegistry").WriteErrorLine(e);
                return false;
            }
        }

        /// <summary>
        /// ReadVfUser
        /// </summary>
        /// <param name="value">Value.</param>
        /// <returns>RegistryValue.</returns>
        public static string ReadVfUser(string value)
        {
            return ReadMisaliaRegistry(Where.VfUser, value);
        }

        /// <summary>
        /// WriteVfUser.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="val">Val.</param>
        /// <returns>True if successful.</returns>
        public static bool WriteVfUser(string value, string val)
        {
            return WriteMisaliaRegistry(Where.VfUser, value, val);
        }

        /// <summary>
        /// ReadMisaliaGlobal
        /// </summary>
        /// <param name="value">Value.</param>
        /// <returns>RegistryValue.</returns>
        public static string ReadMisaliaGlobal(string value)
        {
            return ReadMisaliaRegistry(Where.MisaliaGlobal, value);
        }

        /// <summary>
        /// ReadByteFromVbmGlobal
        /// </summary>
        /// <param name="value">Value.</param>
        /// <returns>RegistryValue.</returns>
        public static byte ReadByteFromVbmGlobal(string value)
        {
            string s = ReadMisaliaGlobal(value);
            byte b;
            // A missing, non-numeric or out-of-range value (above 255) leaves the byte at 0.
            byte.TryParse(s, out b);

            return b;
        }

        /// <summary>
        /// WriteMisaliaGlobal.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="val">Val.</param>
        /// <returns>True if successful.</returns>
        public static bool WriteMisaliaGlobal(string value, string val)
        {
            return WriteMisaliaRegistry(Where.MisaliaGlobal, value, val);
        }

        /// <summary>
        /// RemoveMisaliaRegistry
        /// </summary>
        /// <param name="baseKey">BaseKey.</param>
        /// <param name="subKey">SubKey.</param>
        /// <param name="value">Value.</param>
        /// <returns>True if successful.</returns>
        public static bool RemoveMisaliaRegistry(RegistryKey baseKey, string subKey, string value)
        {
            Tracer myLogger = new Tracer("K=" + subKey + " V=" + value);
            try
            {
                bool b = false;
                // The baseKey is used without a null check, so passing null throws and is
                // rethrown.
                if (!String.IsNullOrEmpty(baseKey.Name))
                {
                    using (var rk = baseKey.OpenSubKey(subKey, RegistryKeyPermissionCheck.ReadWriteSubTree))
                    {
                        if (rk != null)
                        {
                            // Deleting a value that does not exist is silently ignored.
                            rk.DeleteValue(value, false);
                            b = true;
                        }
                    }
                }

                myLogger.WriteDebugLine("Removed: " + b + " (" + subKey + "," + value + ")");
                return b;
            }
            catch (Exception e)
            {
                myLogger.WriteErrorLine(e);
                throw;
            }
        }

        /// <summary>
        /// ReadRegistryEntry.
        /// </summary>
        /// <param name="longKeyEntry">
        /// Key and value. Format: REGISTRY ROOT: SUBKEY: VALUE - eg.
        /// HKEY_LOCAL_MACHINE\zzSOFTWARE\zzMobile_Broadband\zGlobal\SetupDirectory:.
        /// </param>
        /// <param name="error">TraceError to log errors.</param>
        /// <returns>Registry value.</returns>
        public static string ReadRegistryEntry(string longKeyEntry, bool error)
        {
            // ReadKeyValue
            string errMsg = "ERROR: RegK '" + longKeyEntry + '\'';
            try
            {
                // The entry must be "ROOT\path:value" with at least one character before the first
                // colon.
                int colonIx = longKeyEntry.IndexOf(':');
                if (colonIx < 1)
                {
                    EnvironmentData.BaseLogger.Log(TraceLevel.Error, errMsg);
                    return string.Empty;
                }

                // Key=HKEY_LOCAL_MACHINE\zzSOFTWARE\zzMobile_Broadband\zGlobal\SetupDirectory
                string key = longKeyEntry.Substring(0, colonIx);

                // With no second colon the value name runs to the end of the string.
                int valIx = longKeyEntry.IndexOf(':', colonIx + 1);
                if (valIx < 1)
                {
                    valIx = longKeyEntry.Length - colonIx - 1;
                }
                else
                {
                    // The difference is the length of the value name between the two colons, e.g.
                    // "HKLM\A:Name:" gives a colon at 6, a second colon at 11 and a length of 4.
                    valIx = valIx - colonIx - 1;
                }

                // Value names must be 1 to 40 characters long.
                if (valIx < 1 || valIx > 40)
                {
                    EnvironmentData.BaseLogger.Log(TraceLevel.Error, errMsg);
                    return string.Empty;
                }

                string val = longKeyEntry.Substring(colonIx + 1, valIx);

                // -----------
                // Find main key in longKeyEntry and then use OpenSubKey for rest of tree.
                // Possible main key settings: HKEY_CLASSES_ROOT|CURRENT_CONFIG|CURRENT_USER|DYN_DATA|LOCAL_MACHINE|PERFORMANCE_DATA|USERS
                string[] components = key.Split(Path.DirectorySeparatorChar);
                // The key needs a root plus at least one subkey and no more than 15 parts, all
                // split on the directory separator.
                if (components.Length < 2 || components.Length > 15)
                {
                    EnvironmentData.BaseLogger.Log(TraceLevel.Error, errMsg);
                    return string.Empty;
                }

                string mainKey = components[0];
                // The root and its separator are dropped, leaving a path relative to the hive.
                string reducedKey = key.Substring(mainKey.Length + 1);

                // ---------------
                RegistryKey regKey = null;
                if (mainKey == "HKEY_CLASSES_ROOT")
                {
                    regKey = Registry.ClassesRoot.OpenSubKey(reducedKey);
                }
                else if (mainKey == "HKEY_CURRENT_CONFIG")
                {
                    regKey = Registry.CurrentConfig.OpenSubKey(reducedKey);
                }
                else if (mainKey == "HKEY_CURRENT_USER")
                {
                    regKey = Registry.CurrentUser.OpenSubKey(reducedKey);
                }
                else if (mainKey == "HKEY_DYN_DATA")
                {
                    regKey = Registry.DynData.OpenSubKey(reducedKey);
                }
                else if (mainKey == "HKEY_LOCAL_MACHINE")
                {
                    regKey = Registry.LocalMachine.OpenSubKey(reducedKey);
                }
                else if (mainKey == "HKEY_PERFORMANCE_DATA")
                {
                    regKey = Registry.PerformanceData.OpenSubKey(reducedKey);
                }
                else if (mainKey == "HKEY_USERS")
                {
                    regKey = Registry.Users.OpenSubKey(reducedKey);
                }
                else
                {
                    EnvironmentData.BaseLogger.Log(TraceLevel.Error, errMsg);
                    return string.Empty;
                }

                if (regKey == null)
                {
                    EnvironmentData.BaseLogger.Log(TraceLevel.Error, errMsg);
                    return string.Empty;
                }

                // The opened key is never disposed; values that are not strings come back as
                // empty.
                string output = regKey.GetValue(val) as String;
                return output ?? string.Empty;
            }
            catch (Exception e)
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, e, errMsg);
                // Only when the error flag is set are failures rethrown; otherwise they are logged
                // and an empty string is returned.
                if (error)
                {
                    throw;
                }

                return string.Empty;
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// WriteStringRegistry.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        /// <param name="val">Val.</param>
        /// <param name="throwException">ThrowException.</param>
        /// <returns>True if successful.</returns>
        private static bool WriteStringRegistry(string key, string value, string val, bool throwException)
        {
            Tracer myLogger = new Tracer("K=" + key + ";V=" + value + ";Val=" + val);
            try
            {
                // Writes only go into an existing key; a missing key is logged and false is
                // returned, and nothing is created.
                using (RegistryKey rc = Registry.LocalMachine.OpenSubKey(key, RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    if (rc != null)
                    {
                        rc.SetValue(value, val);
                        return true;
                    }
                }

                myLogger.WriteErrorLine(new Exception("WriteStringRegistry Error: Key=" + key + " Value=" + value + " Val=" + val));
                return false;
            }
            catch (Exception e)
            {
                myLogger.WriteErrorLine(e);
                if (throwException)
                {
                    throw;
                }

                return false;
            }
        }
        #endregion
    }
}
