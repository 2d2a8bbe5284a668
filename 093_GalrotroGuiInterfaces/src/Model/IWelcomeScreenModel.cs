/*
 * Welcome screen settings: a read-write startup flag, a URL and an enabled flag.
 */
namespace Galrotro.Gui.Interfaces.Model
{
    public interface IWelcomeScreenModel
    {
        bool ShowAtStartup { get; set;}

        string WhatsNewUrl { get;}

        bool Enabled { get; }

    }
}
