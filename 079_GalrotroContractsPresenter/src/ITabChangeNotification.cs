/*
 * Declares one parameterless void method for notifying contextual tab changes.
 */
namespace Galrotro.Contracts.Presenter
{
	public interface ITabChangeNotification
	{
		void NotifyContextualTabChange();
	}
}
