/*
 * Presenter contract that only exposes its ITaskbarModel.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Presenter
{
    public interface ITaskbarPresenter
    {
        ITaskbarModel TaskbarModel { get; }
    }
}
