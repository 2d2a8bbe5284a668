/*
 * Event data that pairs a presenter with an active flag; only the constructors set either value,
 * and outside code can only read them.
 */
using System;

using Galrotro.Contracts.Presenter;

namespace Galrotro.Contracts.Presenter
{
    public class PresenterEventArgs : EventArgs
    {
        /// <summary>
        /// There is no null check, so a null presenter is stored as given.
        /// </summary>
        public IPresenter Presenter { get; private set; }
        public bool IsActive { get; private set; }

        /// <summary>
        /// Defaults IsActive to false, so new PresenterEventArgs(p) matches new
        /// PresenterEventArgs(p, false).
        /// </summary>
        public PresenterEventArgs(IPresenter presenter)
        {
            Presenter = presenter;
            IsActive = false;
        }

        public PresenterEventArgs(IPresenter presenter, bool active)
        {
            Presenter = presenter;
            IsActive = active;
        }
    }
}
