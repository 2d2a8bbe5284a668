/*
 * Reads and writes single registry values under a chosen hive in the default registry view. Both
 * public methods open the hive, then the subkey by path. Writing creates a missing subkey in any
 * hive, while reading creates one only under CurrentUser. The private overload accepts a value
 * only when its stored kind equals the requested one, and converts it to T with the invariant
 * culture. Problems are reported through the message out parameter, and exceptions outside the
 * inner handlers are rethrown after the message is set.
 */
namespace Galrotro.LogEngine
{
    #region using

    using System;
    using System.Globalization;

    using Microsoft.Win32;

   

    #endregion


    /// <summary>
    /// Wrapper around the registry access of the base library.
    /// </summary>
    public static class RegistryHandler
    {
        /// <summary>
        /// Attention:
        /// string value = (string)RegistryHandler.GetRegistryValue(Microsoft.Win32.RegistryHive.Software, Path, Microsoft.Win32.RegistryValueKind.String, "Alias", out message);
        /// This will not work! Use the other overload and a temporary variable (which is type safe)
        /// </summary>
        /// <typeparam name="T">
        /// look at type convert: only in common supported type are returned!
        /// Sample: No REG_EXPAND_SZ!
        /// </typeparam>
        /// <param name="hive">Sample: HKEY_LOCAL_MACHINE</param>
        /// <param name="key">Sample: @"Software\Microsoft\CommsV4Dll</param>
        /// <param name="value">Sample: "DBCommand"</param>
        /// <param name="kind">Sample: RegistryValueKind.String</param>
        /// <param name="data">Out! Value will be written here</param>
        /// <param name="message">messages for debugging</param>
        /// <returns>true = success</returns>
        public static bool GetRegistryValue<T>(RegistryHive hive, string key, string value, RegistryValueKind kind, out T data, out string message)
        {
            message = string.Empty;
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            try
            {
                bool ret = false;
                // Defaulted before anything can fail, so paths that only set a message return
                // false with default(T).
                data = default(T);
                // RegistryView.Default means that a 32-bit process on a 64-bit system sees the
                // redirected 32-bit view.
                using (RegistryKey rootKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
                {
                    if (rootKey != null)
                    {
                        using (RegistryKey registryKey = rootKey.OpenSubKey(key))
                        {
                            if (registryKey == null)
                            {
                                // A missing key is created only under CurrentUser. The new key has
                                // no values, so the read that follows returns false with a "does
                                // not exist" message.
                                if (hive == RegistryHive.CurrentUser)
                                {
                                    // The inner call overwrites this message with its own result.
                                    message = "REG create " + hive + "-" + key;
                                    try
                                    {
                                        RegistryKey neededKey = rootKey.CreateSubKey(key);
                                        ret = GetRegistryValue(value, kind, out data, neededKey, out message);
                                    }
                                    catch (Exception exception)
                                    {
                                        message = "REG can not create key:" + key + ";" + exception.Message;
                                    }
                                }
                                else
                                {
                                    // Other hives are left unchanged, and the method returns false
                                    // with this message.
                                    message = "REG missing " + hive + "-" + key + ":" + value;
                                }
                            }
                            else
                            {
                                ret = GetRegistryValue(value, kind, out data, registryKey, out message);
                            }
                        }
                    }
                    else
                    {
                        message = "REG can not open hive!";
                    }
                }

                return ret;
            }
            catch (Exception exception)
            {
                message = "REG Key=" + key + ";V=" + value + ";" + exception.Message;
                // throw; rethrows the same exception with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Writes one value with the given kind, creating the subkey in any hive when it is
        /// missing; null data is rejected before the registry is touched. Registry.SetValue is
        /// given the key's full name, starting with the hive root, and opens that key itself for
        /// writing. The key from OpenSubKey(key) is opened read-only, so it serves only to test
        /// existence and supply the name.
        /// </summary>
        public static void SetRegistryEntry<T>(RegistryHive hive, string key, string value, RegistryValueKind kind, T data, out string message)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (data == null)
            {
                message = "SetRegistryEntry: " + key + ":" + value + ": data is null!";
                throw new ArgumentNullException("data");
            }

            try
            {
                message = string.Empty;
                using (RegistryKey rootKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
                {
                    if (rootKey != null)
                    {
                        using (RegistryKey registryKey = rootKey.OpenSubKey(key))
                        {
                            if (registryKey == null)
                            {
                                message = "SetRegistryEntry: create " + key + " in " + hive;
                                try
                                {
                                    RegistryKey neededKey = rootKey.CreateSubKey(key);
                                    // When the key is newly created, the value is written with
                                    // the requested kind.
                                    Registry.SetValue(neededKey.Name, value, data, kind);
                                }
                                catch (Exception exception)
                                {
                                    // A failed create is reported only in message; the method does
                                    // not throw in this case.
                                    message = "SetRegistryEntry: can not create key:" + key + " in " + hive + Environment.NewLine + exception;
                                }
                            }
                            else
                            {
                                Registry.SetValue(registryKey.Name, value, data, kind);
                            }
                        }
                    }
                    else
                    {
                        message = "SetRegistryEntry: can not open hive " + hive;
                    }
                }
            }
            catch (Exception exception)
            {
                message = "SetRegistryEntry: " + key + ":" + value + Environment.NewLine + exception;
                throw;
            }
        }
        
        /// <summary>
        /// Reads one value from an already opened key; GetValue with a null default returns null
        /// for a missing value, which is reported as "does not exist". The stored kind must equal
        /// the requested kind exactly: asking for String when a DWord is stored returns false with
        /// a message naming DWord. A matching value is converted to T, so a stored DWord 5 read as
        /// long gives 5. Any exception, including a failed conversion, yields false and default(T).
        /// </summary>
        private static bool GetRegistryValue<T>(string value, RegistryValueKind kind, out T data, RegistryKey registryKey, out string message)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            message = string.Empty;
            try
            {
                object storedValue = registryKey.GetValue(value, null);
                if (storedValue == null)
                {
                    // PadRight(24) pads the value name to 24 characters so that messages line up.
                    message = "GetRegistryValue:" + value.PadRight(24) + " does not exist!";
                    data = default(T);
                    return false;
                }

                RegistryValueKind storedKind = registryKey.GetValueKind(value);
                if (storedKind == kind)
                {
                    data = (T)Convert.ChangeType(storedValue, typeof(T), CultureInfo.InvariantCulture);
                    return true;
                }

                message = "GetRegistryValue-Kind:" + storedKind + ";V=" + value;
                data = default(T);
                return false;
            }
            catch (Exception exception)
            {
                message = "GetRegistryValue:" + value.PadRight(24) + exception;
                data = default(T);
                return false;
            }
        }
    }
}
