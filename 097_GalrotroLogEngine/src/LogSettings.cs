/*
 * Reads the optional "LogSettings" configuration section once, when the class is first used, and
 * exposes the maximum log file size through LogfileSize. The MaxLogfileSize attribute defaults to
 * 10 MB, and its validator limits it to the range 1 MB to 1 GB. Without the section, the default
 * is used.
 */
namespace Galrotro.LogEngine
{
    using System.Configuration;

    internal sealed class LogSettings : ConfigurationSection
    {
        #region Constants

        private const long MinSize = 1 * 1000 * 1000; // 1MB

        private const long DefaultSize = 10 * MinSize; // 10 MB

        private const long MaxSize = 1000 * MinSize; // 1GB

        #endregion

        #region Fields

        internal static long LogfileSize
        {
            get
            {
                return maxLogfileSize;
            }
        }

        /// <summary>
        /// Evaluated once during type initialization, so the size stays fixed for the rest of the
        /// process.
        /// </summary>
        private static readonly long maxLogfileSize = MaxSettings();

        [ConfigurationProperty("MaxLogfileSize", DefaultValue = DefaultSize, IsRequired = false)]
        [LongValidator(MinValue = MinSize, MaxValue = MaxSize)]
        public long MaxLogfileSize
        {
            get
            {
                return (long)this["MaxLogfileSize"];
            }
        }

        #endregion

        private static long MaxSettings()
        {
            long maxLogfileSize = DefaultSize;
            LogSettings logSettings = ConfigurationManager.GetSection("LogSettings") as LogSettings;
            if (logSettings != null)
            {
                maxLogfileSize = logSettings.MaxLogfileSize;
            }

            // A value below MinSize falls back to DefaultSize, not to MinSize.
            if (maxLogfileSize < MinSize)
            {
                maxLogfileSize = DefaultSize;
            }

            return maxLogfileSize;
        }
    }
}
