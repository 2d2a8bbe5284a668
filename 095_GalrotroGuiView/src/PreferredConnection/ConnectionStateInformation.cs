/*
 * Shows the connection state as a labelled image. It starts in the disconnected look, and
 * Update(IMainConnection) later switches the image and text by the connection's IsConnected flag.
 */
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.PreferredConnection
{
    class ConnectionStateInformation : LabelledImage
    {
        /// <summary>
        /// Each image is read once into a static field and shared by every instance.
        /// </summary>
        private static readonly Image Connected    = Images.PreferredConnected;
        private static readonly Image NotConnected = Images.PreferredNotConnected;

        internal ConnectionStateInformation(Control parent, IManagedToolTipLogicModel managedToolTip)
            : base(parent, managedToolTip)
        {
            // Sets the disconnected image and text, so the control has content before the first
            // connection update.
            Update(false);
        }

        internal void Update(IMainConnection mainConnection)
        {
            Update(mainConnection.IsConnected);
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
