/*
 * Form base that holds the SMS number and message template used for purchases, loaded from the
 * current user's registry key. LoadRegistryValues also fills the static Plugin.Parameter and
 * Plugin.ConnectionName from a caller-chosen value name, and it logs any failure instead of
 * throwing it.
 */
using System;
using System.Windows.Forms;
using Galrotro.API;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace ManualPlugin
{
    public class CommonDataBundle : VFGForm
    {
        private static Type _type = typeof(CommonDataBundle);

        /// <summary>
        /// "++" and the empty message stay in place until LoadRegistryValues replaces them through
        /// its out arguments.
        /// </summary>
        private string _number = "++";
        private string _message = string.Empty;
        public string Number { get { return _number; } set { _number = value; } }
        public string Message { get { return _message; } set { _message = value; } }

        public void LoadRegistryValues(string regConnection)
        {
            Tracer tracer = new Tracer(_type.Name);
            try
            {
                RegistryHandler.GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser,
                                                 CommonStrings.RegistryKeyCurrentUser,
                                                 CommonStrings.RegistrySMS,
                                                 Microsoft.Win32.RegistryValueKind.String,
                                                 out _number,
                                                 out _message);
                // regConnection is the registry value name. If the first read throws, the catch
                // logs it and this second read never runs.
                RegistryHandler.GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser,
                                                 CommonStrings.RegistryKeyCurrentUser,
                                                 regConnection,
                                                 Microsoft.Win32.RegistryValueKind.Unknown,
                                                 out Plugin.Parameter,
                                                 out Plugin.ConnectionName);

            }
            catch (Exception ex)
            {
                tracer.WriteErrorLine(ex);
            }
            finally
            {
                tracer.Dispose();
            }
        }
    }
}
