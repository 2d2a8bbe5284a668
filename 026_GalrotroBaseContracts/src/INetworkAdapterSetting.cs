namespace Galrotro.Base.Contracts {

    /// <summary>
    /// Exposes properties about the network adapter class of setting.
    /// </summary>
    public interface INetworkAdapterSetting {
        /// <summary>
        /// Returns the service of this type of setting.
        /// </summary>
        string Service {
            get;
        }

        /// <summary>
        /// Returns the type of the adapter.
        /// </summary>
        NetworkAdapterType Type {
            get;
        }

        /// <summary>
        /// Gets a value indicating whether or not this instance has been retrieved from a parent adapter.
        /// </summary>
        bool HasParent {
            // Type and Service keep the same meaning whether or not the setting came from a
            // parent.
            get;
        }
    }
}
