/*
 * Presenter contract with one command that shows the prompt options.
 */
namespace Galrotro.Gui.Interfaces.Presenter
{
    public interface IPromptOptionsViewPresenter
    {
        void ShowPromptOptions();
    }
}
