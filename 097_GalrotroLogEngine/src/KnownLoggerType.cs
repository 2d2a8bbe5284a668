namespace Galrotro.LogEngine
{
    /// <summary>
    /// Names of known loggers.
    /// </summary>
    public enum KnownLoggerType
    {
        /// <summary>
        /// Later members take successive values, so inserting one renumbers those after it.
        /// </summary>
        GenericLogger = 0,
        BaseLogger,
        DeviceAccessLogger,
        CoreLogger,
        GuiLogger,
        ControlLogger,
        JalnetiaLogger
    }
}
