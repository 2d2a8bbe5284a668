/*
 * Exposes the notification display choice as an options model, built with the VisitorMobile lock
 * mode.
 */
using Galrotro.Contracts.Model;
using Galrotro.Data;

namespace Galrotro.Model.Options
{
	class NotificationsModel : OptionsModelBase, INotificationsModel
	{
		public NotificationsModel()
			: base(LockMode.VisitorMobile)
		{
		}

		/// <summary>
		/// Keeps no local copy: each get and set goes straight to the profile's notification
		/// settings.
		/// </summary>
		public MobileConnectProfile.Notifications.Show Notifications
		{
			get { return DataAccessor.MisaliaSettings.Profile.Notification.NotificationBehaviour; }
			set { DataAccessor.MisaliaSettings.Profile.Notification.NotificationBehaviour = value; }
		}
	}
}
