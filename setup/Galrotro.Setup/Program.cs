// The install step that the missing installer would do. The build lays the setup folder out in out/
// (Bin/, Opco/, Templates/ from the parts' setup/ folders); this program, run from that folder, writes
// the registry values that the product reads at its start (HKLM SOFTWARE\Galrotro\MISALIA and
// SOFTWARE\Galrotro\Common) and creates the common data folder (%ProgramData%\Galrotro). Under Mono the
// registry is Mono's file store (HKLM in /etc/mono/registry, HKCU in ~/.mono/registry).
//
//     mono out/Galrotro.Setup.exe [name=value ...]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

namespace Galrotro.Setup
{
    /// <summary>
    /// Registers the setup folder the way the installer would.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Key of the product's machine values (RegistryData.Where.MisaliaGlobal).
        /// </summary>
        public const string MisaliaKey = @"SOFTWARE\Galrotro\MISALIA";

        /// <summary>
        /// Key of the values shared by the Galrotro products (RegistryData.Where.Common).
        /// </summary>
        public const string CommonKey = @"SOFTWARE\Galrotro\Common";

        /// <summary>
        /// Key of the installed features (RegistryData.Where.InstalledFeatures).
        /// </summary>
        public const string InstalledFeaturesKey = @"SOFTWARE\Galrotro\Common\Installed Features";

        /// <summary>
        /// PLMN of the operator shipped in Opco\ ("00101 Test\00101.XML").
        /// </summary>
        public const string DefaultPlmn = "00101";

        /// <summary>
        /// Country of the shipped operator (the second half of its folder name).
        /// </summary>
        public const string DefaultCountry = "Test";

        /// <summary>
        /// Language of the shipped Bin\ files: LCID 2057 (en-GB), written as the installer writes it.
        /// </summary>
        public const string DefaultLanguage = "0x0809";

        /// <summary>
        /// Values the product reads from the Common key, and from its Installed Features key; every
        /// other value belongs to the MISALIA key.
        /// </summary>
        private static readonly string[] CommonValues = { "VF_PLMN", "VF_LANG", "VF_OEMID", "VF_VENDID" };
        private static readonly string[] FeatureValues = { "SMS" };

        /// <summary>
        /// Installs for the folder the program runs from; each argument name=value sets or overrides
        /// one value.
        /// </summary>
        public static int Main(string[] args)
        {
            var values = new Dictionary<string, string>();
            foreach (string arg in args)
            {
                int eq = arg.IndexOf('=');
                if (eq <= 0)
                {
                    Console.Error.WriteLine("usage: Galrotro.Setup.exe [name=value ...]");
                    return 2;
                }

                values[arg.Substring(0, eq)] = arg.Substring(eq + 1);
            }

            try
            {
                foreach (KeyValuePair<string, string> value in Install(AppDomain.CurrentDomain.BaseDirectory, values))
                {
                    Console.WriteLine("HKEY_LOCAL_MACHINE\\" + KeyOf(value.Key) + ": " + value.Key + "=" + value.Value);
                }

                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Galrotro.Setup: " + e.Message);
                return 1;
            }
        }

        /// <summary>
        /// Writes the installer's registry values for setupDirectory, the defaults overridden by
        /// values, and creates the common data folder.
        /// </summary>
        /// <param name="setupDirectory">the setup folder (holding Bin\, Opco\, Templates\)</param>
        /// <param name="values">values to set or override, by value name; may be null</param>
        /// <returns>the values written, by value name</returns>
        public static IDictionary<string, string> Install(string setupDirectory, IDictionary<string, string> values)
        {
            if (string.IsNullOrEmpty(setupDirectory))
            {
                throw new ArgumentNullException("setupDirectory");
            }

            string setup = Path.GetFullPath(setupDirectory);
            if (!setup.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                setup += Path.DirectorySeparatorChar;
            }

            var written = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { "SetupDirectory", setup },
                { "DriverDirectory", setup + "Driver" + Path.DirectorySeparatorChar },
                { "BuildVersion", "10.0.0.0" },
                { "VF_PROD", "MISALIA" },
                // A new time tells the product at its next start that it was installed anew.
                { "InstallDateTime", DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) },
                { "MaintainSettings", "false" },
                { "VF_PLMN", DefaultPlmn },
                { "VF_COUNTRY", DefaultCountry },
                { "MarketSegmentDefault", string.Empty },
                { "VF_LANG", DefaultLanguage },
                // The language is the installed one (VF_LANG), not the system's.
                { "UseDefaultLanguage", "false" },
            };
            if (values != null)
            {
                foreach (KeyValuePair<string, string> value in values)
                {
                    written[value.Key] = value.Value;
                }
            }

            foreach (KeyValuePair<string, string> value in written)
            {
                Registry.SetValue("HKEY_LOCAL_MACHINE\\" + KeyOf(value.Key), value.Key, value.Value, RegistryValueKind.String);
            }

            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Galrotro"));
            return written;
        }

        /// <summary>
        /// The key under HKLM where the product reads the value of that name.
        /// </summary>
        public static string KeyOf(string name)
        {
            if (Array.IndexOf(CommonValues, name) >= 0)
            {
                return CommonKey;
            }

            if (Array.IndexOf(FeatureValues, name) >= 0)
            {
                return InstalledFeaturesKey;
            }

            return MisaliaKey;
        }
    }
}
