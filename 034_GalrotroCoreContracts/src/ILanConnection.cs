namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// This interface describes the lan connection.
    /// </summary>
    [System.CLSCompliant(false)]
    public interface ILanConnection : IConnection, IL2LanConnection
    {
        /// <summary>
        /// Gets the speed.
        /// </summary>
        /// <value>
        /// The speed.
        /// </value>
        uint Speed { get; }

        /// <summary>
        /// Invalidates the lan connection object.
        /// </summary>
        void InvalidateObject();
    }
}
