/*
 * Presenter contract with one command that shows the ABC wizard.
 */
namespace Galrotro.Gui.Interfaces.Presenter
{
    public interface IAbcWizardPresenter
    {
        void ShowAbcWizard();
    }
}
