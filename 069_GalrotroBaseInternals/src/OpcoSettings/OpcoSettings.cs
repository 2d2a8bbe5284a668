/*
 * Groups profile settings. The conflict manager type is read from
 * Galrotro.DataAccessor.OpcoSettings.Profile on every access. The LAN and WLAN views are created
 * once in the constructor and handed out as the same instances on every access.
 */
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;

namespace Galrotro.Base.Internals.OpcoSettings
{
    internal class OpcoSettings : IL0OpcoSettings 
    {
        private static readonly Logger logger =
            LoggerProvider.GetKnownLogger(KnownLoggerType.Internals);

        public L0ConflictManagerType ConflictManagerType
        {
            get
            {
                return Galrotro.DataAccessor.OpcoSettings.Profile.ConflictManagerType;
            }
        }

        public IL0OpcoSettingsForLan Lan { get; private set; }

        public IL0OpcoSettingsForWlan Wlan { get; private set; }

        internal OpcoSettings()
        {
            Lan = new OpcoSettingsForLan();
            Wlan = new OpcoSettingsForWlan();

            logger.Log(TraceLevel.Info, "module created");
        }
    }
}
