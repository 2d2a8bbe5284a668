/*
 * Connects a messaging view to its model: the model's current messaging object is pushed to the
 * view at construction and again on each MessagingChanged event, and the presenter reports whether
 * messaging is enabled for the right panel.
 */
using System;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.Data;
using Galrotro.View.Shared;

namespace Galrotro.View.Messaging
{
    internal sealed class Presenter : PresenterBase<IMessagingView, IMessagingModel>
    {
        public Presenter(IMessagingView view, IMessagingModel model) : base(view, model)
        {
            // The initial display comes before the subscription, so the view shows the model's
            // state even if no change event ever fires.
            DisplayMessaging();
            Model.MessagingChanged += Model_MessagingChanged;
        }

        void Model_MessagingChanged(object sender, EventArgs e)
        {
            DisplayMessaging();
        }

        void DisplayMessaging()
        {
            View.DisplayMessaging(Model.MessagingObject);
        }

        public bool IsConfigured() 
        {
            return Model.IsMessagingEnabledFor(MessagePanelLocation.RightPanel);
        }
        
        public IUserControl Content
        {
            // The "as" cast yields null when the view does not implement IUserControl.
            get { return View as IUserControl; }
        }
    }
}
