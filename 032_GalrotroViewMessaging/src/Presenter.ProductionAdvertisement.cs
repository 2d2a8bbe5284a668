/*
 * Shows the model's messaging object in the view once at construction and again on every
 * MessagingChanged event. It also reports whether messaging is enabled for production
 * advertisements.
 */
namespace Galrotro.View.Messaging
{
	using Galrotro.Contracts.Model;
	using Galrotro.Contracts.View;
	using Galrotro.Data;
	using Galrotro.View.Shared;

	internal sealed class Presenter : PresenterBase< IMessagingView, IMessagingModel >
	{
		public Presenter( IMessagingView view, IMessagingModel model ) : base( view, model )
		{
			this.DisplayMessaging();
			this.Model.MessagingChanged += this.Model_MessagingChanged;
		}

		private void Model_MessagingChanged( object sender, System.EventArgs e )
		{
			this.DisplayMessaging();
		}

		private void DisplayMessaging()
		{
			this.View.DisplayMessaging( this.Model.MessagingObject );
		}

		public bool IsConfigured()
		{
			return this.Model.IsMessagingEnabledFor( ShowAdvertisement.Production );
		}

		public IUserControl Content
		{
			get
			{
				// Yields null when the view does not implement IUserControl.
				return this.View as IUserControl;
			}
		}
	}
}
