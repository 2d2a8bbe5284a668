/*
 * Declares ConnectionMode with two values, Auto and Manual.
 */
namespace Quickstartsdk.Level1.Galrotro
{
    public enum ConnectionMode
    {
        Auto, Manual
    }
}
