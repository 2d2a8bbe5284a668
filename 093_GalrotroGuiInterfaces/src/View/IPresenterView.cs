/*
 * View hosting presenters. Its events report when an IPresenter is selected or unselected, its
 * methods activate or deactivate one, and RegisterEvents and UnregisterEvents form a pair.
 */
using System;
using Galrotro.Gui.Interfaces.Presenter;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IPresenterView : IView
  {
    event Action<IPresenter> PresenterUnselected;
    event Action<IPresenter> PresenterSelected;

    void ActivatePresenter(IPresenter presenter);

    void DeactivatePresenter(IPresenter presenter);

    void RegisterEvents();

    void UnregisterEvents();
  }
}
