namespace Galrotro.NtService.Core
{
    /// <summary>
    /// How a user's setting handles the conflicting applications found: report them, deactivate
    /// them or leave them alone. Stored by name in ServiceSettings.xml.
    /// </summary>
    internal enum HandlingType
    {
        Notify,
        Deactivate,
        Ignore
    }
}
