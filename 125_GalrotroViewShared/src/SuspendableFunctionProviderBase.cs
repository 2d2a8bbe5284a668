/*
 * An abstract function provider that tracks a suspended flag. Suspend and Resume do nothing when
 * already in the requested state, so DoSuspendSteps and DoResumeSteps run only on a real change.
 */
using Galrotro.Gui.Interfaces.Presenter;

namespace Galrotro.View.Shared
{
	public abstract class SuspendableFunctionProviderBase<TView, TModel> 
		: FunctionProviderBase<TView, TModel>, ISuspendableFunction
		where TView : class
		where TModel : class
	{
		// Constructors
		protected SuspendableFunctionProviderBase(string displayName)
			: base(displayName) {}

		protected SuspendableFunctionProviderBase(TView view, TModel model)
			: base(view, model) {}

		protected SuspendableFunctionProviderBase(TView view, TModel model, string displayName)
			: base(view, model, displayName) {}

		// Properties
		public bool IsSuspended { get; private set; }

		// Methods
		public void Resume()
		{
			if (!IsSuspended)
			{
				return;
			}

			// The flag changes before the hook runs, so DoResumeSteps already sees IsSuspended as
			// false, just as DoSuspendSteps sees it as true.
			IsSuspended = false;
			DoResumeSteps();
		}

		public void Suspend()
		{
			if (IsSuspended)
			{
				return;
			}

			IsSuspended = true;
			DoSuspendSteps();
		}

		protected abstract void DoSuspendSteps();
		protected abstract void DoResumeSteps();
	}
}
