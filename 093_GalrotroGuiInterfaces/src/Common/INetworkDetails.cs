namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// The model class for modeling network relevant configuration settings.
    /// </summary>
    public interface INetworkDetails
    {
        /// <summary>
        /// Primary and Secondary apply only when UseManual is set.
        /// </summary>
        bool UseManual { get; set; }
        string Primary { get; set; }
        string Secondary { get; set; }
    }
}
