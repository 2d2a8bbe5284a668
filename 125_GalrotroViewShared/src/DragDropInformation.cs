using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// Contains data geared towards figuring out if an item is being dragged
    /// and the distance and direction it's being dragged.
    /// </summary>
    internal class DragDropInformation
    {
        /// <summary>
        /// Represents if the object is being currently dragged.
        /// </summary>
        public bool Dragging { get; set; }
        /// <summary>
        /// Holds the starting point of a drag drop calculation.
        /// </summary>
        public Point StartingPosition { get; set; }
        /// <summary>
        /// Represents the last known mouse position.
        /// </summary>
        public Point LastPosition { get; set; }

        /// <summary>
        /// Creates an instance of an drag drop information object.
        /// </summary>
        public DragDropInformation()
        {
            // A new instance means a drag has just begun, so it starts in the dragging state at
            // the current screen position.
            Dragging = true;
            StartingPosition = Control.MousePosition;
            LastPosition = StartingPosition;
        }

        /// <summary>
        /// Gets the distance object since the last known mouse position.
        /// </summary>
        public Size Distance
        {
            get
            {
                // Reading Distance moves LastPosition, so each read returns only the movement
                // since the previous read, and reading twice in a row gives a zero size the second
                // time.
                Point mouseLocation = Control.MousePosition;
                Size ret = GetDistanceTo(mouseLocation);
                LastPosition = mouseLocation;
                return ret;
            }
        }

        /// <summary>
        /// Determines the distance between the last know location and a new
        /// locatiton.
        /// </summary>
        /// <param name="location">The mouse location to calculate the distance to.</param>
        /// <returns>Returns the distance between two mouse points.</returns>
        private Size GetDistanceTo(Point location)
        {
            Size returnValue;
            Point lastPos = this.LastPosition;
            // The result is last minus current, so moving the mouse right or down yields negative
            // values; for example, from (100, 50) to (110, 45) gives (-10, 5).
            returnValue = new Size(lastPos.X - location.X, this.LastPosition.Y - location.Y);
            return returnValue;
        }
    }
}
