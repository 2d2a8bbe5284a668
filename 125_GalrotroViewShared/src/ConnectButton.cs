using System.Drawing;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Resources;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// The connect button of a connection: it reads Connect or Disconnect after the connection's
    /// state and is enabled while the connection can be connected or disconnected.
    /// </summary>
    public class ConnectButton : GalrotroButton
    {
        public ConnectButton(Image activeImage, Image inactiveImage)
            : base(activeImage, inactiveImage)
        {
            Text = Strings.ConnectButton;
        }

        public void Update(IMainConnection connection)
        {
            Text = connection.CanDisconnect || connection.IsInConnectedTransition ? Strings.DisconnectButton : Strings.ConnectButton;
            Enabled = connection.CanConnect || connection.CanDisconnect;
            Invalidate();
        }
    }
}
