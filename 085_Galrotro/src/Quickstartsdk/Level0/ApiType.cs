/*
 * Declares ApiType with two values, Galrotro and Galvorio.
 */
namespace Quickstartsdk.Level0
{
    public enum ApiType
    {
        Galrotro, Galvorio
    }
}
