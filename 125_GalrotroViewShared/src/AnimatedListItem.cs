/*
 * Turns a list item into a control that grows from MinimumSize to MaximumSize and back in five
 * height steps. Depending on AnimationMode, a click, a double click or the mouse entering the item
 * raises AnimationStart with the direction from SelectAnimationDirection. In MouseOver mode, the
 * pointer leaving the bounds raises AutoCollapse. The item does not drive itself: a caller sets
 * Direction and calls Step until it returns false, then SetExpanded or SetCollapsed snaps the size
 * and raises AnimationComplete. Mode changes unregister the old handlers before registering new
 * ones, so each trigger is hooked once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    public abstract class AnimatedListItem<T> : ListItem<T>, IAnimatedItem
    {
        #region AnimationMode

        /// <summary>
        /// Only OnAnimationModeChanged and InitializeComponent write this field, and both keep it
        /// matched to the handlers that are currently registered.
        /// </summary>
        private AnimationMode animationMode;
        /// <summary>
        /// Holds the mode in use when HasAnimationEffect is switched off, so that switching it back
        /// on can restore that mode.
        /// </summary>
        private AnimationMode savedMode;
        private const AnimationMode DefaultMode = AnimationMode.MouseOver;

        /// <summary>
        /// Frame counter for Step: 0 is the collapsed rest position and 4 the expanded one, and
        /// Step ends a run when the counter reaches -1 or 5.
        /// </summary>
        private int currentFrame;
        /// <summary>
        /// A positive value grows the item, a negative value shrinks it, and 0 means no animation
        /// is running; SetCollapsed and SetExpanded reset it to 0.
        /// </summary>
        private int direction;

        private bool isSticked;

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Behaviour")]
        public AnimationMode AnimationMode
        {
            get { return animationMode; }
            set { OnAnimationModeChanged(value); }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Behaviour")]
        public bool HasAnimationEffect
        {
            get { return (animationMode != AnimationMode.Never); }
            // Switching off stores the current mode (unless it is already Never) and sets Never.
            // Switching on restores the stored mode only when that mode is not Never; otherwise
            // nothing changes. Example: MouseClick, set false, set true gives MouseClick again.
            set
            {
                if (value)
                {
                    if (savedMode != AnimationMode.Never)
                    {
                        AnimationMode = savedMode;
                    }
                }
                else
                {
                    if(AnimationMode != AnimationMode.Never)
                    {
                        savedMode = AnimationMode;
                    }
                    AnimationMode = AnimationMode.Never;
                }
            }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Behaviour")]
        public bool IsSticked
        {
            get { return isSticked; }
            set { OnStickedChanged(value); }
        }

        public bool IsExpanded
        {
            // When MinimumSize equals MaximumSize, the item counts as collapsed and never as
            // expanded.
            get { return !IsCollapsed && Size == MaximumSize; }
        }

        public bool IsCollapsed
        {
            get { return Size == MinimumSize; }
        }

        public bool IsAnimating
        {
            // True whenever the limits differ and Size matches neither of them, which is the state
            // between Step calls.
            get { return MaximumSize != MinimumSize && !IsExpanded && !IsCollapsed; }
        }
        #endregion

        protected AnimatedListItem()
        {
            InitializeComponent();
        }

        protected AnimatedListItem(T item)
            : base(item)
        {
            InitializeComponent();
        }

        /// <summary>
        /// base.InitializeComponent already dispatches to this override, so these steps can run
        /// more than once during construction. Each run removes the handlers of the current mode
        /// before registering the default mode, so handlers are attached only once.
        /// </summary>
        protected override void InitializeComponent()
        {
            base.InitializeComponent();

            SuspendLayout();

            currentFrame = 0;
            List<Control> list = new List<Control>() { this };
            UnregisterControlsForAnimation(animationMode, list);
            animationMode = DefaultMode;
            RegisterControlsForAnimation(animationMode, list);

            ResumeLayout(false);
        }

        #region IAnimated Members

        public int Direction 
        {
            get { return direction; }
            set { direction = value; }
        }
        
        /// <summary>
        /// Advance one step in the animation sequence and return if it's still necessary to animate that item
        /// </summary>
        public bool Step()
        {
            // Returning false at once means an item with no direction set is never resized.
            if(direction == 0)
            {
                return false;
            }

            currentFrame += direction;

            // Each frame changes only the height, by a fifth of the range using integer division.
            // Example: heights 20 and 123 give a step of 20, so the fifth step reaches 120 and
            // SetExpanded then snaps the size to 123.
            this.Height = this.Height + (MaximumSize.Height - MinimumSize.Height) / 5 * direction;

            // Frames run 1..5 when expanding from 0 and 3..-1 when collapsing from 4, so both runs
            // take five calls, and the last call overwrites the stepped height with the exact
            // limit.
            if (currentFrame == -1)
            {
                SetCollapsed();

                return false;
            }
            else if (currentFrame == 5)
            {
                SetExpanded();


                return false;
            }

            return true;
        }

        public void SetCollapsed()
        {
            // Frame 0 is the collapsed rest value, so a later expansion counts up from here.
            currentFrame = 0;
            direction = 0;

            this.Size = MinimumSize;

            OnAnimationComplete();
        }

        public void SetExpanded()
        {
            // Frame 4 is the expanded rest value, so a later collapse reaches -1 after five steps.
            currentFrame = 4;
            direction = 0;

            this.Size = MaximumSize;

            OnAnimationComplete();
        }

        /// <summary>
        /// Raised by StartAnimation when the registered trigger fires; the item does not set
        /// Direction itself when raising it.
        /// </summary>
        public event EventHandler<AnimationDirectionEventArgs> AnimationStart;
        public event EventHandler AnimationComplete;
        /// <summary>
        /// Raised only in MouseOver mode, and only once the pointer is actually outside the client
        /// area.
        /// </summary>
        public event EventHandler AutoCollapse;

        /// <summary>
        /// Raised only when IsSticked really changes value; no other member of this class reads the
        /// flag.
        /// </summary>
        public event EventHandler StickedChanged;
        #endregion

        #region Event Methods

        protected virtual void OnAnimationModeChanged(AnimationMode value)
        {
            // Assigning the same mode returns early, so the handlers are not detached and
            // reattached for nothing.
            if (animationMode == value)
            {
                return;
            }

            List<Control> list = new List<Control>() { this };

            // The old handlers must be removed first. Removing them through a new delegate works
            // because delegates for the same method and target compare equal.
            UnregisterControlsForAnimation(animationMode, list);

            animationMode = value;

            list = new List<Control>() { this };

            RegisterControlsForAnimation(animationMode, list);
        }

        protected virtual void OnStickedChanged(bool value)
        {
            if (isSticked == value)
            {
                return;
            }

            isSticked = value;

            if (StickedChanged != null)
            {
                StickedChanged(this, EventArgs.Empty);
            }
        }
        #region IAnimated Event Helpers

        protected virtual void OnAnimationStart(AnimationDirection ad)
        {
            if (AnimationStart != null)
            {
                AnimationStart(this, new AnimationDirectionEventArgs(ad));
            }
        }
        protected virtual void OnAnimationComplete()
        {
            if (AnimationComplete != null)
            {
                AnimationComplete(this, EventArgs.Empty);
            }
        }
        protected virtual void OnAutoCollapse()
        {
            if (AutoCollapse != null)
            {
                AutoCollapse(this, EventArgs.Empty);
            }
        }
        #endregion

        #endregion

        #region Event Handler

        /// <summary>
        /// The default asks for Automatic; an override can request a fixed direction instead.
        /// </summary>
        protected virtual AnimationDirection SelectAnimationDirection()
        {
            return AnimationDirection.Automatic;
        }

        /// <summary>
        /// tries to auto collapse the item for the AnimationMode.MouseOver mode
        /// when the mouse is no longer inside the control area
        /// </summary>
        private void ControlMouseLeave(object sender, EventArgs e)
        {
            // MouseLeave also fires when the pointer moves onto a child control. The screen
            // position is therefore converted to client coordinates, and collapse is requested
            // only when that point is outside ClientRectangle.
            Point point = PointToClient(MousePosition);
            if (!ClientRectangle.Contains(point))
            {
                OnAutoCollapse();
            }
        }

        private void StartAnimation(object sender, EventArgs e)
        {
            AnimationDirection ad = SelectAnimationDirection();
            
            OnAnimationStart(ad);
        }

        #endregion

        #region Event (Un)registration

        /// <summary>
        /// This class only ever passes the item itself; the list parameter lets an override hook
        /// further controls. Never, and any mode not listed here, registers nothing.
        /// </summary>
        protected virtual void RegisterControlsForAnimation(AnimationMode mode, List<Control> controls)
        {
            switch (mode)
            {
                case AnimationMode.MouseClick:
                    foreach (Control c in controls)
                    {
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
                        c.MouseLeave += new EventHandler(ControlMouseLeave);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Must mirror RegisterControlsForAnimation case by case, or a mode change would leave the
        /// old handlers attached.
        /// </summary>
        protected virtual void UnregisterControlsForAnimation(AnimationMode mode, List<Control> controls)
        {
            switch (mode)
            {
                case AnimationMode.MouseClick:
                    foreach (Control c in controls)
                    {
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
                default:
                    break;
            }
        }

        #endregion
    }
}
