/*
 * Publishes context functions through three events, each passing an IPresenter for show, hide or
 * select. It also exposes the active function and the full list.
 */
using System;
using System.Collections.Generic;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Presenter
{
    public interface IContextFunctionProvider
    {
        event Action<IPresenter> ShowContext;

        event Action<IPresenter> HideContext;

        event Action<IPresenter> SelectContext;

        IFunction ActiveContextFunction { get; }

        IEnumerable<IFunction> ContextFunctionList { get; }
    }
}
