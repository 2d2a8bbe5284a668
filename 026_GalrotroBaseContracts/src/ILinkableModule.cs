namespace Galrotro.Base.Contracts {
    /// <summary>
    /// Base interface for all the modules that can be linked together to share data and events, creating a chain of layers.
    /// </summary>
    public interface ILinkableModule {
        /// <summary>
        /// Returns true if the data source object is connected underneath and all the data and events can be retrieved from/subscribed to.
        /// False when this module used in a stand-alone mode, all the necessary information must be supplied explicitly.
        /// </summary>
        bool Linked {
            // When false, data and events are not available from underneath and must be supplied
            // explicitly.
            get;
        }
    }
}
