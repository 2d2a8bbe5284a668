namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// A single extra attribute shown with a connection.
    /// </summary>
    public enum ExtendedInformation
    {
        None,
        Roaming,
        HomeZone,
        Encrypted
    }
}
