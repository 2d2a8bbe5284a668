/*
 * Keeps the messaging view in step with the model. The constructor shows the current messaging
 * object once, then redraws on every MessagingChanged event the model raises.
 */
using System;

using Galrotro.View.Shared;
using Galrotro.Contracts.View;
using Galrotro.Contracts.Model;
using Galrotro.DataAccessor;
using Galrotro.Data;

namespace Galrotro.View.Messaging
{
    internal sealed class Presenter : PresenterBase<IMessagingView, IMessagingModel>
    {

        public Presenter(IMessagingView view, IMessagingModel model) : base(view, model)
        {
            DisplayMessaging();
            Model.MessagingChanged += (Model_MessagingChanged);
        }

        private void Model_MessagingChanged(object sender, EventArgs e)
        {
            DisplayMessaging();
        }

        private void DisplayMessaging()
        {
            View.DisplayMessaging(Model.MessagingObject);
        }

        /// <summary>
        /// Returns true only when the profile's Advertisement setting is Flyout or TabAndFlyout.
        /// Any other value means the flyout is not configured.
        /// </summary>
        public bool IsConfigured()
        {
            var show = OpcoSettings.Profile.DisplayNames.Advertisement;
            return (show == ShowAdvertisement.Flyout || show == ShowAdvertisement.TabAndFlyout);

        }

        public IUserControl Content => View as IUserControl;
    }
}
