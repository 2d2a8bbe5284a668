/*
 * Presenter that passes each ShowAbcWizard request straight to the IWizard instance supplied
 * through its constructor.
 */
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.View;

namespace Galrotro.View.Status
{
    public class AbcWizardPresenter : IAbcWizardPresenter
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
