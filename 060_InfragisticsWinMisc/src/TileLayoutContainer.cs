/*
 * Adapts one of the tile panel's two tile containers, picked by the TileState given at
 * construction, to the layout engine's ILayoutContainer contract. The engine asks it for the
 * container bounds and then hands back a rectangle for each item. Empty-area items store their
 * rectangle on the panel as the drop area or as an empty tile area. Tile items update the panel's
 * logical cell size, then get their bounds, shrunk and centered to respect the tile's MaximumSize.
 */
using Infragistics.Win.Layout;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    internal class TileLayoutContainer : ILayoutContainer
    {
        private TileState state;
        private UltraTilePanel tilePanel;

        public TileLayoutContainer(UltraTilePanel tilePanel, TileState state)
        {
            this.tilePanel = tilePanel;
            this.state = state;
        }

        #region ILayoutContainer Members

        Rectangle ILayoutContainer.GetBounds(object containerContext)
        {
            // The origin is the container's DisplayRectangle location, so items are placed in the
            // scrolled display area. The size is only the visible client size.
            Control container = this.tilePanel.GetTileContainer(this.state);
            return new Rectangle(container.DisplayRectangle.Location, container.ClientSize);
        }

        void ILayoutContainer.PositionItem(ILayoutItem item, Rectangle rect, object containerContext)
        {
            EmptyTileAreaLayoutItem emptyTileAreaLayoutItem = item as EmptyTileAreaLayoutItem;
            if (emptyTileAreaLayoutItem != null)
            {
                if (emptyTileAreaLayoutItem.IsDropArea)
                    this.tilePanel.DropAreaBounds = rect;
                else
                    this.tilePanel.EmptyTileAreasBounds.Add(rect);

                return;
            }

            TileLayoutItem tileItem = item as TileLayoutItem;
            if (tileItem == null)
                return;

            // Each tile item overwrites this, so the panel keeps the cell size of the last tile
            // positioned. The size is taken before any MaximumSize shrinking.
            this.tilePanel.LogicalCellSize = rect.Size;

            Size maxSize = tileItem.Tile.SettingsResolved.MaximumSize;

            // Handle MaximumSize settings.
            //
            if (0 < maxSize.Width && maxSize.Width < rect.Width)
            {
                // A zero or negative maximum means no limit. Example: a 200-wide cell with
                // MaximumSize.Width 150 moves X right by 25 and sets the width to 150, centering
                // the tile.
                rect.X += (rect.Width - maxSize.Width) / 2;
                rect.Width = maxSize.Width;
            }

            if (0 < maxSize.Height && maxSize.Height < rect.Height)
            {
                rect.Y += (rect.Height - maxSize.Height) / 2;
                rect.Height = maxSize.Height;
            }

            this.tilePanel.SetTileBounds(tileItem.Tile, rect);
        }

        #endregion
    }
}
