using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Security.Permissions;

using Infragistics.Win.Design;
using Infragistics.Win.Misc;
using Infragistics.Shared;

namespace Infragistics.Win.Misc.Design
{
    #region UltraTilePanelDesigner

    /// <summary>
    /// The designer requires full trust from callers and from derived types.
    /// </summary>
    [PermissionSetAttribute(SecurityAction.LinkDemand, Name = "FullTrust")]
    [PermissionSetAttribute(SecurityAction.InheritanceDemand, Name = "FullTrust")]
    internal class UltraTilePanelDesigner : UltraParentControlDesigner
    {
        #region Private Data Members

        private IComponentChangeService componentChangeService;
        private IDesignerHost designerHost;
        private DesignerActionListCollection actionLists;
        private UndoEngine hookedUndoEngine;
        private UltraTile preCreatedTile;
        private DesignerVerb addTileVerb;
        private bool verbsAdded;
        private TileContainerPanelDesigner tileContainerNormalDesigner;
        private TileContainerPanelDesigner tileContainerLargeDesigner;
        private UltraTilePanel tilePanel;

        #endregion Private Data Members

        #region Base class overrides

        /// <summary>
        /// Called when a drag-and-drop object is dropped onto the control designer view.
        /// </summary>
        /// <param name="de">The DragEventArgs.</param>
        protected override void OnDragDrop(DragEventArgs de)
        {
            // The container designers are looked up lazily, because they may not exist yet when
            // Initialize runs.
            this.VerifyClientAreaDesigner();

            // A drop on the panel is passed through a complete enter, drop and leave sequence on
            // the normal container's designer, so that the container sees a whole drag operation.
            if (null != this.tileContainerNormalDesigner)
            {
                this.tileContainerNormalDesigner.InternalOnDragEnter(de);
                this.tileContainerNormalDesigner.InternalOnDragDrop(de);
                this.tileContainerNormalDesigner.InternalOnDragLeave(de);
            }
            else
                base.OnDragDrop(de);
        }

        /// <summary>
        /// Paints over the design-mode user interface (UI), and extends its drawing capability to all classes derived from the <see cref="System.Windows.Forms.Control" /> class.
        /// </summary>
		/// <param name="pe">The <see cref="System.Windows.Forms.PaintEventArgs"/> instance containing the event data.</param>
        /// <remarks>
        /// <para class="body">
        /// By default, only controls that implement <see cref="System.ComponentModel.Design.IDesigner"/> will display a designer UI. The UI is background color of the control with a one pixel dotted line <see cref="System.Windows.Forms.Control.ForeColor"/> border around the control. If you provide a custom desinger for a control and set <see cref="System.Windows.Forms.ComponentDesigner.EnableDesignMode"/> to <b>true</b>, the UI will be the background color with a foreground etched border. This method is the appropriate location to add custom design-mode UI for a control.
        /// </para>
        /// </remarks>
        protected override void OnPaintAdornments(PaintEventArgs pe)
        {
            // The dashed border goes down before the base adornments so that those adornments are
            // painted over it.
            this.DrawBorder(pe, Point.Empty);
            base.OnPaintAdornments(pe);
        }

        /// <summary>
        /// Called after the designer has finished setting up.
        /// </summary>
        /// <param name="component">The component being initialized.</param>
        /// <remarks>
        /// <para class="body">
        /// <b>Initialize</b> is called once the designer has had a chance to initialize itself along with the component itself. Designers are initialized after their components, so components can react to <see cref="System.ComponentModel.Design.ComponentDesigner.Initialize"/>.
        /// </para>
        /// </remarks>
        public override void Initialize(IComponent component)
        {
            // Site is used here without a null check, so this designer expects a sited component.
            base.Initialize(component);

            this.designerHost = (IDesignerHost)component.Site.GetService(typeof(IDesignerHost));
            this.componentChangeService = (IComponentChangeService)component.Site.GetService(typeof(IComponentChangeService));
            if (null != this.componentChangeService)
            {
                this.componentChangeService.ComponentRemoving += new ComponentEventHandler(OnComponentRemoving);
                this.componentChangeService.ComponentRemoved += new ComponentEventHandler(OnComponentRemoved);
            }

            this.tilePanel = component as UltraTilePanel;

            // Exposing both containers lets controls be placed into them at design time under
            // these names.
            base.EnableDesignMode(this.tilePanel.TileContainerNormal, "TileContainerNormal");
            base.EnableDesignMode(this.tilePanel.TileContainerLarge, "TileContainerLarge");

            // Hook into the Undo/Redo events.
            //
            this.HookUndoEngine();
            // If the undo engine is not available yet, hooking is tried again the first time the
            // host is activated.
            if (null == this.hookedUndoEngine && null != this.designerHost)
                this.designerHost.Activated += OnDesignerHostActivated;
        }

        /// <summary>
        /// Releases the resources used by the designer.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the undo engine and component-change handlers that were attached in
                // Initialize.
                this.UnhookUndoEngine();

                if (null != this.componentChangeService)
                {
                    this.componentChangeService.ComponentRemoving -= new ComponentEventHandler(OnComponentRemoving);
                    this.componentChangeService.ComponentRemoved -= new ComponentEventHandler(OnComponentRemoved);
                    this.componentChangeService = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets data applicable to this Designer when the associated component is requesting <see cref="System.ComponentModel.Design.DesignerActionListCollection"/> or when the user clicks this component's Smart Tag.
        /// </summary>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                // The action list is built once and then reused on every later request.
                if (null == actionLists)
                {
                    actionLists = new DesignerActionListCollection();
                    actionLists.Add(new UltraTilePanelActionList((this.Control as UltraTilePanel), this));
                }

                return actionLists;
            }
        }

        /// <summary>
        /// When this is set, the next CreateTile call returns this tile instead of creating one,
        /// and then clears it.
        /// </summary>
        internal UltraTile PreCreatedTile
        {
            get { return this.preCreatedTile; }
            set { this.preCreatedTile = value; }
        }

        /// <summary>
        /// Creates a component or a set of components from a Microsoft Visual Studio Toolbox item.
        /// </summary>
        /// <param name="tool">The Microsoft Visual Studio Toolbox item to create the component from.</param>
        /// <param name="x">The x-coordinate relative to the location where the component was dropped. If <see cref="System.Windows.Forms.ToolboxItem.DisplayName"/> is "(paste)", the x-coordinate is relative to the clipboard copy location. To retrieve the relative clipboard location, call <see cref="M:System.ComponentModel.Design.ComponentDesigner.GetClipboardDataOffset"/>.</param>
        /// <param name="y">The y-coordinate relative to the location where the component was dropped. If <see cref="System.Windows.Forms.ToolboxItem.DisplayName"/> is "(paste)", the y-coordinate is relative to the clipboard copy location. To retrieve the relative clipboard location, call <see cref="M:System.ComponentModel.Design.ComponentDesigner.GetClipboardDataOffset"/>.</param>
        /// <param name="width">The width of the component. Valid only when the <paramref name="hasSize"/> parameter is true.</param>
        /// <param name="height">The height of the component. Valid only when the <paramref name="hasSize"/> parameter is true.</param>
        /// <param name="hasLocation">true if the component has a specific location; false if the component was not placed with a designated x-coordinate and y-coordinate.</param>
        /// <param name="hasSize">true if the component has a specific width and height; false if the component was not placed with a designated width and height.</param>
        /// <returns>
        /// An <see cref="T:System.ComponentModel.IComponent"/> that is the newly created component or null if the component was not created.
        /// </returns>
        protected override System.ComponentModel.IComponent[] CreateToolCore(System.Drawing.Design.ToolboxItem tool, int x, int y, int width, int height, bool hasLocation, bool hasSize)
        {
            // Toolbox drops are routed to the normal container's designer, so new components land
            // in that container.
            this.VerifyClientAreaDesigner();

            if (null != this.tileContainerNormalDesigner)
                return this.tileContainerNormalDesigner.InternalCreateToolCore(tool, x, y, width, height, hasLocation, hasSize);

            return base.CreateToolCore(tool, x, y, width, height, hasLocation, hasSize);
        }

        /// <summary>
        /// Gets a parent for a component.
        /// </summary>
        /// <param name="component">The component that the control holding it should be parented to.</param>
        /// <returns>A control parent for the given component.</returns>
        protected override Control GetParentForComponent(IComponent component)
        {
            Control control = this.GetControl(component);
            if (null == control)
                // If this component does not have a Control, then it is probably a class like
                // FontSizeConverter, so let the base class support it.
                //
                return base.GetParentForComponent(component);

            // If the component being parented is an UltraTile, then the tilePanel needs to inore any
            // new tile that is supposed to be distributed between the two containers.
            //
            UltraTile tile = control as UltraTile;

            // A tile being parented is forced to the normal state and its position is reset before
            // it joins the Tiles collection.
            if (null != tile)
            {
                tile.State = TileState.Normal;
                tile.ResetPosition();
                this.tilePanel.Tiles.Add(tile);

                // Layout Tiles after the control has been drawn. We can't call this.tilePanel.LayoutTiles()
                // when the tiles are added because the tile container is not created then and
                // GetTileContainer will create one creating issues.
                // 
                this.tilePanel.BeginInvoke(new MethodInvoker(this.tilePanel.LayoutTiles));

                // The tile is parented to its own state container rather than to the panel itself.
                return tile.ParentTileContainer;
            }

            // If the control being pushed into the UltraTilePanel is not an UltraTile, we'll
            // create an UltraTile for it automatically.
            //
            tile = this.AddTile(control);
            // If tile creation failed, AddTile has already cancelled the transaction and reported
            // the error, so the control falls back to the base parenting.
            if (null == tile)
                return base.GetParentForComponent(component);

            // Tell the Tile not to synchronize the Control, because we'll get it as the 
            // component next (the object being designed).
            //
            tile.PreventSyncOfControl = true;

            // Tell the tile to start syncing the Control again at the next OnIdle.
            this.tilePanel.BeginInvoke(new MethodInvoker(tile.ResetPreventSyncOfControl));

            return tile;
        }

        #endregion Base class overrides

        #region ActionLists

        [PermissionSetAttribute(SecurityAction.LinkDemand, Name = "FullTrust")]
        [PermissionSetAttribute(SecurityAction.InheritanceDemand, Name = "FullTrust")]
        public class UltraTilePanelActionList : UltraActionListBase<UltraTilePanel>
        {
            private UltraTilePanelDesigner designer;

            public UltraTilePanelActionList(UltraTilePanel product, UltraTilePanelDesigner designer) : base(product)
            {
                this.designer = designer;
            }

            protected override void CreateActionItems(DesignerActionItemCollection actionItems)
            {
                this.AddActionPropertyItem(actionItems, "LargeTileOrientation", SR.GetString("UltraTileActionList_P_LargeTileOrientation_DisplayName"), "LargeTileOrientation");
                this.AddActionPropertyItem(actionItems, "LargeTilePosition", SR.GetString("UltraTileActionList_P_LargeTilePosition_DisplayName"), "LargeTilePosition");
                this.AddActionPropertyItem(actionItems, "MaximumVisibleLargeTiles", SR.GetString("UltraTileActionList_P_MaximumVisibleLargeTiles_DisplayName"), "MaximumVisibleLargeTiles");

                this.AddActionMethodItem(actionItems, this, "AddTile", SR.GetString("DesignTime_AddTile"));

                // The label shows the action the command will perform: undock while the panel is
                // filled, otherwise dock.
                string changeDock = this.Product.Dock == DockStyle.Fill ?
                                        SR.GetString("UltraTilePanelActionList_M_ChangeDock_DisplayName_Undock") :
                                        SR.GetString("UltraTilePanelActionList_M_ChangeDock_DisplayName_Dock");

                this.AddActionMethodItem(actionItems, this, "ChangeDock", changeDock);
            }

            #region Action List Methods

            public void AddTile()
            {
                this.designer.AddTile(null);
            }

            public void ChangeDock()
            {
                // Dock is read and written through its property descriptor so the change is
                // recorded by the designer, and the smart-tag panel is then refreshed so the label
                // flips.
                DockStyle dock = (DockStyle)this.GetPropertyDescriptor("Dock").GetValue(this.Product);
                DockStyle newDock = (DockStyle)(dock == DockStyle.Fill ? DockStyle.None : DockStyle.Fill);

                this.GetPropertyDescriptor("Dock").SetValue(this.Product, newDock);

                this.RefreshSmartTagPanel();
            }

            public TileOrientation LargeTileOrientation
            {
                get
                {
                    return this.GetValueTypeValue<TileOrientation>("LargeTileOrientation");
                }
                set
                {
                    this.SetValue("LargeTileOrientation", value);
                }
            }

            public LargeTilePosition LargeTilePosition
            {
                get
                {
                    return this.GetValueTypeValue<LargeTilePosition>("LargeTilePosition");
                }
                set
                {
                    this.SetValue("LargeTilePosition", value);
                }
            }

            public int MaximumVisibleLargeTiles
            {
                get
                {
                    return this.GetValueTypeValue<int>("MaximumVisibleLargeTiles");
                }
                set
                {
                    this.SetValue("MaximumVisibleLargeTiles", value);
                }
            }

            #endregion Action List Methods
        }

        #endregion ActionLists

        #region DesignerVerbs

        #region AddTileVerb

        /// <summary>
        /// Created once, so Verbs always adds this same instance.
        /// </summary>
        internal DesignerVerb AddTileVerb
        {
            get
            {
                if (null == this.addTileVerb)
                {
                    this.addTileVerb = new DesignerVerb(SR.GetString("DesignTime_AddTile"), new EventHandler(this.AddTile));
                }

                return this.addTileVerb;
            }
        }

        internal void AddTile(object sender, EventArgs e)
        {
            UltraTile tile = this.AddTile(null);
            if (null == tile)
                return;

            // Select the newly created tile
            //
            ISelectionService selSvc = (ISelectionService)this.GetService(typeof(ISelectionService));
            if (null != selSvc)
                selSvc.SetSelectedComponents(new Component[] { tile }, SelectionTypes.Replace);
        }

        #endregion AddTileVerb

        #region AddTile 

        /// <summary>
        /// Creates a tile, optionally holding tileContent, inside one designer transaction. On any
        /// exception the transaction is cancelled, the error is shown, and null is returned.
        /// </summary>
        internal UltraTile AddTile(Control tileContent)
        {
            DesignerTransaction transaction = null;

            try
            {
                transaction = this.tilePanel.CreateTransaction(SR.GetString("DesignTime_AddTile"));

                UltraTile tile = this.CreateTile();
                PropertyDescriptorCollection tileProps = TypeDescriptor.GetProperties(tile);

                // Set the tile's content
                //
                if (null != tileContent)
                {
                    // Control and Caption are set through their property descriptors when present,
                    // so the changes are recorded by the designer; a direct assignment is the
                    // fallback.
                    PropertyDescriptor controlPropDesc = tileProps["Control"];
                    if (null != controlPropDesc)
                        controlPropDesc.SetValue(tile, tileContent);
                    else
                        tile.Control = tileContent;
                }

                this.tilePanel.Tiles.Add(tile);

                // Initially set the Caption to the Name of the content
                string caption = null;
                if (null != tileContent)
                    caption = tileContent.Name;
                else if (null != tile.Site)
                    caption = tile.Site.Name;

                if (null != caption)
                {
                    PropertyDescriptor captionPropDesc = tileProps["Caption"];
                    if (null != captionPropDesc)
                        captionPropDesc.SetValue(tile, caption);
                    else
                        tile.Caption = caption;
                }

                if (null != transaction)
                    transaction.Commit();

                // Runs only after the commit, so the selection glyphs are refreshed for the new
                // tile.
                this.DirtySelectionGlyphs();

                return tile;
            }
            catch (Exception ex)
            {
                if (null != transaction)
                    transaction.Cancel();

                IUIService ui = (IUIService)this.GetService(typeof(IUIService));
                if (null != ui)
                    ui.ShowError(ex);
            }

            return null;
        }

        /// <summary>
        /// Prefers the pre-created tile, then one made by the designer host from DefaultTileType,
        /// and last the panel's own CreateTile added to the host container.
        /// </summary>
        internal UltraTile CreateTile()
        {
            try
            {
                if (null != this.preCreatedTile)
                    return this.preCreatedTile;

                UltraTile tile = null;

                if (null != this.designerHost)
                    tile = this.designerHost.CreateComponent(this.tilePanel.DefaultTileType) as UltraTile;

                if (null == tile)
                {
                    tile = this.tilePanel.CreateTile();
                    designerHost.Container.Add(tile);
                }

                return tile;
            }
            finally
            {
                // Cleared in finally, so a pre-created tile is handed out at most once, even if
                // creation throws.
                this.preCreatedTile = null;
            }
        }

        #endregion AddTile

        #region DesignerVerbs

        /// <summary>
        /// A collection of <see cref="DesignerVerb"/> objects supported by this designer.
        /// </summary>
        public override DesignerVerbCollection Verbs
        {
            get
            {
                DesignerVerbCollection verbs = base.Verbs;

                // The verb is added only once, because the base collection is returned again on
                // every later call.
                if (false == this.verbsAdded && null != verbs)
                {
                    verbs.Add(this.AddTileVerb);
                    this.verbsAdded = true;
                }

                return verbs;
            }
        }
        #endregion DesignerVerbs

        #endregion DesignerVerbs

        #region Internal Methods

        internal IComponent[] InternalCreateToolCore(ToolboxItem tool, int x, int y, int width, int height, bool hasLocation, bool hasSize)
        {
            return this.CreateToolCore(tool, x, y, width, height, hasLocation, hasSize);
        }

        internal Control InternalGetParentForComponent(IComponent component)
        {
            return this.GetParentForComponent(component);
        }

        #endregion Internal Methods

        #region Private Methods

        private void HookUndoEngine()
        {
            this.hookedUndoEngine = (UndoEngine)this.GetService(typeof(UndoEngine));
            if (null == hookedUndoEngine)
                return;

            this.hookedUndoEngine.Undoing += new EventHandler(this.OnUndoEngineUndoing);
            this.hookedUndoEngine.Undone += new EventHandler(this.OnUndoEngineUndone);
        }

        private void UnhookUndoEngine()
        {
            if (null == this.hookedUndoEngine)
                return;

            // hookedUndoEngine is not cleared here, so a second call would detach the same
            // handlers again.
            this.hookedUndoEngine.Undoing -= this.OnUndoEngineUndoing;
            this.hookedUndoEngine.Undone -= this.OnUndoEngineUndone;
        }

        private void OnUndoEngineUndoing(object sender, EventArgs e)
        {
            // Undoing and Undone bracket the undo inside BeginInit and EndInit, so the panel
            // processes the restored state as one batch.
            this.tilePanel.BeginInit();
        }

        private void OnUndoEngineUndone(object sender, EventArgs e)
        {
            this.tilePanel.EndInit();

            ISelectionService selSvc = (ISelectionService)this.GetService(typeof(ISelectionService));
            if (null != selSvc)
            {
                UltraTile tile = selSvc.PrimarySelection as UltraTile;

                if (null != tile && this.tilePanel.Tiles.Contains(tile))
                {
                    // After an undo, a selected tile outside the visible area is scrolled into
                    // view and its glyphs are redrawn.
                    if (false == this.tilePanel.ClientRectangle.Contains(tile.Bounds))
                    {
                        tile.ParentTileContainer.ScrollControlIntoView(tile);
                        this.DirtySelectionGlyphs();
                    }
                }
            }
        }

        private void OnDesignerHostActivated(object sender, System.EventArgs e)
        {
            // This handler detaches itself, so it runs only on the first activation.
            if (sender is IDesignerHost)
                ((IDesignerHost)sender).Activated -= this.OnDesignerHostActivated;

            this.HookUndoEngine();
        }

        private void OnComponentRemoving(object sender, ComponentEventArgs e)
        {
            UltraTile ultraTile = e.Component as UltraTile;

            if (null != ultraTile && this.tilePanel.Tiles.Contains(ultraTile))
            {
                // Every tile and the Tiles property are reported as changing before the removal,
                // so undo can restore the whole set.
                for (int i = 0; i < this.tilePanel.Tiles.Count; i++)
                    this.componentChangeService.OnComponentChanging(this.tilePanel.Tiles[i], null);

                this.componentChangeService.OnComponentChanging(this.tilePanel, TypeDescriptor.GetProperties(this.tilePanel)["Tiles"]);

                // Paired with the EndUpdate call in OnComponentRemoved; both run only for tiles
                // this panel contains.
                this.tilePanel.BeginUpdate();
            }
        }

        private void OnComponentRemoved(object sender, ComponentEventArgs e)
        {
            UltraTile ultraTile = e.Component as UltraTile;

            if (null != ultraTile && this.tilePanel.Tiles.Contains(ultraTile))
            {
                this.tilePanel.Tiles.Remove(ultraTile);
                this.tilePanel.EndUpdate();
            }
        }

        private void VerifyClientAreaDesigner()
        {
            if (null != this.tileContainerNormalDesigner)
                return;

            // The casts assume the host returns container-panel designers for both containers.
            this.tileContainerNormalDesigner = (TileContainerPanelDesigner)this.designerHost.GetDesigner(this.tilePanel.TileContainerNormal);
            this.tileContainerLargeDesigner = (TileContainerPanelDesigner)this.designerHost.GetDesigner(this.tilePanel.TileContainerLarge);
        }

        internal void DirtySelectionGlyphs()
        {
            UltraTilePanelDesigner.DirtySelectionGlyphs(this.tilePanel, (ISelectionService)this.GetService(typeof(ISelectionService)));

            // Need to force a redraw of the parent.
            //
            this.tilePanel.Refresh();
        }

        internal static void DirtySelectionGlyphs(UltraTilePanel tilePanel, ISelectionService selectionService)
        {
            // Does nothing when the panel or the selection service is null, or when nothing is
            // selected.
            if (null == tilePanel || null == selectionService)
                return;

            // If any tiles are selected, set the selection to that set of tiles again 
            // which will require them to get initialized.
            //
            ICollection selectedComponents = selectionService.GetSelectedComponents();

            if (selectedComponents == null || selectedComponents.Count <= 0)
                return;

            foreach (object component in selectedComponents)
            {
                UltraTile tile = component as UltraTile;

                // The selection is reset at most once, and only when it includes a tile owned by
                // this panel.
                if (null != tile && tile.Owner == tilePanel)
                {
                    // first clear it..
                    selectionService.SetSelectedComponents(new Component[0], SelectionTypes.Replace);

                    // then set it to what they were..
                    selectionService.SetSelectedComponents(selectedComponents, SelectionTypes.Replace);
                    return;
                }
            }
        }

        internal void DrawBorder(System.Windows.Forms.PaintEventArgs pe, Point borderOrigin)
        {
            // The dashed design-time outline is drawn only when the panel itself shows no border.
            if (this.tilePanel.BorderStyleResolved != UIElementBorderStyle.None)
                return;

            using (Pen pen = new Pen(this.BorderColor))
            {
                pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                Rectangle rect = new Rectangle(borderOrigin, this.Control.ClientSize);
                // Shrunk by one pixel so that the right and bottom edges of the rectangle fall
                // inside the client area.
                rect.Width -= 1;
                rect.Height -= 1;
                pe.Graphics.DrawRectangle(pen, rect);
            }
        }
        #endregion Private Methods

		#region Properties

        private Color BorderColor
        {
            get
            {
                Color color = this.Control.BackColor;
                // Picks a contrasting color: dark backgrounds get a lighter border, light
                // backgrounds a darker one.
                if (color.GetBrightness() < 0.5)
                    return ControlPaint.Light(color);
                else
                    return ControlPaint.Dark(color);				
            }
        }

		#endregion Properties
    }

    #endregion UltraTilePanelDesigner
}
