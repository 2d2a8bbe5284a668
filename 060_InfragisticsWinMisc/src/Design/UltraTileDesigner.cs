using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Collections.Generic;

using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;

using System.Security.Permissions;

using Infragistics.Win.Design;
using Infragistics.Win.Misc;

using Infragistics.Shared;
using Infragistics.Win;

namespace Infragistics.Win.Misc.Design
{
	#region UltraTileDesigner

	/// <summary>
	/// The same full-trust demands are declared on the nested action list type, so callers of
	/// either type face the same check.
	/// </summary>
	[System.Security.Permissions.PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
	[System.Security.Permissions.PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
	internal class UltraTileDesigner : UltraParentControlDesigner // ControlDesigner
	{
		#region UltraTileActionList

		[System.Security.Permissions.PermissionSet(SecurityAction.InheritanceDemand, Name="FullTrust")]
		[System.Security.Permissions.PermissionSet(SecurityAction.LinkDemand, Name="FullTrust") ]
		public class UltraTileActionList : UltraActionListBase<UltraTile>
		{
			#region Member Variables

				private UltraTileDesigner designer;

			#endregion // Member Variables

			#region Constructor

				/// <summary>
				/// The designer is kept so that RemoveTile can reach the designer's private removal
				/// handler.
				/// </summary>
				public UltraTileActionList(UltraTile product, UltraTileDesigner designer)
					: base(product)
				{
					this.designer = designer;
				}

			#endregion // Constructor

			#region CreateActionItems

				/// <summary>
				/// Adds the action items for UltraTileActionList.
				/// </summary>
				/// <param name="actionItems"></param>
				protected override void CreateActionItems(DesignerActionItemCollection actionItems)
				{
					base.AddActionPropertyItem(actionItems, "Caption", SR.GetString("UltraTileActionList_P_Caption_DisplayName"), "Caption");
					base.AddActionPropertyItem(actionItems, "Control", SR.GetString("UltraTileActionList_P_Control_DisplayName"), "Control");

					// There is no default remove method that is invoked
					//
                    base.AddActionMethodItem(actionItems, this, "RemoveTile", SR.GetString("DesignTime_RemoveTile"), null, null);
				}

			#endregion // CreateActionItems

			#region Action Properties

				/// <summary>
				/// Returns or sets the text displayed in the UltraTile
				/// </summary>
				public String Caption
				{
					get { return this.GetReferenceTypeValue<String>("Caption"); }
					set { this.SetValue("Caption", value); }
				}

				/// <summary>
				/// Gets or sets the control displayed in the UltraTile
				/// </summary>
				[TypeConverter(typeof(ControlPropertyTypeConverter))]
				public Control Control
				{
					get { return this.GetReferenceTypeValue<Control>("Control"); }
					set { this.SetValue("Control", value); }
				}
				#endregion // Action Properties

			#region Action Methods

				/// <summary>
				/// Removes the tile.
				/// </summary>
				public void RemoveTile()
				{
					this.designer.RemoveTile(this, EventArgs.Empty);
				}

			#endregion Action Methods
		}

		#endregion // UltraTileActionList

		#region Private Member Variables

			DesignerActionListCollection actionLists;
			DesignerVerb addTileVerb;
			DesignerVerb removeTileVerb;			
			UltraTile tile;
			IDesignerHost designerHost;
			bool verbsAdded;
			bool isInRightClickOperation;
			UltraTilePanelDesigner tilePanelDesigner;

			// Keep track of the last control we verified we could parent to.
			// 
			private WeakReference lastCheckedCanParentControl;

		#endregion // Private Member Variables
			
		#region ActionLists Override

		/// <summary>
		/// Returns the design-time action lists supported by the associated component. 
		/// </summary>
		public override DesignerActionListCollection ActionLists
		{
			// The collection is built once on first request and the same instance is returned
			// after that.
			get
			{
				if (this.actionLists == null)
				{
					this.actionLists = new DesignerActionListCollection();
					this.actionLists.Add(new UltraTileActionList(this.Control as UltraTile, this));
				}

				return this.actionLists;

			}
		}

		#endregion ActionLists Override

		#region Verbs Override

			public override DesignerVerbCollection Verbs
			{
				get
				{
					// The verbs are added to the collection that the base returns. The Contains
					// check and the verbsAdded flag stop a verb from being added twice on repeated
					// reads.
					DesignerVerbCollection verbs = base.Verbs;

					// This stays null until the tile has an owner panel, so each read tries again
					// until the panel designer is found.
					DesignerVerb verb = this.AddTileVerb;
					if (verb != null && !verbs.Contains(verb))
						verbs.Add(verb);

					// we need some special handling for
					// the always available verbs since we 
					// don't always want to see them or we 
					// never want to see them in all pages
					//
					if (!this.verbsAdded && verbs != null)
					{
						verbs.Add(this.RemoveTileVerb);

						this.verbsAdded = true;
					}

					return verbs;
				}
			}

		#endregion	// Verbs Override

		#region SelectionRules Override

		public override SelectionRules SelectionRules 
		{
			// Only Visible is returned, so no move or resize handles appear.
			get { return SelectionRules.Visible; }
		}

		#endregion	// SelectionRules Override	

		#region CanBeParentedTo Override

		public override bool CanBeParentedTo(IDesigner parentDesigner)
		{
			// A tile may be dropped only into another tile or into a tile panel, and the base
			// rules must also allow it.
			return
				(parentDesigner is UltraTileDesigner || parentDesigner is UltraTilePanelDesigner) &&
				base.CanBeParentedTo(parentDesigner);
		}

		#endregion CanBeParentedTo Override

		#region CanParent Override

		public override bool CanParent(Control control)
		{
			// The control is held through a weak reference so that this check does not keep a
			// removed control alive. OnDragDrop reads it back to tell whether the drop is the
			// tile's own hosted control.
			this.lastCheckedCanParentControl = new WeakReference(control);

			return base.CanParent(control);
		}

		#endregion CanParent Override

		#region CreateToolCore


		protected override IComponent[] CreateToolCore(ToolboxItem tool, int x, int y,
			int width, int height, bool hasLocation, bool hasSize)
		{
			
			//If the Tile has a Custom Control then the custom control goes in the Tile and thus we would call the 
			//UltraTilePanel Designer so that the Tile will be automatically positioned at the client's intended 
			//tiling location. If the custom control does not have a Tile we shoudl call the base so that the 
			//custom control will not automatically be tiled. Ultimately, the issue is simple, if the custom
			//control is in In the Tile then we want to tile it otherwise, we do not want to tile it.
			
			if (null != tile.Control)
			{
				// The panel designer is looked up on demand because the tile may have had no owner
				// when it was initialized.
				this.VerifyTilePanelDesigner();
				if (null != this.tilePanelDesigner)
				{
					// In the scenarios where you drag a control into the tile (i.e. where tile.Control is not null)
					// the designer should be the UltraTilePanelDesigner and not this one so we handle it like we do
					// the container.
					//
					return this.tilePanelDesigner.InternalCreateToolCore(tool, x, y, width, height, hasLocation, hasSize);
				}
			}

			return base.CreateToolCore(tool, x, y, width, height, hasLocation, hasSize);
		}


		#endregion CreateToolCore

		#region GetGlyphs

		// Because this.IsDragging is left overed to true while the
		// associated tile fades out don't return any glyphs while that
		// is in process.
		public override GlyphCollection GetGlyphs( GlyphSelectionType selectionType )
		{
			// Returning null while the tile is dragging keeps selection glyphs off a tile that is
			// fading out.
			if (this.tile.IsDragging)
				return null;

			return base.GetGlyphs( selectionType );
		}

		#endregion GetGlyphs

		#region GetHitTest

		protected override bool GetHitTest(Point point)
		{
			// Don't let mouse interact with control while menu is up
			if (this.isInRightClickOperation  )
				return false;

		    return true;
		}

		#endregion GetHitTest

		#region GetParentForComponent

		protected override Control GetParentForComponent(IComponent component)
		{
			Control c = this.GetControl(component);

			// When the tile already hosts a control, or the component is itself a tile, the owner
			// panel's designer chooses the parent. Without a panel designer, the base decides.
			if (this.tile.Control != null || c is UltraTile)
			{
				this.VerifyTilePanelDesigner();

				if (null != this.tilePanelDesigner)
					return this.tilePanelDesigner.InternalGetParentForComponent(component);
			}

			return base.GetParentForComponent(component);
		}

		#endregion GetParentForComponent

		#region Initialize

		public override void Initialize(IComponent component)
		{
			// The tile is captured before base.Initialize in case the base calls back into
			// overrides that read it.
			this.tile = component as UltraTile;

			base.Initialize(component);

			this.designerHost = (IDesignerHost)component.Site.GetService(typeof(IDesignerHost));

			// The handler lets the panel designer be found once the tile is placed in an owner.
			// VerifyTilePanelDesigner removes it again after that.
			this.tile.ParentChanged += new EventHandler(OnTileParentChanged);

			this.VerifyTilePanelDesigner();
		}

		#endregion Initialize

		#region OnDragDrop

		protected override void OnDragDrop(DragEventArgs de)
		{
			Control c = (Control)Utilities.GetWeakReferenceTarget(this.lastCheckedCanParentControl);

			// When dropping a control onto a tile we need to make sure that tile is appropriate. If its
			// not then we need to delegate to the associated area panel.
			// 
			if (this.tile.Owner != null && this.tile.Control != null &&
				this.tile.Control != c)
			{
				// The drop goes to the owner's TileContainerNormal designer as a full enter, drop
				// and leave sequence, so that designer's drag state is set up and cleared around
				// the drop. If there is no such designer, the base handles it.
				TileContainerPanelDesigner cd = this
					.designerHost.GetDesigner(this.tile.Owner.TileContainerNormal) as TileContainerPanelDesigner;

				if (cd != null)
				{
					cd.InternalOnDragEnter(de);

					cd.InternalOnDragDrop(de);

					cd.InternalOnDragLeave(de);

					return;
				}
			}

			base.OnDragDrop(de);
		}

		#endregion OnDragDrop

		#region OnPaintAdornments

		protected override void OnPaintAdornments(PaintEventArgs pe)
		{
			// The dashed outline is drawn first so the base adornments paint on top of it.
			this.DrawBorder(pe, Point.Empty);

			base.OnPaintAdornments(pe);
		}

		#endregion OnPaintAdornments

		#region PreFilterProperties

		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);

            // The Locked property is removed from the property grid for tiles.
            properties.Remove("Locked");			
		}

		#endregion PreFilterProperties

		#region RemoveTile

		private void RemoveTile(object sender, EventArgs e)
		{
			// A tile without an owner panel has nothing to remove it from, so the call does
			// nothing.
			UltraTilePanel owner = this.tile.Owner;

			if (owner == null)
				return;

			DesignerTransaction dt = null;
			ISelectionService selSvc = null;
			IComponentChangeService compSvc = null;

			try
			{
				dt = this.tile.Owner.CreateTransaction(SR.GetString("DesignTime_RemoveTile"));

				selSvc = (ISelectionService)this.GetService(typeof(ISelectionService));
				compSvc = (IComponentChangeService)this.GetService(typeof(IComponentChangeService));

				if (null != compSvc)
				{
					//PriorUnhook for all the Tiles
					for (int i = 0; i < this.tile.Owner.Tiles.Count; i++)
					{
						// Every sibling tile is announced as changing because removing one tile
						// can change the layout of the others, and undo must capture them.
						compSvc.OnComponentChanging(this.tile.Owner.Tiles[i], null);
					}
					
					List<IComponent> associatedComponents = new List<IComponent>();
				
					// The associated components are gathered recursively, and only sited ones are
					// announced.
					this.GetAssociatedComponents(this.tile, associatedComponents);
					
					for (int i=0; i<associatedComponents.Count; i++)
					{
						compSvc.OnComponentChanging(associatedComponents[i], null);
					}
				}

				// Call the Owners remove Tile
				owner.Tiles.Remove(this.tile);

				// destroy the tile
				this.designerHost.DestroyComponent(this.tile);

				if (selSvc != null)
				{
					// Selection moves to the first remaining tile, or to the panel itself when no
					// tiles are left.
					Control newTile = owner;

					if (owner.Tiles.Count > 0)
						newTile = owner.Tiles[0];

					selSvc.SetSelectedComponents(new Control[] { newTile }, SelectionTypes.Replace);
				}

				// The commit happens only after removal and reselection succeed. Any exception
				// cancels the transaction and reports the error through IUIService when that
				// service is available.
				if (dt != null)
					dt.Commit();
			}
			catch (Exception ex)
			{
				if (dt != null)
					dt.Cancel();

				IUIService uiService = (IUIService)this.GetService(typeof(IUIService));

				if (uiService != null)
					uiService.ShowError(ex);
			}
		}

		private void GetAssociatedComponents(IComponent component, List<IComponent> associatedComponents)
		{
			ComponentDesigner compDesigner = this.designerHost.GetDesigner(component) as ComponentDesigner;

			if (compDesigner == null)
				return;

			foreach (IComponent associatedComponent in compDesigner.AssociatedComponents)
			{
				//Make sure the Component is sited
				if (associatedComponent.Site != null)
				{
					associatedComponents.Add(associatedComponent);
					this.GetAssociatedComponents(associatedComponent, associatedComponents);
				}
			}
		}

		#endregion RemoveTile

		#region VerifyTilePanelDesigner

		private void VerifyTilePanelDesigner()
		{
			if (null != this.tilePanelDesigner)
				return;

			if (null != this.tile.Owner)
			{
				// The designer is cached after the first successful lookup, and the ParentChanged
				// handler is no longer needed.
				this.tilePanelDesigner = (UltraTilePanelDesigner)this.designerHost.GetDesigner(this.tile.Owner);
				this.tile.ParentChanged -= new EventHandler(this.OnTileParentChanged);
			}
		}

		#endregion VerifyTilePanelDesigner

		#region WndProc

		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case 516:   // WM_RBUTTONDOWN
				{
					// While this flag is set, GetHitTest returns false. The flag is cleared only
					// when the button-up message arrives.
					this.isInRightClickOperation = true;

					// Send a WM_NCHITTEST message to make the base class activate us.
					Message hitTestMessage = Message.Create( m.HWnd, 132, IntPtr.Zero, m.LParam);
					base.WndProc(ref hitTestMessage);   
					break;
				}
			}

			// This could have been a rightbutton click above, but we have to process the message anyway.
			base.WndProc(ref m);

			if (m.Msg == 517)   // WM_RBUTTONUP
				this.isInRightClickOperation = false;
		}

		#endregion WndProc

		#region Properties

			#region Verbs
				private DesignerVerb AddTileVerb
				{
					get
					{
						if (this.addTileVerb == null)
						{
							this.VerifyTilePanelDesigner();

							if (this.tilePanelDesigner != null)
							{
								this.addTileVerb = new DesignerVerb(
									SR.GetString("DesignTime_AddTile"),
									new EventHandler(tilePanelDesigner.AddTile));
							}
						}

						return this.addTileVerb;
					}
				}

				private DesignerVerb RemoveTileVerb
				{
					get
					{
						if (this.removeTileVerb == null)
						{
							this.removeTileVerb = new DesignerVerb(
								SR.GetString("DesignTime_RemoveTile"),
								new EventHandler(RemoveTile));
						}

						return this.removeTileVerb;
					}
				}

			#endregion	// Verbs

			#region BorderColor

			private Color BorderColor
			{
				get
				{
					Color backColor = this.Control.BackColor;

					// Dark backgrounds get a lighter outline and light ones a darker outline, so
					// the dashed border stays visible.
					if (backColor.GetBrightness() < 0.5)
						return ControlPaint.Light(backColor);
					else
						return ControlPaint.Dark(backColor);
				}
			}

			#endregion	// BorderColor

		#endregion Properties

		#region Private Methods

			internal void DirtySelectionGlyphs()
			{
				UltraTilePanelDesigner.DirtySelectionGlyphs(this.tile.Owner, 
					(ISelectionService)GetService(typeof(ISelectionService)));

				this.tile.Refresh();
			}
			#region DrawBorder

			internal void DrawBorder(PaintEventArgs pe, Point borderOrigin)
			{
				UIElementBorderStyle borderStyle = this.tile.SettingsResolved.BorderStyle;

				// The outline is drawn only when the tile shows no border of its own.
				if (borderStyle != UIElementBorderStyle.None)
					return;

				using ( Pen pen = new Pen(this.BorderColor))
				{
					pen.DashStyle = DashStyle.Dash;
					
					Rectangle rect = new Rectangle( borderOrigin, this.Control.ClientSize );

					// DrawRectangle covers one pixel more than the width and height, so a 100x50
					// client area gives a 99x49 rectangle whose edges fall on pixels 0–99 and
					// 0–49.
					rect.Width -= 1;
					rect.Height -= 1;

					pe.Graphics.DrawRectangle( pen, rect );
				}
			}
			#endregion // DrawBorder
		#endregion Private Methods

		#region Event handlers

		internal void InternalOnContentMenu(Point location)
		{
			this.OnContextMenu( location.X, location.Y );
		}

		private void OnTileParentChanged(object sender, EventArgs e)
		{
			this.VerifyTilePanelDesigner();
		}

		#endregion // Event handlers
	}

	#endregion // UltraTileDesigner
}
