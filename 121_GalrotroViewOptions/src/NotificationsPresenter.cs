/*
 * Moves the notification setting between the model and the options page. Init copies the model
 * value into the view, and DialogResultOk copies the view value back into the model, so the model
 * changes only when DialogResultOk runs.
 */
using Galrotro.Contracts.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Contracts.Common;

namespace Galrotro.View.Options
{
    class NotificationsPresenter : DialogPagePresenterBase<INotificationOptionsView, INotificationsModel>
    {
        internal NotificationsPresenter(INotificationOptionsView page, INotificationsModel model)
            : base(page, model, OptionPresenterNames.Notifications)
        {
        }

        public override void DialogResultOk()
        {
            Model.Notifications = View.Notifications;
            base.DialogResultOk();
        }

        public override void Init()
        {
            View.Notifications = Model.Notifications;
            base.Init();
        }
    }
}
