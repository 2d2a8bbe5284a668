/*
 * Presenter contract with one command that shows the ABC switching options.
 */
namespace Galrotro.Gui.Interfaces.Presenter
{
    public interface IAbcSwitchingOptionsPresenter
    {
        void ShowAbcOptions();
    }
}
