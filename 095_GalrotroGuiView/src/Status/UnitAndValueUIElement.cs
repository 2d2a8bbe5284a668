/*
 * Base for elements that draw a value and a unit beside an image that switches between a connected
 * and a disconnected picture. Update swaps the image only when the connection state flips, then
 * sets the protected updated flag, which subclasses read and clear after repainting.
 */
namespace Galrotro.Gui.View.Status
{
    using System.Drawing;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal abstract class UnitAndValueUIElement : LabelledImage
    {
        private readonly Image connectedImage;
        private readonly Image disconnectedImage;

        protected System.Drawing.Font unitFont;
        protected System.Drawing.Font valueFont;
        protected bool updated;

        private bool isConnected;

        internal virtual void Update(IMainConnection connection)
        {
            bool isConnectedNow = connection.IsConnected;

            // The flag starts false and the constructor sets the disconnected image, so a first
            // update for a disconnected connection changes nothing.
            if (this.isConnected == isConnectedNow)
            {
                return;
            }

            this.Image = isConnectedNow ? this.connectedImage : this.disconnectedImage;
            this.isConnected = isConnectedNow;

            this.updated = true;
        }

        protected UnitAndValueUIElement(UIElement parentElement, IManagedToolTipLogicModel managedToolTip, Image connectedImage, Image disconnectedImage)
            : base(parentElement, managedToolTip)
        {
            this.connectedImage = connectedImage;
            this.disconnectedImage = disconnectedImage;

            this.Image = this.disconnectedImage;

            this.valueFont = Appearance.Fonts.Normal;
            this.unitFont = Appearance.Fonts.Small;

            this.ForeColor = Appearance.ForeColor;
        }
    }
}
