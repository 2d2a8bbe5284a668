/*
 * Declares three events, each raised with a PresenterEventArgs that holds a presenter and an
 * active flag.
 */
using System;

namespace Galrotro.Contracts.Presenter
{
	public interface IContextFunctionProvider
	{
		event EventHandler<PresenterEventArgs> ShowContext;
		event EventHandler<PresenterEventArgs> HideContext;
		event EventHandler<PresenterEventArgs> SelectContext;
	}
}
