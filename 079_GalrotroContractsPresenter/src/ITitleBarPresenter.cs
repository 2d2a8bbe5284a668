/*
 * Declares one method that takes a flag to enable or disable switching.
 */
namespace Galrotro.Contracts.Presenter
{
    public interface ITitleBarPresenter
    {
        void EnableSwitching(bool enabled);
    }
}
