namespace Galrotro.MbbManagement
{
    /// <summary>
    /// A network provider as the device reports it (home, preferred or visible).
    /// </summary>
    public interface IMbbProvider : IMbbObject
    {
        string ProviderId { get; }
        string ProviderName { get; }
        MbbProviderState State { get; }
    }
}
