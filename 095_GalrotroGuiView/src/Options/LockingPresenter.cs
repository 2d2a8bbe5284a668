/*
 * Connects a locking options page to its model: Init copies the lock settings and the code into
 * the view before base initialisation, and OK copies both back before the base handler runs.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.Gui.View.Options
{
    internal class LockingPresenter : DialogPagePresenterBase<ILockingView, ILockingModel>
    {
        internal LockingPresenter(ILockingView page, ILockingModel model)
            : base(page, model, OptionPresenterNames.Locking)
        {
            // A code saved from the view is written to the model at once, outside the OK path.
            page.SaveLockingCode += SaveLockingCode;
        }

        public ILockingModel LockingModel
        {
            get { return Model; }
        }

        public override void DialogResultOk()
        {
            Model.LockingCode = View.LockingCode;
            Model.Lockings = View.Lockings;

            base.DialogResultOk();
        }

        public override void Init()
        {
            View.Lockings = Model.Lockings;
            View.LockingCode = Model.LockingCode;
            
            base.Init();
        }

        public void PresetLockingCode()
        {
            View.PresetLockingCode(Model.LockingCode);
        }


        private void SaveLockingCode(string value)
        {
            Model.LockingCode = value;
        }
    }
}
