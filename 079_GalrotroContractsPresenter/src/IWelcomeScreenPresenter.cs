/*
 * Declares one parameterless void method for showing the welcome screen.
 */
namespace Galrotro.Contracts.Presenter
{
    public interface IWelcomeScreenPresenter
    {
        void ShowWelcomeScreen();
    }
}
