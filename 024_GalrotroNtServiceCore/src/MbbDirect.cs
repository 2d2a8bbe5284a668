/*
 * Loads Galrotro.MbbManagement.dll from the application's base directory on each call and passes a
 * PIN unblock to the first type in it that implements IMbbDirect. Load failures are returned to
 * the caller as a message, with result -1 and a false return.
 */
using System;
using System.IO;
using System.Reflection;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.NtService.Core
{
    /// <summary>
    /// Contains methods which require the Galrotro.MbbManagement.dll assembly.
    /// Must derive from MarshalByRefObject to be constructed with AppDomain.CreateInstanceAndUnwrap.
    /// </summary>
    internal class MbbDirect : MarshalByRefObject
    {
        internal const string TypeFullName = "Galrotro.NtService.Core.MbbDirect";
        private const string InterfaceTypeName = "IMbbDirect";

        public bool UnblockPin(string puk, string pinNew, string deviceIdent, MbbDeviceIdentMeaning meaning, out long result, out string message)
        {
            var imd = LoadMbbDirect(out message);
            if (imd == null)
            {
                result = -1;
                return false;
            }
            result = imd.PinUnblock(puk, pinNew, deviceIdent, meaning);
            return true;
        }

        private static IMbbDirect LoadMbbDirect(out string message)
        {
            var assemblyPath = AppDomain.CurrentDomain.BaseDirectory;   //Always has ending backslash
            // A separator is added only when the base directory lacks one, so C:\svc and C:\svc\
            // both give C:\svc\Galrotro.MbbManagement.dll.
            var backSlash = assemblyPath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? string.Empty : Path.DirectorySeparatorChar.ToString();
            var path = string.Format("{0}{1}Galrotro.MbbManagement.dll", assemblyPath, backSlash);
            try
            {
                Assembly assembly = Assembly.LoadFile(path);
                Type[] types = assembly.GetTypes();
                foreach (var type in types)
                {
                    // Types are checked in GetTypes order and the first match wins; if none match,
                    // the message is "GetInterface".
                    if (type.GetInterface(InterfaceTypeName) == null)
                        continue;

                    message = null;
                    // This needs a public parameterless constructor; any failure is caught below.
                    return (IMbbDirect)Activator.CreateInstance(type);
                }
                message = "GetInterface";
                return null;
            }
            catch (Exception ex)
            {
                message = ex.ToString();
                return null;
            }
        }
    }
}
