/*
 * An image-backed button that draws its text centred above a bottom offset. A hovering behaviour
 * switches between the normal, hover, pressed and disabled images, and a focusable behaviour draws
 * the focus cues. The constructor wires the focus callback, then Initialize sizes the control to
 * the active image and attaches both behaviours. Each paint first gives the focus behaviour the
 * current focus rectangle, then lets the base paint draw the text in TextLayoutRectangle.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    public class GalrotroButton : OptimizedTextControl
    {
        private readonly FocusableBehavior focusableBehavior;
        private readonly HoveringBehavior hoveringBehavior;

        private int textOffsetY;

        public GalrotroButton(Image activeImage, Image inactiveImage)
        {
            this.hoveringBehavior = new HoveringBehavior();
            this.focusableBehavior = new FocusableBehavior();
            // The focus behaviour gets ShowFocusCues through this callback when it needs it,
            // instead of holding a copy of the state.
            this.focusableBehavior.OnGetShowFocusCues += response => response(this.ShowFocusCues);

            this.Initialize(activeImage, inactiveImage);
        }

        public GalrotroButton(Image activeImage)
            : this(activeImage, null)
        {
        }

        public int TextOffsetY 
        {
            get
            {
                return this.textOffsetY;
            }
            set
            {
                // Routed through OnTextOffsetYChanged so the control repaints only when the value
                // actually changes.
                this.OnTextOffsetYChanged(value);
            }
        }

        public bool CanFocus { get; set; }

        public Image HoverImage
        {
            set
            {
                // The appearance takes ForeColor as it is at assignment, so a later ForeColor
                // change does not reach the hover look.
                this.hoveringBehavior.HotTrackedAppearance = this.CreateAppearance(value);
            }
        }

        public Image PressedImage
        {
            set
            {
                this.hoveringBehavior.ClickedAppearance = this.CreateAppearance(value);
            }
        }

        protected override Rectangle TextLayoutRectangle
        {
            get
            {
                int width = this.Size.Width;
                // A 100x40 button with offset 6 gets a 100x34 text area, so centred text sits 3
                // pixels higher than in the full control.
                int height = this.Size.Height - this.textOffsetY;
                return new Rectangle(new Point(0, 0), new Size(width, height));
            }
        }

        protected virtual Rectangle FocusCuesRectangle
        {
            get
            {
                int width = this.Size.Width - 10;
                int height = this.Size.Height - 10 - this.textOffsetY;
                // Inset by 5 on each side and shortened by the offset: a 100x40 button with offset
                // 6 gives a rectangle at (5,5) sized 90x24.
                return new Rectangle(new Point(5, 5), new Size(width, height));
            }
        }

        private void Initialize(Image activeImage, Image inactiveImage)
        {
            this.ForeColor = Color.White;
            // The active image sets the control size, so it must not be null.
            this.Size = activeImage.Size;
            this.Font = Appearance.Fonts.Normal;
            this.TextOffsetY = 6;

            this.hoveringBehavior.Appearance = this.CreateAppearance(activeImage);
            // The single-image constructor passes null here, so the disabled look reuses the
            // active image.
            this.hoveringBehavior.DisabledAppearance = this.CreateAppearance(inactiveImage ?? activeImage);
            this.hoveringBehavior.Attach(this);
            
            this.focusableBehavior.FocusColor = Color.White;
            this.focusableBehavior.Attach(this);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Set on every paint so the focus rectangle follows any change in size or offset.
            this.focusableBehavior.FocusCuesRectangle = this.FocusCuesRectangle;

            base.OnPaint(e);
        }

        private void OnTextOffsetYChanged(int newValue)
        {
            if (newValue == this.textOffsetY)
            {
                return;
            }

            this.textOffsetY = newValue;
            this.Invalidate();
        }

        private ControlAppearance CreateAppearance(Image image)
        {
            return new ControlAppearance
                {
                    ForeColor = this.ForeColor,
                    BackColor = Color.Transparent,
                    Image = image
                };
        }
    }
}
