namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// Texts and availability for the dial-up service.
    /// </summary>
    public interface IDialUpService
    {
        /// <summary>
        /// Gets the string representation for signing on when no networks are available.
        /// </summary>
        string NoAvailableNetworks { get; }

        /// <summary>
        /// Gets the string representation for signing on when networks are available.
        /// </summary>
        string AvailableNetworks { get; }

        /// <summary>
        /// True when dial-up profiles exist.
        /// </summary>
        bool AvailableProfiles { get; }
    }
}
