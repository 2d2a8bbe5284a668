/*
 * Adds timed expand and collapse animation to the list group container, whose children are each
 * cast to IAnimatedItem when added or removed. An item raising AnimationStart is passed to Expand
 * or Collapse, which set its Direction and start a 2 ms timer. Each tick calls
 * AnimateAndRepositionControls, which steps every child and restacks them through
 * PositionControls. Once no child reports progress, it stops the timer, sends a final height
 * request and raises AnimationCompleted. While the timer runs, scrollbar adjustment is skipped and
 * height requests smaller than FrameCounter are dropped; sticked items expand when nothing else is
 * expanded or when AlwaysExpandStickedItems is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
	public class AnimationSupportListContainer<TItem> : ListGroupContainer<TItem>, IMinimumWidthRequired
	{
		private const int AnimationTime = 10;
		/// <summary>
		/// Half of AnimationTime, i.e. 5; during an animation, height requests whose Adjustment
		/// magnitude is below this are ignored.
		/// </summary>
		internal const int FrameCounter = AnimationTime/2;
		
		#region Class fields

		private Timer timer;
		/// <summary>
		/// Item last passed to Expand; Collapse clears it, and any item raising AutoCollapse
		/// collapses it first.
		/// </summary>
		private IAnimatedItem focused;
		/// <summary>
		/// Set when an item starts animating; cleared when AnimateAndRepositionControls finds no
		/// child still stepping.
		/// </summary>
		private bool isAnimating;

		/// <summary>
		/// Indicates if expanded variant of sticked item is present in the container, independently from mouse hovering over it.
		/// </summary>
		public bool AlwaysExpandStickedItems { get; set; }
		#endregion

		#region Constructors

		public AnimationSupportListContainer()
		{
			InitializeAnimationSupport();
		}
	
		public AnimationSupportListContainer(string title) : base(title)
		{
			InitializeAnimationSupport();
		}


		internal void InitializeAnimationSupport()
		{
			timer = new Timer();
			SuspendLayout();
			
			// timer
			timer.Tick += timer_Tick;

			ResumeLayout(false);

			// A WinForms Timer ticks on the UI thread, so each tick can touch the child controls
			// directly.
			timer.Interval = 2;
		}
		#endregion
		
		#region Visual constructors

		protected override void InitializeComponent()
		{
			base.InitializeComponent();
			Height = 0;
			
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}
		#endregion
		#region Child item manipulation

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);

			// Every added child must implement IAnimatedItem; the cast throws for any other
			// control.
			var item = (IAnimatedItem)e.Control;
			AnimateAndRepositionControls();
			
			item.AnimationStart += item_AnimationStart;
			item.AutoCollapse += item_AutoCollapse;
			item.StickedChanged += item_StickedChanged;
		}

		protected override void OnControlRemoved(ControlEventArgs e)
		{
			var item = (IAnimatedItem)e.Control;
			item.AnimationStart -= item_AnimationStart;
			item.AutoCollapse -= item_AutoCollapse;
			item.StickedChanged -= item_StickedChanged;

			// Handlers are detached before the base removal drops the item from the items list,
			// and the remaining children are then restacked.
			base.OnControlRemoved(e);
			AnimateAndRepositionControls();
		}

		#endregion

		#region Children animation methods

		protected override void AdjustFormScrollbars(bool displayScrollbars)
		{
			// timer is still null while the base constructor runs, because
			// InitializeAnimationSupport only runs in this class's constructor body; scrollbar
			// adjustment then passes through.
			if ((timer == null) || (!timer.Enabled))
			{
				base.AdjustFormScrollbars(displayScrollbars);
			}
		}

		protected override void OnHeightAdjustmentRequest(HeightAdjustmentRequestEventArgs hae)
		{
			// Example: mid-animation, an Adjustment of 3 or -4 is dropped, while 5 or more reaches
			// the base, which sets Height.
			if(isAnimating && Math.Abs(hae.Adjustment) < FrameCounter)
			{
				return;
			}
			base.OnHeightAdjustmentRequest(hae);
		}
		#endregion

		#region Events
		public event EventHandler AnimationBegins;
		public event EventHandler AnimationCompleted;
		#endregion
		
		#region Virtual event related methods

		protected virtual void OnAnimationBegin()
		{
			var tmp = AnimationBegins;
			if(tmp != null)
			{
				tmp(this, EventArgs.Empty);
			}
		}
	
		protected virtual void OnAnimationComplete()
		{
			var tmp = AnimationCompleted;
			if(tmp != null)
			{
				tmp(this, EventArgs.Empty);
			}
			// Scrolling is turned back on once the animation has settled.
			AutoScroll = true;
		}
		#endregion

		#region Event handling methods

		private void item_AnimationStart(object sender, AnimationDirectionEventArgs e)
		{
			OnAnimationBegin();
			
			isAnimating = true;
			switch(e.Direction)
			{
				case AnimationDirection.Out:
					Collapse((IAnimatedItem)sender);
					break;
				case AnimationDirection.In:
					Expand((IAnimatedItem)sender);
					break;
			}
		}
	
		private void item_AutoCollapse(object sender, EventArgs e)
		{
			if (focused != null)
			{
				Collapse(focused);
			}
	            
			// Every sticked item is then expanded, whatever else is expanded.
			foreach (var control in Controls)
			{
				var animated = control as IAnimatedItem;
				if (animated != null && animated.IsSticked)
				{
					ExpandStickedItem(animated, true);
				}
			}
		}

		private void item_StickedChanged(object sender, EventArgs e)
		{
			var item = (IAnimatedItem)sender;

			ExpandStickedItem(item, AlwaysExpandStickedItems);
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			try
			{
                if (!timer.Enabled)
                {
                    return;
                }
				AnimateAndRepositionControls();
			}
			catch (Exception)
			{
				// Uncaught exceptions would shut down the application, so they are swallowed here
			}
		}
		#endregion

		public void SetMinimumWidth(int width)
		{
			if (MinimumSize.Width != width)
			{
				// Only the width is constrained; minimum height is reset to 0.
				MinimumSize = new Size(width, 0);
			}
		}

		/// <summary>
		/// Finds the first sticked item in a container and expands it.
		/// </summary>
		public void ExpandStickedItems()
		{
			foreach (var control in Controls)
			{
				var animated = control as IAnimatedItem;
				if (animated != null && animated.IsSticked)
				{
					ExpandStickedItem(animated, AlwaysExpandStickedItems);
					break;
				}
			}
		}

		public AnimatedListItem<TItem> GetControlAtIndex(int index)
		{
			// Returns null when index is not below Controls.Count; Controls indices include any
			// non-item child.
			if(Controls.Count > index)
			{
				return (AnimatedListItem<TItem>)Controls[index];
			}
			return null;
		}

		protected virtual void Expand(IAnimatedItem control)
		{
			focused = control;

			control.Direction = 1;
			timer.Enabled = true;
		}

		protected virtual void Collapse(IAnimatedItem control)
		{
			control.Direction = -1;
			timer.Enabled = true;

			focused = null;
		}

		private void ExpandStickedItem(IAnimatedItem stickedItem, bool always)
		{
			// Unless forced, the sticked item is expanded only when no child is currently
			// expanded.
			if (!always)
			{
				// iterate through all items to determine if there is one expanded
				foreach (var control in Controls)
				{
					var animated = control as IAnimatedItem;
					if (animated != null && animated.IsExpanded)
					{
						return;
					}
				}
			}
			Expand(stickedItem);
		}

		/// <summary>
		/// This is the core method of the animation.
		/// Called by the timer tick.
		/// </summary>
		public void AnimateAndRepositionControls()
		{
			Refresh();	
			var steppers = false;
			foreach (IAnimatedItem control in Controls)
			{
				// |= still calls Step on every child after one returns true; steppers ends true if
				// any child is still moving.
				steppers |= control.Step();
			}            

            // auto positioning
			int yPosition = PositionControls();

			// Report size effect to parent container
			if(!steppers)
			{
				timer.Enabled = false;
				isAnimating = false;

				// The final request uses the stacked height from PositionControls; because
				// isAnimating is already false, small adjustments are no longer dropped.
				OnHeightAdjustmentRequest(new HeightAdjustmentRequestEventArgs(yPosition, Height));
				OnAnimationComplete();
			}
		}
	}
}
