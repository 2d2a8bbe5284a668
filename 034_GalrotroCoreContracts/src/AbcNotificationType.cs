namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Connection decision notification types
    /// </summary>
    public enum AbcNotificationType
    {
        /// <summary>
        /// Unkonwn type, should generate a warning
        /// </summary>
        Unknown,
        /// <summary>
        /// Indicates abc is considering new connections
        /// </summary>
        Connect,
        /// <summary>
        /// Indicates abc is considering removal of connections
        /// </summary>
        Disconnect,
        /// <summary>
        /// Indicates abc is considering a switching operation between
        /// different type connections
        /// </summary>
        Switch,
        /// <summary>
        /// Indicates abc is considering a switching operation between
        /// the same type of connection
        /// </summary>
        SwitchSeamless,
    }
}
