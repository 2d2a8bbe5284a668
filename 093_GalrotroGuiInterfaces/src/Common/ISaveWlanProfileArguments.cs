/*
 * Pairs the create-or-edit WLAN arguments with the Result of saving them.
 */
namespace Galrotro.Gui.Interfaces.Common
{
    public interface ISaveWlanProfileArguments
    {
        ICreateOrEditWlanProfileArguments Arguments { get; }

        ISaveWlanProfileResult Result { get; }
    }
}
