/*
 * A flyout that hosts a web browser and shows a messaging object in it, either by navigating to
 * its URI or by rendering its content as HTML. With nothing to show, it closes and hides itself.
 */
namespace Galrotro.View.Messaging
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Galrotro.Resources;
	using Galrotro.View.Shared;
	using IView = Galrotro.Contracts.View.IView;

	internal sealed partial class View : Flyout
	{
		public View()
		{
			InitializeComponent();
			FlyoutContent = this.browser;
		}

		public void Init()
		{
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();

			this.browser = new WebBrowser { ScrollBarsEnabled = false, Size = new Size( DefaultWidth, DefaultHeight ) };

			this.Text = Strings.Messages;
			this.BackColor = Color.FromArgb( 0, 100, 198 );
			this.Controls.Add( this.browser );

			this.ResumeLayout( false );
			this.PerformLayout();
		}

		public UserControl UserControl
		{
			get
			{
				return this;
			}
		}

		public void DisplayMessaging( Galrotro.Contracts.Model.IMessagingObject messagingObject )
		{
			if ( null == messagingObject )
			{
				this.IsFlyOutOpen = false;
				Visible = false;
				return;
			}

			// A URI object is shown even without content, and the URI is used ahead of any
			// content.
			if ( !messagingObject.HasContent && !messagingObject.IsUri )
			{
				this.IsFlyOutOpen = false;
				Visible = false;
				return;
			}

			Visible = true;

			if ( messagingObject.IsUri )
			{
				this.browser.Navigate( messagingObject.Uri );
			}
			else
			{
				this.browser.DocumentText = messagingObject.Content;
			}
		}


		protected override void OnResize( EventArgs e )
		{
			base.OnResize( e );

			// A resize can arrive before InitializeComponent has created the browser.
			if ( this.browser == null )
			{
				return;
			}

			// Only the width follows the flyout; the height stays fixed.
			this.browser.Size = new Size( Width, DefaultHeight );
		}

		#region IView Members
		bool IView.Visible
		{
			get
			{
				return Visible;
			}
			set
			{
				Visible = value;
			}
		}

		bool IView.Enabled
		{
			get
			{
				return Enabled;
			}
			set
			{
				Enabled = value;
			}
		}
		#endregion
	}
}
