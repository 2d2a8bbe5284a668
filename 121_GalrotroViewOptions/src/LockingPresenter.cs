/*
 * Keeps the locking page in step with its model. Init copies the lockings and the code into the
 * view before the base initialization runs, and confirming with OK copies them back before the
 * base handling runs. A code saved from the page is written to the model at once, without waiting
 * for OK.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace Galrotro.View.Options
{
   internal class LockingPresenter : DialogPagePresenterBase<ILockingView, ILockingModel>
   {
      internal LockingPresenter(ILockingView page, ILockingModel model)
         : base(page, model, OptionPresenterNames.Locking)
      {
         page.SaveLockingCode += SaveLockingCode;
      }

      public ILockingModel LockingModel { get { return Model; } }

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

      void SaveLockingCode(object sender, GenericEventArgs<string> e)
      {
         Model.LockingCode = e.Value;
      }
   }
}
