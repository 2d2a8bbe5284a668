using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Galrotro.Gui.Interfaces;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// Animated OrderedListItem implementation
    /// </summary>
    public class AnimatedOrderedListItem<T>
        : OrderedListItem<T>, IAnimatedItem
    {
        private AnimationMode animationMode;
        private int currentFrame, direction;
        private bool isSticked;

        /// <summary>
        /// Fired when animation should start
        /// </summary>
        public event EventHandler<AnimationDirectionEventArgs> AnimationStart;
        /// <summary>
        /// This event is fired when auto-collapse should happen
        /// </summary>
        public event EventHandler AutoCollapse;
        /// <summary>
        /// This event is fired when Sticked property has changed
        /// </summary>
        public event EventHandler StickedChanged;

        /// <summary>
        /// Gets or sets the way animation responds to mouse action
        /// </summary>
        [System.ComponentModel.Category("Behaviour")]
        [System.ComponentModel.Browsable(true)]
        public AnimationMode AnimationMode
        {
            get { return animationMode; }
            set { OnAnimationModeChanged(value); }
        }

        /// <summary>
        /// Determines if element collapsing/extending animation should happen on mouse action
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Behaviour")]
        public bool IsSticked
        {
            get { return isSticked; }
            set { OnStickedChanged(value); }
        }

        /// <summary>
        /// Indicates if item is fully visible
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                // Both sizes are checked because MaximumSize may equal MinimumSize. In that case
                // the item counts as collapsed, never as expanded.
                return !IsCollapsed && Size == MaximumSize;
            }
        }

        /// <summary>
        /// Indicates if item is fully invisible
        /// </summary>
        public bool IsCollapsed
        {
            get
            {
                return Size == MinimumSize;
            }
        }

        /// <summary>
        /// Indicates if item is currently animated
        /// </summary>
        public bool IsAnimating
        {
            get
            {
                // When both sizes are the same, the item has no range to animate through, so it is
                // never reported as animating.
                return MaximumSize != MinimumSize &&
                    !IsExpanded && !IsCollapsed;
            }
        }

        /// <summary>
        /// Restores possible rectangle for positioning
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        protected override Rectangle PositioningRectangle
        {
            get
            {
                // The height comes from MinimumSize, so positioning stays within the collapsed
                // strip while the item grows.
                Rectangle ret = new Rectangle(
                    ClientRectangle.Left,
                    ClientRectangle.Top,
                    ClientRectangle.Width,
                    MinimumSize.Height);
                int borders = DisplayMargin * 2;
                ret.X = DisplayMargin;
                ret.Y = DisplayMargin;
                // The margins are taken off only when the size can hold them, so width and height
                // never go negative.
                if (ret.Width >= borders) ret.Width -= borders;
                if (ret.Height >= borders) ret.Height -= borders;

                return ret;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public AnimatedOrderedListItem(T item ) : base( item )
        {

        }
   
        protected override void InitializeComponent()
        {
            base.InitializeComponent();
            this.SuspendLayout();
            // 
            // AnimatedOrderedListItem
            // 
            this.Size = new System.Drawing.Size(453, 47);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Expands or collapses item depending on selected variable
        /// </summary>
        /// <param name="selected">true if element should be expanded, false if collapsed</param>
        public void Init(bool selected)
        {
            if (selected)
            {
                Size = MaximumSize;
                // Frame 5 stands for fully expanded and frame 0 for fully collapsed. Step uses the
                // same scale.
                currentFrame = 5;
            }
            else
            {
                Size = MinimumSize;
                currentFrame = 0;
            }
        }

        /// <summary>
        /// Specifies current direction of animation.
        /// </summary>
        public int Direction
        {
            get { return direction; }
            set { direction = value; }
        }

        /// <summary>
        /// Performs single animation step.
        /// </summary>
        /// <returns>True if current step occured on animated item, otherwise false.</returns>
        public bool Step()
        {
            // A zero direction means no animation is running, so Height is not touched.
            if (direction == 0)
            {
                return false;
            }

            currentFrame += direction;
            // Each step moves a fifth of the height range, rounded down by integer division. With
            // heights 40 and 100 a step is 12, so five steps cover the range. With 40 and 102 a
            // step is still 12, and the 2 pixels left over are made up when the end branches below
            // snap Size.
            Height += ((MaximumSize.Height - MinimumSize.Height) / 5) * direction;

            // The frame has moved past the collapsed end. The animation stops and Size snaps to
            // MinimumSize, so any rounding error from the steps is dropped.
            if (currentFrame == -1)
            {
                currentFrame = 0;
                direction = 0;
                Size = MinimumSize;
                return false;
            }
            // The frame has reached the expanded end. The animation stops and Size snaps to
            // MaximumSize, and the frame is left at 4.
            if (currentFrame == 5)
            {
                currentFrame = 4;
                direction = 0;
                Size = MaximumSize;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Called when animation mode has been changed
        /// </summary>
        protected virtual void OnAnimationModeChanged(AnimationMode value)
        {
            // The old handlers are detached under the old mode before the field changes. Otherwise
            // handlers of one mode could stay attached after switching to another.
            List<Control> controls = new List<Control>();
            UnregisterControlsForAnimation(animationMode, controls );
            animationMode = value;
            controls.Clear();
            RegisterControlsForAnimation(animationMode, controls);
        }

        /// <summary>
        /// Called when animation autostart should occur
        /// </summary>
        protected virtual void OnAnimationStart(AnimationDirection ad)
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null call.
            EventHandler<AnimationDirectionEventArgs> handler = AnimationStart;
            if (handler != null)
            {
                handler(this, new AnimationDirectionEventArgs(ad));
            }
        }

        /// <summary>
        /// Called when auto-collapse should occur
        /// </summary>
        protected virtual void OnAutoCollapse()
        {
            EventHandler handler = AutoCollapse;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when sticked value (IsSticked) has changed
        /// </summary>
        protected virtual void OnStickedChanged(bool value)
        {
            // Setting the same value again changes nothing and raises no event.
            if (isSticked == value)
            {
                return; //no event has been fired
            }

            isSticked = value;
            EventHandler handler = StickedChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Checks if mouse is over the client rectangle
        /// </summary>
        private void ControlMouseLeave(object sender, EventArgs e)
        {
            // MouseLeave also fires when the pointer moves onto a child control. Checking the real
            // pointer position means only leaving the whole item raises auto-collapse.
            Point mousePoint = PointToClient(Control.MousePosition);
            if (!ClientRectangle.Contains(mousePoint))
            {
                OnAutoCollapse();
            }
        }

        private void StartAnimation(object sender, EventArgs e)
        {
            OnAnimationStart(AnimationDirection.Automatic);
        }

        /// <summary>
        /// Adds controls that should act as animation starters
        /// </summary>
        protected virtual void RegisterControlsForAnimation(AnimationMode mode, List<Control> controls)
        {
            switch(mode)
            {
                case AnimationMode.MouseClick:
                    foreach (Control c in controls)
                    {
                        // A click starts the animation with an automatic direction, which lets the
                        // listener decide whether to expand or collapse.
                        c.Click += new EventHandler(StartAnimation);
                    }
                    break;
                case AnimationMode.MouseDoubleClick:
                    foreach (Control c in controls)
                    {
                        c.DoubleClick += new EventHandler(StartAnimation);
                    }
                    break;
                case AnimationMode.MouseOver:
                    foreach (Control c in controls)
                    {
                        c.MouseEnter += new EventHandler(StartAnimation);
                        // In hover mode entering starts the animation, and leaving may trigger
                        // auto-collapse.
                        c.MouseLeave += new EventHandler(ControlMouseLeave);
                    }
                    break;
            }
        }

        /// <summary>
        /// Removes controls that has been previously set in RegisterControlsForAnimation
        /// </summary>
        protected virtual void UnregisterControlsForAnimation(AnimationMode mode, List<Control> controls)
        {
            switch (mode )
            {
                case AnimationMode.MouseClick:
                    foreach (Control c in controls)
                    {
                        // Removal works with a new delegate instance because delegates to the same
                        // method on the same target compare equal.
                        c.Click -= new EventHandler(StartAnimation);
                    }
                    break;
                case AnimationMode.MouseDoubleClick:
                    foreach (Control c in controls)
                    {
                        c.DoubleClick -= new EventHandler(StartAnimation);
                    }
                    break;
                case AnimationMode.MouseOver:
                    foreach (Control c in controls)
                    {
                        c.MouseEnter -= new EventHandler(StartAnimation);
                        c.MouseLeave -= new EventHandler(ControlMouseLeave);
                    }
                    break;
            }
        }
    }
}
