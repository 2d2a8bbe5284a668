using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// A borderless form with rounded corners. The corners are painted in TransparencyKey so they
    /// show through, and the background is clipped to the rounded outline.
    /// </summary>
    public class RoundBorderForm : Form
    {
        //-> Make this form a minimizable window, so that when it is
        //->  restored from its iconized state, it does not revert 
        //->  to the normal window state.
        const int WS_MINIMIZEBOX = 0x00020000;

        //-> Class-Styles which can be set by an application for a window.
        //-> CS_DBLCLKS : Double Click Class Style.
        //-> Sends a double-click message to the window procedure 
        //->  when a user double-clicks the mouse while the cursor is within a window 
        //->  belonging to the class.
        const int CS_DBLCLKS = 0x8;

        protected override CreateParams CreateParams
        {
            get
            {
                // Read when the window handle is created, so these flags affect only handles
                // created afterwards.
                CreateParams cp = base.CreateParams;

                cp.Style |= WS_MINIMIZEBOX;
                cp.ClassStyle |= CS_DBLCLKS;
                
                return cp;
            }
        }

        /// <summary>
        /// The form has no caption bar, so this behaviour moves it when its surface is dragged.
        /// </summary>
        protected DragBehaviour DragBehaviour
        {
            get;
            set;
        }

        public BorderPrimitive BorderPrimitive { get; private set; }

        /// <summary>
        /// Color.Empty turns the background fill off.
        /// </summary>
        private Color formBackgroundColor = Color.FromArgb(255, 255, 255);
        [Category("Appearance")]
        public Color FormBackgroundColor
        {
            //-> invalidate needed to redraw form background colors
            get { return formBackgroundColor; }
            set { formBackgroundColor = value; this.Invalidate(); }
        }

        [Category("Appearance")]
        public Color FormBorderColor
        {
            //-> invalidate needed to redraw edges
            get { return BorderPrimitive.BorderColor; }
            set { BorderPrimitive.BorderColor = value; this.Invalidate(); }
        }

        [Category("Appearance")]
        public bool DrawBorder { get; set; }

        public RoundBorderForm() : base()
        {
            //-> According to msdn:
            //->  Control styles determine certain aspects of how a control looks
            //->  and behaves. Styles can also enable and disable certain windows functionality.
            //->  Not every style applies to every control.
            //-> Parameters:
            //-> bitFlags: The style bits to set.
            //-> value: true to set the specified style to true; otherwise, false.
            this.SetStyle(ControlStyles.UserPaint
                | ControlStyles.ResizeRedraw
                | ControlStyles.SupportsTransparentBackColor
                | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.DoubleBuffer, true);

            BorderPrimitive = new BorderPrimitive();
            // Every pixel painted in exactly this color, including by child controls, becomes
            // see-through.
            this.TransparencyKey = Color.Fuchsia;
            this.FormBorderStyle = FormBorderStyle.None;
            // Docked children are laid out inside this 8-pixel margin.
            this.Padding = new Padding(8);

            DragBehaviour = new DragBehaviour();
            // Only the form itself is a drag handle; children take part only through
            // AttachChildControls.
            DragBehaviour.Attach(this);
            this.RightToLeft = global::System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft ? global::System.Windows.Forms.RightToLeft.Yes : global::System.Windows.Forms.RightToLeft.No;

            this.DrawBorder = true;
        }

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            // The corner squares and the border depend on the size, so the whole form is
            // repainted.
            this.Invalidate();
        }

        protected override void OnResizeBegin(System.EventArgs e)
        {
            this.Invalidate();
            base.OnResizeBegin(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Corners are filled with the key color first. The background is then painted only
            // inside the rounded path, so the corners keep the key color and show through.
            DrawEdges(e);

            var width = this.ClientRectangle.Width;
            var height = this.ClientRectangle.Height;

            if (DrawBorder)
            {
                // Shrunk by one pixel to match the border rectangle in OnPaint. For example, a 300
                // by 200 client area gives a 299 by 199 drawing area.
                width--;
                height--;
            }

            var drawingArea = new Rectangle(0, 0, width, height);

            //-> we need to clip the background to the rounded edges
            e.Graphics.Clip = new Region(BorderPrimitive.CreateBorderPath(drawingArea));
            PaintFormBackground(e.Graphics);
            // Reset so the border painted in OnPaint is not clipped.
            e.Graphics.ResetClip();
        }

        private void DrawEdges(PaintEventArgs e)
        {
            using (var solidBrush = new SolidBrush(TransparencyKey))
            {
                if ((BorderPrimitive.RoundEdges & RoundEdgeLocation.TopLeft) != 0)
                {
                    // Each flagged corner gets a Radius by Radius square. With no border style,
                    // Width and Height equal the client size, so the squares line up with the
                    // clipped background. For example, Radius 10 on a form 300 wide puts the
                    // top-right square at x 290.
                    var topLeftRect = new Rectangle(0, 0, BorderPrimitive.Radius, BorderPrimitive.Radius);
                    e.Graphics.FillRectangle(solidBrush, topLeftRect);
                }

                if ((BorderPrimitive.RoundEdges & RoundEdgeLocation.TopRight) != 0)
                {
                    var topRightRect = new Rectangle(this.Width - (BorderPrimitive.Radius), (0),
                                                     BorderPrimitive.Radius, BorderPrimitive.Radius);
                    e.Graphics.FillRectangle(solidBrush, topRightRect);
                }

                if ((BorderPrimitive.RoundEdges & RoundEdgeLocation.BottomRight) != 0)
                {
                    var bottomRightRect = new Rectangle(this.Width - (BorderPrimitive.Radius),
                                                        (this.Height - (BorderPrimitive.Radius)),
                                                        BorderPrimitive.Radius, BorderPrimitive.Radius);
                    e.Graphics.FillRectangle(solidBrush, bottomRightRect);
                }

                if ((BorderPrimitive.RoundEdges & RoundEdgeLocation.BottomLeft) != 0)
                {
                    var bottomLeftRect = new Rectangle(0, (this.Height - (BorderPrimitive.Radius)),
                                                       BorderPrimitive.Radius, BorderPrimitive.Radius);
                    e.Graphics.FillRectangle(solidBrush, bottomLeftRect);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // base.OnPaint is never called, so Paint event handlers on this form are not raised.
            if (!DrawBorder)
            {
                return;
            }

            // One pixel smaller so the pen's right and bottom edges stay inside the client area.
            var borderRect = new Rectangle(0, 0, this.ClientRectangle.Width - 1, this.ClientRectangle.Height - 1);
            BorderPrimitive.Render(borderRect, e.Graphics);
        }

        protected virtual void PaintFormBackground(Graphics graphics)
        {
            if (formBackgroundColor == Color.Empty)
            {
                return;
            }

            using (var brush = new SolidBrush(formBackgroundColor))
            {
                // Fills the whole client area; the clip set by the caller limits the fill to the
                // rounded shape.
                graphics.FillRectangle(brush, this.ClientRectangle);
            }
        }
    }
}
