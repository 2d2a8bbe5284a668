using System;
using System.Management;

namespace Galrotro.NtService.Core
{
    /// <summary>
    /// Some WMI queries that can be reused.
    /// </summary>
    internal static class WmiHandler
    {
        /// <summary>
        /// Get the currently interactively logged on user, if suceeded.
        /// To get the user logged on as service, please see <see cref="GetProcessOwner"/>.
        /// </summary>
        /// <param name="domain">If non-null on exit, this is the domain part of the <paramref name="user"/>.</param>
        /// <param name="user">If non-null on exit, this is the username that's logged on.</param>
        /// <returns>True on success.</returns>
        internal static bool GetLoggedOnUser(out string domain, out string user)
        {
            domain = null;
            user = null;
            // Out values start as null so every early false return leaves both unset.
            ManagementClass mc = new ManagementClass("Win32_ComputerSystem");
            ManagementObjectCollection moc = mc.GetInstances();
            // Win32_ComputerSystem describes this one machine; any count other than one is treated
            // as failure rather than picking an instance.
            if (moc.Count != 1)
                return false;

            foreach (ManagementObject mo in moc)
            {
                try
                {
                    // UserName is null when no one is logged on interactively; the cast then
                    // ToUpper throws and the catch turns that into false. Upper case lets callers
                    // compare names with ordinal equality.
                    var s = ((string)mo["UserName"]).ToUpper();
                    // Expected form is DOMAIN\USER, e.g. "CORP\ALICE" gives domain "CORP" and user
                    // "ALICE"; a name without exactly one backslash is rejected.
                    string[] parts = s.Split('\\');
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

        /// <summary>
        /// Get the owner of the given process.
        /// </summary>
        /// <param name="processId"></param>
        /// <param name="processName"></param>
        /// <param name="domain">If non-null on exit, this is the domain part of the <paramref name="user"/>.</param>
        /// <param name="user">If non-null on exit, this is the username that's logged on.</param>
        /// <returns>True on success.</returns>
        internal static bool GetProcessOwner(uint processId, string processName, out string domain, out string user)
        {
            domain = null;
            user = null;
            ManagementClass mc = new ManagementClass("Win32_Process");
            ManagementObjectCollection moc = mc.GetInstances();

            foreach (ManagementObject mo in moc)
            {
                try
                {
                    // Instances are scanned in full because only the id is known; a cast failure
                    // on any instance ends the whole search with false.
                    var procId = (uint)mo["ProcessId"];
                    if (procId != processId)
                        continue;   //Process id not found, check next

                    var s = (string)mo["Name"];
                    // Prefix match, so a name given without ".exe" still matches, e.g. "svc"
                    // matches "svc.exe". A matching id with another name means the id now belongs
                    // to a different process.
                    if (!s.StartsWith(processName, StringComparison.OrdinalIgnoreCase))
                        return false;   //Process name found, but not the expected name

                    var output = mo.InvokeMethod("GetOwner", null, null);
                    // GetOwner reports failure through ReturnValue instead of throwing; any
                    // non-zero value means Domain and User are not usable.
                    var result = (uint)output["ReturnValue"];
                    if (result != 0)
                        return false;   //WMI call failed

                    // Upper-cased to match the form returned by GetLoggedOnUser.
                    domain = ((string)output["Domain"]).ToUpper();
                    user = ((string)output["User"]).ToUpper();
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            return false;   //Process not found
        }

        /// <summary>
        /// Get the manufacturer of the device.
        /// </summary>
        /// <param name="manufacturer">If non-null on exit, this is the result of the query.</param>
        /// <returns>True on success.</returns>
        internal static bool GetManufacturer(out string manufacturer)
        {
            manufacturer = null;
            ManagementClass mc = new ManagementClass("Win32_ComputerSystem");
            ManagementObjectCollection moc = mc.GetInstances();
            if (moc.Count != 1)
                return false;

            foreach (ManagementObject mo in moc)
            {
                try
                {
                    // The value is returned as read, not upper-cased, and may itself be null while
                    // still returning true.
                    manufacturer = (string)mo["Manufacturer"];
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
