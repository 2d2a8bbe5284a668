using System;
using System.Linq;
using Microsoft.Win32;

namespace RegistryAccess
{
    /// <summary>
    /// Provides methods for reading values from the registry.
    /// </summary>
	public static class RegistryReader
	{
        #region Public methods
        #region Read from current user
        /// <summary>
        /// Reads the current user registry key.
        /// </summary>
        /// <param name="subKeyName">Name of the sub key.</param>
        /// <param name="KeyName">Name of the key.</param>
        /// <returns>The value as a string, or an empty string if it cannot be read.</returns>
        public static string ReadCurrentUserRegKey(string subKeyName, string KeyName) 
		{ 
			return ReadRegKey(Registry.CurrentUser, subKeyName, KeyName); 
		}
        #endregion
        #region Read from local machine
        /// <summary>
        /// Reads the local machine registry key.
        /// </summary>
        /// <param name="subKeyName">Name of the sub key.</param>
        /// <param name="KeyName">Name of the key.</param>
        /// <returns>The value as a string, or an empty string if it cannot be read.</returns>
        public static string ReadLocalMachineRegKey(string subKeyName, string KeyName)
		{ 
			return ReadRegKey(Registry.LocalMachine, subKeyName, KeyName); 
		}
        #endregion
        #endregion
        #region Private methods
        /// <summary>
        /// Reads the reg key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="subKeyName">Name of the sub key.</param>
        /// <param name="keyName">Name of the key.</param>
        /// <returns>The value as a string, or an empty string if it cannot be read.</returns>
        private static string ReadRegKey(RegistryKey key, string subKeyName, string keyName)
		{
			RegistryKey rk = key;
			try 
			{
				// Opens read-only; a missing subkey gives null rather than an exception, so it is
				// checked separately.
				RegistryKey sk = rk.OpenSubKey(subKeyName);
				if (sk == null)
				{
					return string.Empty;
				}
				
				// The value is looked up under the name given, as RegistryWriter stores it (Windows
				// ignores the case of value names; Mono's registry does not). A missing value makes
				// GetValue return null and ToString throw, which the catch turns into an empty string.
				string regKeyValue = sk.GetValue(keyName).ToString();
				// Close is reached only on success; the early returns and the catch path leave sk
				// unclosed.
				sk.Close();							
				return regKeyValue;
			}
			catch (Exception)
			{
				return String.Empty;
			}		
		}
        #endregion
    }
}
