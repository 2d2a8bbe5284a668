/*
 * Abstract base for status labels that pair a value with a unit. It holds a normal font for the
 * value, a small font for the unit, and two images, one for connected and one for disconnected.
 * Update swaps the image only when the connection's IsConnected state changes, then sets the
 * updated flag for subclasses.
 */
using System.Drawing;
using System.Windows.Forms;

using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.View.Shared;

namespace Galrotro.View.Status
{
    /// <summary>
    /// Represents an UIElement that holds a unit and value
    /// </summary>
    internal abstract class UnitAndValueUIElement : LabelledImage
    {
        protected UnitAndValueUIElement(UIElement parentElement, Image connectedImage, Image disconnectedImage)
            : base(parentElement)
        {
            this.connectedImage = connectedImage;
            this.disconnectedImage = disconnectedImage;
            // Starts on the disconnected image to match isConnected's initial false. Because of
            // this, a first update from a disconnected connection changes nothing.
            Image = this.disconnectedImage;

            valueFont = Appearance.Fonts.Normal;
            unitFont = Appearance.Fonts.Small;
            ForeColor = Appearance.ForeColor;
        }

        protected Font unitFont;
        protected Font valueFont;

        private readonly Image connectedImage;
        private readonly Image disconnectedImage;

        /// <summary>
        /// Is set to true if the object has been updated
        /// </summary>
        protected bool updated = false;

        private bool isConnected = false;

        public virtual void Update(IMainConnection connection)
        {
            // An unchanged state returns early, leaving both the image and updated untouched.
            if (isConnected == connection.IsConnected)
                return;
            Image = connection.IsConnected ? connectedImage : disconnectedImage;
            isConnected = connection.IsConnected;
            // Nothing here resets updated, so it stays true after the first state change.
            updated = true;
        }
    }
}
