/*
 * Reads machine and process details through WMI (System.Management): the interactive user's domain
 * and name, the owner of a given process, and the computer's manufacturer. Each method enumerates
 * every instance of one WMI class and fills its out parameters from the first instance it accepts.
 * The bool result reports success, and any exception while reading an instance yields false.
 * Domain and user names come back upper-cased.
 */
using System;
using System.Management;

namespace Galrotro.NtServiceCore
{
    internal static class WmiHandler
    {
        internal static bool GetLoggedOnUser(out string domain, out string user)
        {
            domain = null;
            user = null;

            ManagementClass cs = new ManagementClass("Win32_ComputerSystem");
            ManagementObjectCollection instances = cs.GetInstances();

            // Only a single Win32_ComputerSystem instance is accepted; zero or several return
            // false before the loop runs.
            if (instances.Count != 1)
                return false;

            foreach (ManagementObject o in instances)
            {
                try
                {
                    string temp = ((string)o[@"UserName"]).ToUpper();
                    string[] parts = temp.Split('\\');

                    // A value with no backslash, or with more than one, fails here.
                    if (parts.Length != 2)
                        return false;

                    domain = parts[0];
                    user = parts[1];

                    return true;
                }
                catch
                {
                    return false;
                }   
            }

            return false;
        }

        internal static bool GetProcessOwner(uint processId, string processName, out string domain, out string user)
        {   
            domain = null;
            user = null;

            ManagementClass cs = new ManagementClass(@"Win32_Process");
            ManagementObjectCollection instances = cs.GetInstances();

            foreach (ManagementObject o in instances)
            {
                try
                {
                    uint tempId = (uint)o[@"ProcessId"];
                    if (tempId != processId)
                        continue;

                    string tempName = (string)o[@"Name"];
                    // This is a case-insensitive prefix match, so "svchost.exe" passes for
                    // "svchost". A mismatch on the matching id ends the search with false rather
                    // than continuing.
                    if (!tempName.StartsWith(processName, StringComparison.OrdinalIgnoreCase))
                        return false;

                    ManagementBaseObject outParams = o.InvokeMethod(@"GetOwner", null, null);
                    // GetOwner returns its results in an out-parameters object, and any
                    // ReturnValue other than 0 returns false.
                    uint ret = (uint)outParams["ReturnValue"];
                    if (ret != 0)
                        return false;

                    domain = ((string)outParams[@"Domain"]).ToUpper();
                    user = ((string)outParams[@"User"]).ToUpper();

                    return true;
                }
                catch
                {
                    return false;
                }
            }

            // Reached when no process has the requested id.
            return false;
        }

        internal static bool GetManufacturer(out string manufacturer)
        {
            manufacturer = null;

            ManagementClass cs = new ManagementClass("Win32_ComputerSystem");
            ManagementObjectCollection instances = cs.GetInstances();

            if (instances.Count != 1)
                return false;

            foreach (ManagementObject o in instances)
            {
                try
                {
                    // A null Manufacturer still casts, so true can come back with a null value.
                    manufacturer = (string)o[@"Manufacturer"];

                    return true;
                }
                catch
                {
                    return false;
                }   
            }

            return false;
        }
    }
}
