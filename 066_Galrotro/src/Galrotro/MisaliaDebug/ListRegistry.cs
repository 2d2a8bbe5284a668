/*
 * Writes a plain-text dump of fixed registry keys under HKLM and HKCU to the program log, listing
 * each value and every nested subkey, indented by depth. ListRegistryTree fills one StringBuilder
 * through the recursive ListRegistryEntries and logs it in a single call. An error in one key goes
 * to the error log, and the walk carries on with that key's siblings.
 */
using System;
using System.Text;
using Microsoft.Win32;

namespace Galrotro.MisaliaDebug
{
    class ListRegistry
    {
        internal static void ListRegistryTree()
        {
            try
            {
                StringBuilder sb = new StringBuilder(1024);
                sb.AppendLine("--------------------------------------------------");
                sb.AppendLine("HKLM");
                ListRegistryEntries(sb, 2, Registry.LocalMachine, "Software\\Galrotro\\Common");
                ListRegistryEntries(sb, 2, Registry.LocalMachine, "Software\\Galrotro\\MISALIA");
                ListRegistryEntries(sb, 2, Registry.LocalMachine, "Software\\Galrotro\\QUALALIA");
                sb.AppendLine(" ");
                sb.AppendLine("HKCU");
                ListRegistryEntries(sb, 2, Registry.CurrentUser, "Software\\Galrotro\\MISALIA");

                sb.AppendLine("---------------------------------------------------------------------------");
                LOG(sb.ToString());
            }
            catch (Exception)
            {
            }
        }
        static void ListRegistryEntries(StringBuilder sb, int indent, RegistryKey rKey, string subKeyName)
        {
            try
            {
                // The key name is written before the key is opened, so it still appears when
                // opening or reading fails.
                sb.Append("".PadLeft(indent)).AppendLine(subKeyName);
                // The second argument false opens the key read-only.
                using (RegistryKey rK = rKey.OpenSubKey(subKeyName, false))
                {
                    // Values and child keys print two columns deeper than their parent's name.
                    indent += 2;
                    string[] names = rK.GetValueNames();
                    foreach (string name in names)
                    {
                        sb.Append("".PadLeft(indent));
                        // Padding the name to 32 minus indent puts every value at the same column;
                        // with indent 4, names pad to 28 characters, so values start after column
                        // 32.
                        sb.AppendFormat("{0}: {1}", name.PadRight(32 - indent), rK.GetValue(name).ToString());
                        sb.AppendLine();
                    }
                    names = rK.GetSubKeyNames();
                    foreach (string name in names)
                    {
                        ListRegistryEntries(sb, indent, rK, name);
                    }
                }
            }
            catch (Exception ex)
            {
                ERR("ListRegistry.ListRegistryEntries: name \"" + subKeyName + "\" Exception " + ex.Message);
            }
        }

        private static void LOG(string s)
        {
            Program.LOG(s);
        }

        private static void ERR(string s)
        {
            Program.ERR(s);
        }
    }
}
