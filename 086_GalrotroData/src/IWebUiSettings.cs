/*
 * Exposes six read-only strings, one for each named web UI area.
 */
namespace Galrotro.Data
{
    public interface IWebUiSettings
    {
        string Home { get; }
        string Sms { get; }
        string Account { get; }
        string Settings { get; }
        string Help { get; }
        string Locked { get; }
    }
}
