/*
 * Changes a control's colours and image as the mouse moves over and presses it. Mouse enter, leave
 * and left-button press and release update two flags and call Invalidate. Invalidate copies the
 * ForeColor and BackColor of CurrentAppearance onto the control before requesting a repaint. The
 * Paint handler then draws that appearance's image and, if it asks for one, a black border. Each
 * specific appearance falls back to Appearance when none was set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    public class HoveringBehavior : ControlBehaviorBase, IBehavior
    {
        /// <summary>
        /// Changed only by the left button; other buttons leave it as it is.
        /// </summary>
        private bool isMousePressed;
        /// <summary>
        /// True between MouseEnter and MouseLeave, meaning the pointer is over the control.
        /// </summary>
        private bool isMouseCaptured;

        private ControlAppearance hotTrackedAppearance;
        private ControlAppearance disabledAppearance;
        private ControlAppearance clickedAppearance;

        public ControlAppearance Appearance { get; set; }

        public ControlAppearance HotTrackedAppearance 
        { 
            // Null falls back to Appearance, so a control without a hot-track look keeps its
            // normal colours when hovered.
            get { return hotTrackedAppearance ?? Appearance; }
            set
            {
                hotTrackedAppearance = value;
            }
        }

        public ControlAppearance ClickedAppearance 
        {
            get { return clickedAppearance ?? Appearance; }
            set
            {
                clickedAppearance = value;
            }
        }

        public ControlAppearance DisabledAppearance 
        {
            get { return disabledAppearance ?? Appearance; }
            set
            {
                disabledAppearance = value;
            }
        }

        /// <summary>
        /// An empty size makes PaintImage draw the image at its own size.
        /// </summary>
        public Size ImageSize { get; set; }

        public ControlAppearance CurrentAppearance
        {
            get
            {
                if (!IsAttached)
                {
                    return Appearance;
                }

                // Disabled wins over hover and press. A press counts only while the pointer is
                // over the control: pressed but outside gives Appearance, pressed and inside gives
                // ClickedAppearance.
                if (!Control.Enabled)
                {
                    return DisabledAppearance;
                }

                var action = isMouseCaptured
                    ? (isMousePressed ? ClickedAppearance : HotTrackedAppearance)
                    : Appearance;

                return action;
            }
        }

        public HoveringBehavior()
        {
            // Appearance starts non-null so the other appearances have a default to fall back to.
            Appearance= new ControlAppearance();
        }

        public override void Attach(Control c)
        {
            Control = c;
            Control.Disposed += ControlDisposed;

            Control.MouseEnter += ControlMouseEnter;
            Control.MouseLeave += ControlMouseLeave;

            Control.MouseDown += ControlMouseDown;
            Control.MouseUp += ControlMouseUp;

            Control.Paint += PaintImage;
        }

        public override void Detach()
        {
            Control.Disposed -= ControlDisposed;

            Control.MouseEnter -= ControlMouseEnter;
            Control.MouseLeave -= ControlMouseLeave;

            Control.MouseDown -= ControlMouseDown;
            Control.MouseUp -= ControlMouseUp;

            Control.Paint -= PaintImage;

            Control = null;
        }

        private void ControlMouseEnter(object sender, EventArgs e)
        {
            isMouseCaptured = true;
            Invalidate();
        }

        private void ControlMouseLeave(object sender, EventArgs e)
        {
            isMouseCaptured = false;
            Invalidate();
        }

        private void ControlMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            isMousePressed = true;
            Invalidate();
        }

        private void ControlMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            isMousePressed = false;
            Invalidate();
        }

        protected override void Invalidate()
        {
            if (!IsAttached)
            {
                return;
            }

            if (Control.IsDisposed)
            {
                return;
            }

            // Colours are applied here rather than in the paint handler, so every state change
            // updates them before the repaint.
            Control.ForeColor = CurrentAppearance.ForeColor;
            Control.BackColor = CurrentAppearance.BackColor;
            base.Invalidate();
        }

        private void PaintImage(object sender, PaintEventArgs e)
        {
            if (!IsAttached)
            {
                return;
            }

            if (Control.IsDisposed)
            {
                return;
            }

            var image = CurrentAppearance.Image;

            if (image == null)
            {
                return;
            }

            // The image is drawn at the top-left corner, scaled to ImageSize when that is set.
            var size = ImageSize.IsEmpty ? image.Size : ImageSize;

            e.Graphics.DrawImage(image, 0, 0, size.Width, size.Height);

            if (CurrentAppearance.HasBorder)
            {
                // The pen is disposed once the border is drawn.
                using (var p = new Pen(Color.Black))
                {
                    e.Graphics.DrawRectangle(p, Control.ClientRectangle);
                }
            }
        }
    }
}
