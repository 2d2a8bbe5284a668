using System;
using System.Linq;
using Microsoft.Win32;

namespace RegistryAccess
{
    /// <summary>
    /// Provides methods for writing and deleting values in the registry.
    /// </summary>
	public static class RegistryWriter
	{
        #region Public methods
        #region Direct writing methods

        /// <summary>
        /// Writes to current user the registry key.
        /// </summary>
        /// <param name="subKeyName">Name of the sub key.</param>
        /// <param name="valueName">Name of the value.</param>
        /// <param name="data">The data.</param>
		public static void WriteCurrentUserRegKey(string subKeyName,
			string valueName, object data) 
		{
			RegistryKey rkBase = Registry.CurrentUser;
			// CreateSubKey opens the key if it exists and creates the full path otherwise, so
			// writing never fails for a missing subkey.
			RegistryKey rk = rkBase.CreateSubKey(subKeyName);
			// Values are stored under the exact name given, with no upper-casing.
			rk.SetValue(valueName, data);			
		}

        /// <summary>
        /// Deletes from current user the registry key.
        /// </summary>
        /// <param name="subKeyName">Name of the sub key.</param>
        /// <param name="ValueName">Name of the value.</param>
		public static void DeleteCurrentUserRegKey(string subKeyName,
			string ValueName) 
		{
            try
            {
                RegistryKey rkBase = Registry.CurrentUser;
                // CreateSubKey here creates the subkey when absent, so a delete can leave an empty
                // key behind.
                RegistryKey rk = rkBase.CreateSubKey(subKeyName);
                // Throws when the value is absent; the empty catch makes deleting a missing value
                // a silent no-op.
                rk.DeleteValue(ValueName);
            }
            catch (Exception)
            {
            }
		}
        #endregion
        #endregion
	}
}
