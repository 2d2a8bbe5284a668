namespace Galrotro.Jalnetia.Quickstartsdk
{
    using Galrotro.Jalnetia.Contracts;

    using CommonObjects.Level2;
    using global::Quickstartsdk.Level2;

    /// <summary>
    /// Entry of the Quickstart SDK, found by the host through reflection: it builds the shared
    /// JALNETIA objects (CommonObjects) and the Quickstart handling behind them once per process.
    /// </summary>
    public static class JalnetiaManager
    {
        private static readonly object sdkSpecificLock = new object();

        private static SdkSpecific sdkSpecific = null;

        /// <summary>
        /// Gets the manager of this JALNETIA component. The key is checked and the logger and tick
        /// provider are taken on the first call; later calls return the same manager.
        /// </summary>
        /// <param name="key">The licence key of the host.</param>
        /// <param name="logger">Logger for the component and its Win32 helper.</param>
        /// <param name="tickProvider">Provider of ticks.</param>
        /// <returns>The manager.</returns>
        public static IJalnetiaManager GetInstance(string key, IJalnetiaLogger logger, IJalnetiaTickProvider tickProvider)
        {
            IndependentInterfaces independentInterfaces = Factory.GetIndependentInterfaces(key, logger, tickProvider);

            lock (sdkSpecificLock)
            {
                if (sdkSpecific == null)
                {
                    // The helper logs from the start (its message pump logs when created).
                    QuickstartsdkWin32Helper.Win32HelperLogger.SetLogger(new QuickstartsdkWin32HelperLogger(logger));
                    sdkSpecific = new SdkSpecific(independentInterfaces.SdkHandling);
                }
            }

            return independentInterfaces.JalnetiaManager;
        }
    }
}
