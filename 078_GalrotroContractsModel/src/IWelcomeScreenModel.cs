namespace Galrotro.Contracts.Model
{
    // Model: controls the display of the welcome screen
    public interface IWelcomeScreenModel
    {
        /// <summary>
        /// User choice whether the welcome screen appears at startup.
        /// </summary>
        bool ShowAtStartup { get; set; }
        string WhatsNewUrl { get; }
        bool Enabled { get; }
    }
}
