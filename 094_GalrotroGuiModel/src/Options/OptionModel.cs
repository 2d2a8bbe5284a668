/*
 * Passes the options dialog's restart request and profile save request straight to the core
 * separation object obtained at construction.
 */
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.Gui.Model.Options
{
    
    internal class OptionModel : IOptionModel
    {
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        public void Restart()
        {
            coreGuiSeparation.InvokeOptionModelWantsRestart();
        }

        public void SaveProfile()
        {
            coreGuiSeparation.MisaliaSettingsSave();
        }

        internal OptionModel(ICoreInstanceProvider coreInstanceProvider)
        {
            coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
        }
    }
}
