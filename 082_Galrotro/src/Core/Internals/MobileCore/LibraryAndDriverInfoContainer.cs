/*
 * Builds, once at construction, a table of installed library and driver versions read from
 * registry locations that the device lookup table names. It then turns each version entry whose
 * key begins with "Library" into a descriptor for a Jalnetia assembly found in the bin directory.
 * Both maps are filled only by the constructor and are only read afterwards. For a given device,
 * its support options are checked in order against these maps. The first option whose library is
 * loaded and whose preconditions all pass supplies the descriptor that callers receive.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;

using Microsoft.Win32;

using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.MobileCore
{
    internal class LibraryAndDriverInfoContainer
    {
        /// <summary>
        /// Filled with the SDK name to form the assembly namespace and, with ".dll" appended, its
        /// file name.
        /// </summary>
        private const string JalnetiaNamespaceTemplate = "Galrotro.Jalnetia.{0}";

        private const string QuickstartsdkName = "Quickstartsdk";

        private readonly MobileCore parent;

        private readonly Logger logger;

        /// <summary>
        /// Maps a definition name from the lookup table to the version read from the registry, and
        /// a later entry with the same name overwrites an earlier one. Keys beginning with
        /// "Library" also drive library discovery.
        /// </summary>
        private readonly Dictionary<string, Version> versionDefinitions = new Dictionary<string, Version>(9);

        /// <summary>
        /// Keyed by SDK name, which is the version key without its "Library" prefix. It holds only
        /// SDKs whose assembly file existed at construction.
        /// </summary>
        private readonly Dictionary<string, JalnetiaLibraryInfo> jalnetiaLibraries = new Dictionary<string, JalnetiaLibraryInfo>();

        /// <summary>
        /// Reports only whether at least one Jalnetia library was found and changes no state.
        /// </summary>
        internal bool ConfigureLoadedLibraries()
        {
            return jalnetiaLibraries.Count > 0;
        }

        private void ExtractVersionDefinitions()
        {
            var definitions = new List<IL0DeviceLookupTableVersionDefinition>();
            // The lookup table fills the list. Only entries that are registry values are used, and
            // all others are skipped.
            parent.deviceLookupTable.GetLibraryAndDriverVersionDefinitions(definitions);

            foreach (var definition in definitions)
            {
                var registryDefinition = definition as IL0DeviceLookupTableRegistryValue;
                if (registryDefinition != null)
                {
                    // Each definition has its own try, so a failure such as an unparseable version
                    // is logged and the loop moves on to the next definition.
                    try
                    {
                        var key = registryDefinition.Name;
                        var value = registryDefinition.Content;
                        if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
                        {
                            continue;
                        }

                        // Content must be exactly "key path:value name". For example,
                        // "HKLM\Software\X:Ver" splits into the path "HKLM\Software\X" and the
                        // value name "Ver". Content containing a further colon splits into three
                        // parts and is skipped.
                        var valueItems = value.Split(':');
                        if (valueItems.Length != 2)
                        {
                            continue;
                        }

                        var regValueName = valueItems[1];
                        if (string.IsNullOrEmpty(regValueName))
                        {
                            continue;
                        }

                        RegistryKey hkeyRoot = null;
                        var regKeyName = valueItems[0];
                        // Only HKLM paths are read. The five characters "HKLM\" are removed to get
                        // the subkey path relative to LocalMachine.
                        if (regKeyName.StartsWith("HKLM\\", StringComparison.Ordinal))
                        {
                            hkeyRoot = Registry.LocalMachine;
                            regKeyName = regKeyName.Remove(0, 5);
                        }
                        else
                        {
                            continue;
                        }

                        var text = string.Empty;
                        using (var key2 = hkeyRoot.OpenSubKey(regKeyName))
                        {
                            if (key2 == null)
                            {
                                continue;
                            }
                            // A registry value that is not a string becomes null here and is
                            // skipped below.
                            text = key2.GetValue(regValueName) as string;
                        }

                        if (string.IsNullOrEmpty(text))
                        {
                            continue;
                        }

                        // Version parsing throws on text such as "1" or "abc". The catch below
                        // logs the exception, and no entry is stored.
                        var version = new Version(text);
                        versionDefinitions[key] = version;
                    }
                    catch (Exception exception)
                    {
                        logger.Log(TraceLevel.Error, exception);
                    }
                }
            }
        }

        /// <summary>
        /// Must run after ExtractVersionDefinitions, because it only walks versions already read.
        /// An SDK whose assembly file is not on disk is logged and left out.
        /// </summary>
        private void ExtractJalnetiaLibraries()
        {
            IFileSystemData fileSystem = parent.environment.FileSystem;
            var binDirectory = fileSystem.BinDirectory;
            foreach (var item in versionDefinitions)
            {
                var key = item.Key;
                if (key.StartsWith("Library", StringComparison.Ordinal))
                {
                    // Drops the seven-character "Library" prefix. For example, "LibraryFoo" gives
                    // SDK name "Foo" and file "Galrotro.Jalnetia.Foo.dll" in the bin directory. A bare
                    // "Library" key gives an empty name and is ignored.
                    var jalnetiaSdkName = key.Substring(7);
                    if (!string.IsNullOrEmpty(jalnetiaSdkName))
                    {
                        var jalnetiaNamespace = string.Format(CultureInfo.InvariantCulture, JalnetiaNamespaceTemplate, jalnetiaSdkName);
                        var jalnetiaLibraryName = jalnetiaNamespace + ".dll";
                        var jalnetiaLibraryPath = Path.Combine(binDirectory, jalnetiaLibraryName);
                        if (!File.Exists(jalnetiaLibraryPath))
                        {
                            logger.Log(TraceLevel.Error, "File {0} is missing, although JALNETIA SDK {1} is installed.", jalnetiaLibraryPath, jalnetiaSdkName);
                            continue;
                        }

                        var jalnetiaSdkVersion = item.Value.ToString();
                        // The comparison is case-sensitive, so only the exact name "Quickstartsdk"
                        // is flagged.
                        var isQuickstartsdk = jalnetiaSdkName.Equals(QuickstartsdkName);
                        var jalnetiaLibraryInfo = new JalnetiaLibraryInfo(jalnetiaSdkName, jalnetiaSdkVersion, jalnetiaNamespace, jalnetiaLibraryPath, isQuickstartsdk);
                        jalnetiaLibraries[jalnetiaSdkName] = jalnetiaLibraryInfo;
                        logger.Log(TraceLevel.Info, "We have added JALNETIA SDK {0} ({1}) to the list of SDKs.", jalnetiaSdkName, jalnetiaSdkVersion);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no support option of the device qualifies.
        /// </summary>
        internal JalnetiaLibraryInfo GetProviderLibraryInfo(IL0DeviceInfo deviceInfo, bool isMbnDevice)
        {
            var name = GetProviderLibraryName(deviceInfo, isMbnDevice);
            return this.GetLibraryInfo(name);
        }

        /// <summary>
        /// Support options are tried in the order the device info returns them. The first option
        /// whose library is loaded and whose preconditions all pass wins, and null is returned when
        /// none does.
        /// </summary>
        private string GetProviderLibraryName(IL0DeviceInfo deviceInfo, bool isMbnDevice)
        {
            var supportOptions = new List<IL0DeviceSupportOption>();
            deviceInfo.GetSupportOptions(supportOptions);
            var preconditions = new List<IL0DeviceSupportOptionPrecondition>();
            foreach (var supportOption in supportOptions)
            {
                if (supportOption == null)
                {
                    continue;
                }

                var libraryName = supportOption.LibraryName;
                if (string.IsNullOrEmpty(libraryName) || !jalnetiaLibraries.ContainsKey(libraryName))
                {
                    continue;
                }

                supportOption.GetPreconditions(preconditions);
                // Set to true as soon as one precondition fails or is of an unrecognised kind.
                // That rejects this option, and the loop moves to the next one.
                var isProviderForDevice = false;
                foreach (var precondition in preconditions)
                {
                    if (precondition == null)
                    {
                        continue;
                    }

                    var maximalVersion = precondition as IL0DeviceSupportOptionMaximalVersion;
                    if (maximalVersion != null)
                    {
                        var checkResult = this.CheckMaximalVersion(maximalVersion);
                        if (checkResult)
                        {
                            continue;
                        }

                        isProviderForDevice = true;
                        break;
                    }

                    var isMbn = precondition as IL0DeviceSupportOptionMbnDevice;
                    if (isMbn != null)
                    {
                        // Passes only when the precondition's MBN flag matches the device. For
                        // example, a flag of true rejects the option for a device that is not MBN.
                        var isMbnCheck = isMbn.Content;
                        if (isMbnCheck == isMbnDevice)
                        {
                            continue;
                        }

                        isProviderForDevice = true;
                        break;
                    }

                    var minimalVersion = precondition as IL0DeviceSupportOptionMinimalVersion;
                    if (minimalVersion != null)
                    {
                        var checkResult = this.CheckMinimalVersion(minimalVersion);
                        if (checkResult)
                        {
                            continue;
                        }

                        isProviderForDevice = true;
                        break;
                    }

                    var operatingSystem = precondition as IL0DeviceSupportOptionOperatingSystem;
                    if (operatingSystem != null)
                    {
                        var checkResult = this.CheckOperatingSystem(operatingSystem);
                        if (checkResult)
                        {
                            continue;
                        }

                        isProviderForDevice = true;
                        break;
                    }

                    // A precondition of any other type rejects the option.
                    isProviderForDevice = true;
                    break;
                }

                if (!isProviderForDevice)
                {
                    return libraryName;
                }
            }

            return null;
        }

        private bool CheckMaximalVersion(IL0DeviceSupportOptionMaximalVersion precondition)
        {
            return this.CheckMaximalOrMinimalVersion(precondition.Name, precondition.Content, true);
        }

        private bool CheckMinimalVersion(IL0DeviceSupportOptionMinimalVersion precondition)
        {
            return this.CheckMaximalOrMinimalVersion(precondition.Name, precondition.Content, false);
        }

        /// <summary>
        /// Returns false for every input, so any option carrying an operating-system precondition
        /// is rejected.
        /// </summary>
        private bool CheckOperatingSystem(IL0DeviceSupportOptionOperatingSystem precondition)
        {
            return false;
        }

        /// <summary>
        /// Returns true when the precondition passes. A missing name or content, or content that is
        /// not a valid version, counts as passing, while a name with no installed version counts as
        /// failing. Limits are inclusive: with a needed version of 2.0, an installed 2.1 fails a
        /// maximal check and passes a minimal one, and an installed 2.0 passes both.
        /// </summary>
        private bool CheckMaximalOrMinimalVersion(string neededName, string neededContent, bool isMaximal)
        {
            if (string.IsNullOrEmpty(neededName) || string.IsNullOrEmpty(neededContent))
            {
                return true;
            }

            Version neededVersion = null;
            try
            {
                neededVersion = new Version(neededContent);
            }
            catch
            {
                // do nothing, neededVersion is null
            }

            if (neededVersion == null)
            {
                return true;
            }

            Version deviceVersion;
            this.versionDefinitions.TryGetValue(neededName, out deviceVersion);
            if (deviceVersion == null)
            {
                return false;
            }

            if (isMaximal)
            {
                if (deviceVersion > neededVersion)
                {
                    return false;
                }

                return true;
            }

            if (deviceVersion < neededVersion)
            {
                return false;
            }

            return true;
        }

        private JalnetiaLibraryInfo GetLibraryInfo(string libraryName)
        {
            if (string.IsNullOrEmpty(libraryName))
            {
                return null;
            }

            JalnetiaLibraryInfo jalnetiaLibrary;
            // TryGetValue leaves the out value null when the name is absent, so an unknown name
            // gives null.
            this.jalnetiaLibraries.TryGetValue(libraryName, out jalnetiaLibrary);
            return jalnetiaLibrary;
        }

        internal LibraryAndDriverInfoContainer(MobileCore parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            this.parent = parent;
            // The logger is set before the extraction steps because both of them log, and parent
            // is assigned first because both read it.
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Mobile, "MOBILE");
            // Order matters here, because library discovery reads the version map filled by this
            // step.
            this.ExtractVersionDefinitions();
            this.ExtractJalnetiaLibraries();
        }
    }
}
