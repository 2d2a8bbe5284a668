using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.AppStyling;
using Infragistics.Win.Misc.CommonControls;

namespace Infragistics.Win.Misc
{
    #region UltraTilePanelControlUIElement

    /// <summary>
    /// The main UIElement of an <see cref="UltraTilePanel"/>.
    /// </summary>
    public class UltraTilePanelControlUIElement : AutoScrollControlUIElement
    {
        #region Private Members

        private UltraTilePanel tilePanel;

        #endregion Private Members

        #region Constructor

        /// <summary>
        /// Constructor for <see cref="UltraTilePanelControlUIElement"/>
        /// </summary>
        /// <param name="tilePanel">The <see cref="UltraTilePanel"/> that owns this element.</param>
        public UltraTilePanelControlUIElement(UltraTilePanel tilePanel) : base(tilePanel, tilePanel)
        {
            this.tilePanel = tilePanel;
        }

        #endregion Constructor

        #region Base class overrides

        /// <summary>
        /// Returns the resolved border style of the tile panel.
        /// </summary>
        public override UIElementBorderStyle BorderStyle
        {
            get { return this.tilePanel.BorderStyleResolved; }
        }

        /// <summary>
        /// Draws the back color of the element.
        /// </summary>
        /// <param name="drawParams">The draw parameters.</param>
        protected override void DrawBackColor(ref UIElementDrawParams drawParams)
        {
            base.DrawBackColor(ref drawParams);
        }

        /// <summary>
        /// Initializes the appearance of the element.
        /// </summary>
        /// <param name="appearance">The appearance structure to initialize.</param>
        /// <param name="requestedProps">The properties that are needed.</param>
        protected override void InitAppearance(ref AppearanceData appearance, ref AppearancePropFlags requestedProps)
        {
            this.tilePanel.ResolveAppearance(ref appearance, ref requestedProps);
            base.InitAppearance(ref appearance, ref requestedProps);
        }

        /// <summary>
        /// Draws the tile shadows while the tile panel is changing modes.
        /// </summary>
        /// <param name="defaultDrawParams">The draw parameters.</param>
        protected override void OnAfterDraw(ref UIElementDrawParams defaultDrawParams)
        {
            // Shadows are drawn after the base drawing so that they sit on top of the already
            // painted tiles.
            base.OnAfterDraw(ref defaultDrawParams);

            // Shadows appear only while a mode change is running; at all other times nothing extra
            // is drawn.
            if (false == this.tilePanel.IsInModeChangeOperation)
                return;

            TileCollection tiles = this.tilePanel.Tiles;
            for (int i = 0; i < tiles.Count; i++)
            {
                UltraTile tile = tiles[i];

                if (tile.Visible && tile.SettingsResolved.ShowTileShadow)
                {
                    // Tiles entirely outside the client area are skipped, which avoids painting
                    // shadows that could never be seen.
                    if (tile.Bounds.IntersectsWith(this.tilePanel.ClientRectangle))
                        DrawUtility.DrawBorderShadow(defaultDrawParams.Graphics, defaultDrawParams.InvalidRect, tile.Bounds, Color.Black, 128, 0, 4);
                }
            }
        }

        /// <summary>
        /// Positions the scrollbars of the tile containers.
        /// </summary>
        protected override void PositionChildElements()
        {
            // The old children are detached so that positioning can reuse them from this list; any
            // still left in it afterwards were not reused.
            UIElementsCollection oldElements = this.childElementsCollection;
            this.childElementsCollection = null;

            try
            {
                // Normal runs before large; both passes draw from the same pool of old elements.
                this.PositionContainerScrollbars(TileState.Normal, oldElements);
                this.PositionContainerScrollbars(TileState.Large, oldElements);
            }
            finally
            {
                // Dispose any elements that were not reused.
                //
                if (null != oldElements)
                {
                    for (int i = 0; i < oldElements.Count; i++)
                    {
                        UIElement element = oldElements[i];
                        if (null != element)
                            element.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the role of the element.
        /// </summary>
        public override UIRole UIRole
        {
            get { return this.tilePanel.MainRole; }
        }

        #endregion Base class overrides

        #region Private Methods

        private void PositionContainerScrollbars(TileState state, UIElementsCollection oldElements)
        {
            TileContainerPanel container = this.tilePanel.GetTileContainer(state);
            // Containers that are hidden or not running with full trust get no sizing or
            // scrollbars from this element.
            if (false == container.IsFullTrust || false == container.Visible)
                return;

            Rectangle rect = this.tilePanel.GetContainerRectangle(state);

            // Without custom scrollbars the container simply takes the whole container rectangle
            // and no scrollbar elements are made.
            if (false == this.tilePanel.ShouldDisplayCustomScrollbars)
            {
                container.InternalSetSize(rect.Size);
                return;
            }

            // The previous flag is saved and restored in the finally block, so nested calls keep
            // the caller's setting.
            bool preventDirty = this.tilePanel.PreventDirtyOfControlElement;
            try
            {
                // Set while scrollbars are placed so that moving the container does not dirty this
                // element again from inside its own positioning.
                this.tilePanel.PreventDirtyOfControlElement = true;

                bool horizontalVisible, verticalVisible;
                this.tilePanel.AreScrollBarsVisible(state, out horizontalVisible, out verticalVisible);

                // Takes rect by reference: on return it is the area left after the scrollbars, and
                // its location is where the container is moved.
                this.PositionScrollBars(container, ref rect, verticalVisible, horizontalVisible, oldElements);
                container.InternalSetLocation(rect.Location);
                container.InternalSetSize(rect.Size);
            }
            finally
            {
                this.tilePanel.PreventDirtyOfControlElement = preventDirty;
            }
        }

        #endregion Private Methods
    }

    #endregion UltraTilePanelControlUIElement
}
