/*
 * Extends IFunctionProvider with a read-only suspended flag and two parameterless calls that
 * change it.
 */
using Galrotro.Contracts.Common;

namespace Galrotro.Contracts.Presenter
{
	public interface ISuspendableFunction : IFunctionProvider
	{
		bool IsSuspended { get;}

        void Suspend();

        void Resume();
	}
}
