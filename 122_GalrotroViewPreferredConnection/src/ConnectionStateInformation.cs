/*
 * Shows the preferred connection's state as a labelled image. Callers pass an IMainConnection to
 * Update, which switches the image and text between the connected and not-connected versions.
 */
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Contracts.Model;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.PreferredConnection
{
	public class ConnectionStateInformation : LabelledImage
	{
		private static readonly Image Connected = Images.PreferredConnected;
		private static readonly Image NotConnected = Images.PreferredNotConnected;

		public ConnectionStateInformation(Control parent) : base(parent)
		{
			// Starts in the not-connected look until the first Update call with a real connection.
			Update(false);
		}

		public void Update(IMainConnection mainConnection)
		{
			var isConnected = mainConnection.IsConnected;
			Update(isConnected);
		}

		private void Update(bool isConnected)
		{
			if (isConnected)
			{
				Image = Connected;
				Text = Strings.ConnectLabel;
			}
			else
			{
				Image = NotConnected;
				Text = Strings.DisconnectLabel;
			}
		}
	}
}
