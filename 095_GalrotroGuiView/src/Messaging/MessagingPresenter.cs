/*
 * Connects the messaging model to its view: the message object is displayed once at construction
 * and again on each MessagingChanged event. As a view plugin, it reports itself configured only
 * when messaging is enabled for the flyout location.
 */
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.Messaging
{
    internal sealed class MessagingPresenter : PresenterBase<IMessagingView, IMessagingModel>, IViewPlugin
    {
        internal MessagingPresenter(IMessagingView view, IMessagingModel model) : base(view, model)
        {
            DisplayMessaging();
            Model.MessagingChanged += Model_MessagingChanged;
        }

        private void Model_MessagingChanged()
        {
            DisplayMessaging();
        }

        private void DisplayMessaging()
        {
            View.DisplayMessaging(Model.MessagingObject);
        }

        #region Implementation of IViewPlugin

        public bool IsConfigured()
        {
            return Model.IsMessagingEnabledFor(L0MessagePanelLocation.Flyout);
        }

        public IUserControl Content
        {
            // The as cast gives null when the view does not implement IUserControl.
            get { return View as IUserControl; }
        }

        #endregion
    }
}
