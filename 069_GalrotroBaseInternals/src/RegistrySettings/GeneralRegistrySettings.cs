/*
 * Reads the conflict manager type as a string from the global registry area through RegistryData
 * on every access and maps it to L0ConflictManagerType. Nothing is cached, so a registry change is
 * seen on the next read.
 */
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using Galrotro.Platform;

using RegistryDataPlatform=Galrotro.Platform.RegistryData.Where;

namespace Galrotro.Base.Internals.RegistrySettings
{
    internal class GeneralRegistrySettings : IL0GeneralRegistrySettings
    {
        private static readonly Logger logger =
            LoggerProvider.GetKnownLogger(KnownLoggerType.Internals);

        private const string StringDeactivate = "Deactivate";
        private const string StringIgnore = "Ignore";
        private const string StringNotify = "Notify";
        private const string StringNone = "None";

        public L0ConflictManagerType ConflictManagerType
        {
            get
            {
                string conflictManagerType = RegistryData.ReadMisaliaRegistry(RegistryDataPlatform.MisaliaGlobal,
                    CommonStrings.RegistryValueConflictManagerType);

                // Matching is exact and case-sensitive: "Notify" maps to Notify, while "notify" or
                // a null result falls to Unknown.
                switch(conflictManagerType)
                {
                    case StringDeactivate:
                        return L0ConflictManagerType.Deactivate;
                    case StringIgnore:
                        return L0ConflictManagerType.Ignore;
                    case StringNone:
                        return L0ConflictManagerType.None;
                    case StringNotify:
                        return L0ConflictManagerType.Notify;
                    default:
                        return L0ConflictManagerType.Unknown;
                }
            }
        }

        internal GeneralRegistrySettings()
        {
            logger.Log(TraceLevel.Info, "module created");
        }
    }
}
