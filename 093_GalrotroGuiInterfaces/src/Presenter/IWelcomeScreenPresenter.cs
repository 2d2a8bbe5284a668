/*
 * Presenter contract with one command that shows the welcome screen.
 */
namespace Galrotro.Gui.Interfaces.Presenter
{
    public interface IWelcomeScreenPresenter
    {
        void ShowWelcomeScreen();
    }
}
