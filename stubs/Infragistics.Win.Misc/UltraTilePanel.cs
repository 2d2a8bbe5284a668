// Stand-in for Infragistics' Infragistics.Win.Misc tile panel (UltraTilePanel, UltraTile, TileCollection,
// UltraTileSettings, TileContainerPanel, the tile layout items and enumerations), written from the callers in
// part 060 (its UI element, layout container, streamer and designers). The panel shows its tiles in two
// containers: normal tiles in a grid, large tiles side by side (or stacked) on one side of it; a double click on
// a tile's caption moves it between the two.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Infragistics.Win.AppStyling;
using Infragistics.Win.Layout;
using Infragistics.Win.UltraWinScrollBar;

namespace Infragistics.Win.Misc
{
    public enum TileState { Normal, Large }

    public enum TileOrientation { Horizontal, Vertical }

    public enum LargeTilePosition { Left, Top, Right, Bottom }

    [Serializable]
    public class UltraTileSettings
    {
        public UltraTileSettings()
        {
            BorderStyle = UIElementBorderStyle.Default;
            ShowTileShadow = true;
        }

        /// <summary>The largest size of a tile; a dimension of zero or less means no limit.</summary>
        public Size MaximumSize { get; set; }
        /// <summary>
        /// No tile draws a shadow in this stub, so this setting only feeds SettingsResolved;
        /// Infragistics draws a shadow under the tile when it is true.
        /// </summary>
        public bool ShowTileShadow { get; set; }
        public UIElementBorderStyle BorderStyle { get; set; }
    }

    [Serializable]
    public class TileCollection : CollectionBase
    {
        [NonSerialized] private UltraTilePanel owner;

        internal TileCollection(UltraTilePanel owner) { this.owner = owner; }

        public UltraTile this[int index] { get { return (UltraTile)List[index]; } }

        public int Add(UltraTile tile) { return List.Add(tile); }
        public void Remove(UltraTile tile) { List.Remove(tile); }
        public bool Contains(UltraTile tile) { return List.Contains(tile); }

        protected override void OnInsertComplete(int index, object value)
        {
            if (owner != null) owner.OnTileAdded((UltraTile)value);
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            if (owner != null) owner.OnTileRemoved((UltraTile)value);
        }
    }

    /// <summary>The scrolling container of the tiles of one state.</summary>
    [Designer(typeof(Design.TileContainerPanelDesigner))]
    public class TileContainerPanel : Panel
    {
        internal TileContainerPanel(TileState state)
        {
            State = state;
            AutoScroll = true;
        }

        public TileState State { get; private set; }

        /// <summary>Fully trusted code may move and size the container from the panel's element.</summary>
        public bool IsFullTrust { get { return true; } }

        internal void InternalSetSize(Size size) { Size = size; }
        internal void InternalSetLocation(Point location) { Location = location; }
    }

    /// <summary>A captioned tile showing one control.</summary>
    [Designer(typeof(Design.UltraTileDesigner))]
    public class UltraTile : Control
    {
        private const int CaptionHeight = 20;
        private Control control;
        private TileState state;
        private string caption;

        public UltraTile()
        {
            Settings = new UltraTileSettings();
            SetStyle(ControlStyles.ResizeRedraw, true);
            Padding = new Padding(1, CaptionHeight, 1, 1);
        }

        public UltraTile(string caption) : this() { Caption = caption; }

        public UltraTilePanel Owner { get; internal set; }
        public UltraTileSettings Settings { get; private set; }

        /// <summary>The tile's settings, those left at their default taken from the panel's.</summary>
        public UltraTileSettings SettingsResolved
        {
            get
            {
                var panel = Owner != null ? Owner.TileSettings : new UltraTileSettings();
                return new UltraTileSettings
                {
                    MaximumSize = Settings.MaximumSize.IsEmpty ? panel.MaximumSize : Settings.MaximumSize,
                    ShowTileShadow = Settings.ShowTileShadow && panel.ShowTileShadow,
                    BorderStyle = Settings.BorderStyle == UIElementBorderStyle.Default ? panel.BorderStyle : Settings.BorderStyle
                };
            }
        }

        public string Caption
        {
            get { return caption; }
            set { caption = value; Invalidate(); }
        }

        public TileState State
        {
            get { return state; }
            set
            {
                if (state == value) return;
                state = value;
                if (Owner != null) Owner.OnTileStateChanged(this);
            }
        }

        /// <summary>The control the tile shows below its caption.</summary>
        public Control Control
        {
            get { return control; }
            set
            {
                if (control != null) Controls.Remove(control);
                control = value;
                if (control != null)
                {
                    control.Dock = DockStyle.Fill;
                    Controls.Add(control);
                }
            }
        }

        /// <summary>The container the tile sits in for its state.</summary>
        public TileContainerPanel ParentTileContainer { get { return Owner != null ? Owner.GetTileContainer(state) : null; } }

        /// <summary>
        /// Never set here, so it is always false: the stub has no dragging of tiles, while
        /// Infragistics' panel lets the user drag a tile to another place.
        /// </summary>
        public bool IsDragging { get; private set; }

        /// <summary>While set, a change of the control is not copied back to the tile's settings.</summary>
        public bool PreventSyncOfControl { get; set; }

        public void ResetPreventSyncOfControl() { PreventSyncOfControl = false; }

        /// <summary>Forgets the tile's place, so the next layout puts it after the others.</summary>
        public void ResetPosition()
        {
            if (Owner == null || !Owner.Tiles.Contains(this)) return;
            Owner.Tiles.Remove(this);
            Owner.Tiles.Add(this);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var header = new Rectangle(0, 0, Width, CaptionHeight);
            using (var brush = new SolidBrush(ControlPaint.Dark(BackColor, 0.05f))) e.Graphics.FillRectangle(brush, header);
            TextRenderer.DrawText(e.Graphics, caption, Font, Rectangle.Inflate(header, -4, 0), ForeColor,
                                  TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
            // Any border style other than None draws the same thin solid ControlDark line, whereas
            // Infragistics draws the style that is chosen.
            if (SettingsResolved.BorderStyle != UIElementBorderStyle.None)
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (e.Y < CaptionHeight) State = state == TileState.Normal ? TileState.Large : TileState.Normal;
        }
    }

    /// <summary>A tile's place in the layout.</summary>
    internal class TileLayoutItem : ILayoutItem
    {
        public TileLayoutItem(UltraTile tile) { Tile = tile; }

        public UltraTile Tile { get; private set; }
        public Size MinimumSize { get { return Tile.Owner.MinimumTileSize; } }
        public Size PreferredSize { get { return Tile.Size; } }
        public bool IsVisible { get { return Tile.Visible; } }
    }

    /// <summary>An empty cell of the grid (or the area a dragged tile would drop on).</summary>
    internal class EmptyTileAreaLayoutItem : ILayoutItem
    {
        public EmptyTileAreaLayoutItem(bool isDropArea) { IsDropArea = isDropArea; }

        public bool IsDropArea { get; private set; }
        public Size MinimumSize { get { return Size.Empty; } }
        public Size PreferredSize { get { return Size.Empty; } }
        public bool IsVisible { get { return true; } }
    }

    [Designer(typeof(Design.UltraTilePanelDesigner))]
    public class UltraTilePanel : Control, ISupportInitialize
    {
        internal static readonly Color DefaultBackColorInternal = SystemColors.Control;
        internal static readonly Size DefaultMinimumTileSize = new Size(100, 80);
        private static readonly UIRole mainRole = new UIRole("TilePanel");

        private readonly TileContainerPanel normal = new TileContainerPanel(TileState.Normal);
        private readonly TileContainerPanel large = new TileContainerPanel(TileState.Large);
        private UltraTilePanelControlUIElement element;
        private int updating;

        public UltraTilePanel()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true);
            Tiles = new TileCollection(this);
            TileSettings = new UltraTileSettings();
            EmptyTileAreasBounds = new List<Rectangle>();
            MinimumTileSize = DefaultMinimumTileSize;
            BackColor = DefaultBackColorInternal;
            BorderStyle = UIElementBorderStyle.Default;
            AnimationsEnabled = true;
            Appearances = new AppearancesCollection();
            normal.BackColor = large.BackColor = Color.Transparent;
            Controls.Add(normal);
            Controls.Add(large);
        }

        public TileCollection Tiles { get; private set; }
        public UltraTileSettings TileSettings { get; private set; }
        public TileContainerPanel TileContainerNormal { get { return normal; } }
        public TileContainerPanel TileContainerLarge { get { return large; } }
        public AppearancesCollection Appearances { get; private set; }
        /// <summary>
        /// Only stored and streamed: tiles jump to their new places at once here, whereas
        /// Infragistics animates their moves when this is set.
        /// </summary>
        public bool AnimationsEnabled { get; set; }
        public UIElementBorderStyle BorderStyle { get; set; }
        public UIElementBorderStyle DropAreaBorderStyle { get; set; }
        public UIElementBorderStyle EmptyTileAreaBorderStyle { get; set; }
        public TileOrientation LargeTileOrientation { get; set; }
        public LargeTilePosition LargeTilePosition { get; set; }
        public int MaximumColumns { get; set; }
        public int MaximumRows { get; set; }
        public int MaximumVisibleLargeTiles { get; set; }
        public int MinimumColumns { get; set; }
        public int MinimumRows { get; set; }
        public Size MinimumTileSize { get; set; }
        /// <summary>
        /// Only stored and streamed: the containers scroll with standard Windows Forms scroll bars,
        /// whereas Infragistics draws its own in the chosen look.
        /// </summary>
        public ScrollBarLook ScrollBarLook { get; set; }

        /// <summary>The type of tile the designer creates.</summary>
        public virtual Type DefaultTileType { get { return typeof(UltraTile); } }

        public virtual UltraTile CreateTile() { return new UltraTile(); }

        public UIElementBorderStyle BorderStyleResolved
        {
            get { return BorderStyle == UIElementBorderStyle.Default ? UIElementBorderStyle.Solid : BorderStyle; }
        }

        public UIRole MainRole { get { return mainRole; } }

        // Set by the layout container while it places the tiles.
        internal Rectangle DropAreaBounds { get; set; }
        internal List<Rectangle> EmptyTileAreasBounds { get; private set; }
        internal Size LogicalCellSize { get; set; }
        internal bool IsInModeChangeOperation { get; private set; }
        internal bool PreventDirtyOfControlElement { get; set; }

        /// <summary>The containers scroll with their own scroll bars, not with ones drawn by the panel.</summary>
        internal bool ShouldDisplayCustomScrollbars { get { return false; } }

        public TileContainerPanel GetTileContainer(TileState state) { return state == TileState.Large ? large : normal; }

        internal void AreScrollBarsVisible(TileState state, out bool horizontalVisible, out bool verticalVisible)
        {
            var container = GetTileContainer(state);
            horizontalVisible = container.HorizontalScroll.Visible;
            verticalVisible = container.VerticalScroll.Visible;
        }

        /// <summary>The part of the client area a state's container takes: large tiles two thirds on their side.</summary>
        internal Rectangle GetContainerRectangle(TileState state)
        {
            var client = ClientRectangle;
            if (client.Width > 2 && client.Height > 2) client.Inflate(-1, -1);
            bool anyLarge = false;
            foreach (UltraTile tile in Tiles) anyLarge |= IsShown(tile) && tile.State == TileState.Large;
            if (!anyLarge) return state == TileState.Normal ? client : Rectangle.Empty;
            int w = client.Width * 2 / 3, h = client.Height * 2 / 3;
            Rectangle largeRect, normalRect;
            switch (LargeTilePosition)
            {
                case LargeTilePosition.Right:
                    largeRect = new Rectangle(client.Right - w, client.Top, w, client.Height);
                    normalRect = new Rectangle(client.Left, client.Top, client.Width - w, client.Height);
                    break;
                case LargeTilePosition.Top:
                    largeRect = new Rectangle(client.Left, client.Top, client.Width, h);
                    normalRect = new Rectangle(client.Left, client.Top + h, client.Width, client.Height - h);
                    break;
                case LargeTilePosition.Bottom:
                    largeRect = new Rectangle(client.Left, client.Bottom - h, client.Width, h);
                    normalRect = new Rectangle(client.Left, client.Top, client.Width, client.Height - h);
                    break;
                default:
                    largeRect = new Rectangle(client.Left, client.Top, w, client.Height);
                    normalRect = new Rectangle(client.Left + w, client.Top, client.Width - w, client.Height);
                    break;
            }
            return state == TileState.Large ? largeRect : normalRect;
        }

        internal void SetTileBounds(UltraTile tile, Rectangle rect) { tile.Bounds = rect; }

        /// <summary>A tile counts as shown unless hidden itself (inside a hidden container it reads as hidden).</summary>
        private static bool IsShown(UltraTile tile) { return tile.Visible || (tile.Parent != null && !tile.Parent.Visible); }

        internal void ResolveAppearance(ref AppearanceData appearance, ref AppearancePropFlags requestedProps)
        {
            if ((requestedProps & AppearancePropFlags.BackColor) != 0 && appearance.BackColor.IsEmpty) appearance.BackColor = BackColor;
            if ((requestedProps & AppearancePropFlags.ForeColor) != 0 && appearance.ForeColor.IsEmpty) appearance.ForeColor = ForeColor;
        }

        internal void OnTileAdded(UltraTile tile)
        {
            tile.Owner = this;
            GetTileContainer(tile.State).Controls.Add(tile);
            LayoutTiles();
        }

        internal void OnTileRemoved(UltraTile tile)
        {
            if (tile.Parent != null) tile.Parent.Controls.Remove(tile);
            tile.Owner = null;
            LayoutTiles();
        }

        internal void OnTileStateChanged(UltraTile tile)
        {
            IsInModeChangeOperation = true;
            try
            {
                GetTileContainer(tile.State).Controls.Add(tile);
                LayoutTiles();
                Refresh();
            }
            finally
            {
                IsInModeChangeOperation = false;
            }
            Invalidate();
        }

        /// <summary>
        /// Places the containers and their tiles: normal tiles in a grid of equal cells (no smaller than the
        /// minimum tile size, within the column and row limits), large ones in a row or column of their own.
        /// </summary>
        public void LayoutTiles()
        {
            if (updating > 0) return;
            EmptyTileAreasBounds.Clear();
            foreach (TileState state in new[] { TileState.Normal, TileState.Large })
            {
                var container = GetTileContainer(state);
                var rect = GetContainerRectangle(state);
                container.Visible = !rect.IsEmpty;
                if (rect.IsEmpty) continue;
                var tiles = new List<UltraTile>();
                foreach (UltraTile tile in Tiles)
                    if (IsShown(tile) && tile.State == state) tiles.Add(tile);
                if (state == TileState.Large && MaximumVisibleLargeTiles > 0 && tiles.Count > MaximumVisibleLargeTiles)
                {
                    foreach (var hidden in tiles.GetRange(MaximumVisibleLargeTiles, tiles.Count - MaximumVisibleLargeTiles)) hidden.State = TileState.Normal;
                    tiles.RemoveRange(MaximumVisibleLargeTiles, tiles.Count - MaximumVisibleLargeTiles);
                }
                container.Bounds = rect;
                ILayoutContainer layout = new TileLayoutContainer(this, state);
                var area = layout.GetBounds(null);
                int columns, rows;
                if (state == TileState.Large)
                {
                    bool horizontal = LargeTileOrientation == TileOrientation.Horizontal;
                    columns = horizontal ? Math.Max(1, tiles.Count) : 1;
                    rows = horizontal ? 1 : Math.Max(1, tiles.Count);
                }
                else
                {
                    columns = Math.Max(1, (int)Math.Ceiling(Math.Sqrt(tiles.Count)));
                    columns = Math.Max(columns, MinimumColumns);
                    if (MaximumColumns > 0) columns = Math.Min(columns, MaximumColumns);
                    rows = Math.Max(1, (tiles.Count + columns - 1) / columns);
                    rows = Math.Max(rows, MinimumRows);
                    if (MaximumRows > 0 && rows > MaximumRows) { rows = MaximumRows; columns = Math.Max(columns, (tiles.Count + rows - 1) / rows); }
                }
                // Cells are sized only from the container area, the column and row counts and, for
                // normal tiles, the minimum tile size. No tile's resolved MaximumSize caps them
                // here, unlike Infragistics, which keeps a tile within its maximum size.
                var cell = new Size(Math.Max(area.Width / columns, state == TileState.Normal ? MinimumTileSize.Width : 0),
                                    Math.Max(area.Height / rows, state == TileState.Normal ? MinimumTileSize.Height : 0));
                for (int i = 0; i < columns * rows; i++)
                {
                    var cellRect = new Rectangle(area.X + (i % columns) * cell.Width, area.Y + (i / columns) * cell.Height, cell.Width, cell.Height);
                    cellRect.Inflate(-2, -2);
                    layout.PositionItem(i < tiles.Count ? (ILayoutItem)new TileLayoutItem(tiles[i]) : new EmptyTileAreaLayoutItem(false), cellRect, null);
                }
            }
            if (!PreventDirtyOfControlElement) Invalidate();
        }

        public void BeginUpdate() { updating++; }

        public void EndUpdate()
        {
            if (updating > 0 && --updating == 0) LayoutTiles();
        }

        public void BeginInit() { BeginUpdate(); }
        public void EndInit() { EndUpdate(); }

        /// <summary>A designer transaction of the given name, when the panel is sited on a design surface.</summary>
        internal DesignerTransaction CreateTransaction(string description)
        {
            var host = Site != null ? (IDesignerHost)Site.GetService(typeof(IDesignerHost)) : null;
            return host != null ? host.CreateTransaction(description) : null;
        }

        /// <summary>Writes the settings the streamer reads back.</summary>
        internal void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("AnimationsEnabled", AnimationsEnabled);
            info.AddValue("Appearances", Appearances);
            info.AddValue("BackColorInternal", BackColor);
            info.AddValue("BorderStyle", BorderStyle);
            info.AddValue("DropAreaBorderStyle", DropAreaBorderStyle);
            info.AddValue("EmptyTileAreaBorderStyle", EmptyTileAreaBorderStyle);
            info.AddValue("LargeTileOrientation", LargeTileOrientation);
            info.AddValue("LargeTilePosition", LargeTilePosition);
            info.AddValue("MaximumColumns", MaximumColumns);
            info.AddValue("MaximumRows", MaximumRows);
            info.AddValue("MaximumVisibleLargeTiles", MaximumVisibleLargeTiles);
            info.AddValue("MinimumColumns", MinimumColumns);
            info.AddValue("MinimumRows", MinimumRows);
            info.AddValue("MinimumTileSize", MinimumTileSize);
            info.AddValue("TileSettings", TileSettings);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            LayoutTiles();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (element == null) element = new UltraTilePanelControlUIElement(this);
            element.Rect = ClientRectangle;
            element.Draw(e.Graphics, e.ClipRectangle);
            // As on the tiles, every resolved style other than None draws the same thin solid
            // ControlDark line; Infragistics draws the chosen style.
            if (BorderStyleResolved != UIElementBorderStyle.None)
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
        }
    }
}

namespace Infragistics.Win.Misc.Design
{
    /// <summary>Designer of a tile container: lets the tile panel's designer pass drops and new tools on to it.</summary>
    internal class TileContainerPanelDesigner : System.Windows.Forms.Design.ParentControlDesigner
    {
        internal void InternalOnDragEnter(DragEventArgs de) { OnDragEnter(de); }
        internal void InternalOnDragDrop(DragEventArgs de) { OnDragDrop(de); }
        internal void InternalOnDragLeave(DragEventArgs de) { OnDragLeave(de); }

        internal IComponent[] InternalCreateToolCore(System.Drawing.Design.ToolboxItem tool, int x, int y, int width, int height, bool hasLocation, bool hasSize)
        {
            return CreateToolCore(tool, x, y, width, height, hasLocation, hasSize);
        }
    }
}
