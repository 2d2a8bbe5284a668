namespace Galrotro.NtService.Core
{
    /// <summary>
    /// Maps one string to another, such as a device instance id to its parent id prefix.
    /// </summary>
    internal delegate string StringInStringOutDelegate(string input);
}
