/*
 * Thin presenter that keeps the injected IWizard and, when ShowAbcWizard is called, forwards the
 * call to ShowWizard.
 */
using Galrotro.Gui.Interfaces.View;
using Galrotro.Gui.Interfaces.Presenter;

namespace Galrotro.Gui.View.Status
{
    public class AbcWizardPresenter:IAbcWizardPresenter
    {
        private readonly IWizard abcWizard;

        public AbcWizardPresenter(IWizard abcWizard)
        {
            this.abcWizard = abcWizard;
        }

        public void ShowAbcWizard()
        {
            abcWizard.ShowWizard();
        }
    }
}
