using System;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// A windowless element drawn on a control: it has bounds in the control's coordinates, is
    /// painted in the control's Paint, follows the mouse over its bounds (hover, click, tooltip)
    /// and may hold further elements, which share its control.
    /// </summary>
    public class UIElement
    {
        private readonly UIElement parentElement;
        private Rectangle bounds;
        private bool visible = true;
        private string tooltipText;
        private string text;
        private bool mouseOver;
        private Graphics graphics;

        protected readonly IManagedToolTipLogicModel managedToolTip;

        public event EventHandler Click;

        public UIElement(Control parent, IManagedToolTipLogicModel managedToolTip)
        {
            Parent = parent;
            this.managedToolTip = managedToolTip;
            Font = parent.Font;
            ForeColor = parent.ForeColor;
            TextAlign = ContentAlignment.MiddleLeft;

            parent.Paint += ParentPaint;
            parent.MouseMove += ParentMouseMove;
            parent.MouseLeave += ParentMouseLeave;
            parent.MouseClick += ParentMouseClick;

            var aware = parent as IUIAware;
            if (aware != null)
            {
                aware.Register(this);
            }
        }

        public UIElement(UIElement parentElement, IManagedToolTipLogicModel managedToolTip)
            : this(parentElement.Parent, managedToolTip)
        {
            this.parentElement = parentElement;
        }

        public Control Parent { get; private set; }

        public string Text
        {
            get { return text; }
            set
            {
                if (text == value)
                {
                    return;
                }
                text = value;
                OnTextChanged(EventArgs.Empty);
                Invalidate();
            }
        }

        public Font Font { get; set; }

        public Color ForeColor { get; set; }

        public ContentAlignment TextAlign { get; set; }

        /// <summary>
        /// Shown as the control's tooltip while the mouse is over the element.
        /// </summary>
        public string TooltipText
        {
            get { return tooltipText; }
            set
            {
                tooltipText = value;
                if (mouseOver)
                {
                    ShowTooltip();
                }
            }
        }

        /// <summary>
        /// Whether a click on the element is the element's (it has Click handlers) rather than the
        /// control's.
        /// </summary>
        public bool HandlesClick
        {
            get { return Click != null; }
        }

        /// <summary>
        /// Whether the mouse is over the element.
        /// </summary>
        internal virtual bool MouseCaptured
        {
            get { return ClientRectangle.Contains(Parent.PointToClient(Control.MousePosition)); }
        }

        /// <summary>
        /// A graphics of the control, for measuring text.
        /// </summary>
        protected Graphics Graphics
        {
            get { return graphics ?? (graphics = Parent.CreateGraphics()); }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value)
                {
                    return;
                }
                visible = value;
                OnVisibleChanged(value);
                Parent.Invalidate(ClientRectangle);
            }
        }

        /// <summary>
        /// Visible, and so are all the elements that hold it.
        /// </summary>
        public bool VisibleResolved
        {
            get { return visible && (parentElement == null || parentElement.VisibleResolved); }
        }

        public Point Location
        {
            get { return bounds.Location; }
            set
            {
                if (bounds.Location == value)
                {
                    return;
                }
                Parent.Invalidate(bounds);
                bounds.Location = value;
                OnLocationChanged(EventArgs.Empty);
                Invalidate();
            }
        }

        public Size Size
        {
            get { return bounds.Size; }
            set
            {
                if (bounds.Size == value)
                {
                    return;
                }
                Parent.Invalidate(bounds);
                bounds.Size = value;
                OnResize(EventArgs.Empty);
                Invalidate();
            }
        }

        public int Left { get { return bounds.Left; } }
        public int Top { get { return bounds.Top; } }
        public int Right { get { return bounds.Right; } }
        public int Bottom { get { return bounds.Bottom; } }
        public int Width { get { return bounds.Width; } }
        public int Height { get { return bounds.Height; } }

        /// <summary>
        /// The element's bounds, in the control's coordinates.
        /// </summary>
        public Rectangle ClientRectangle
        {
            get { return bounds; }
        }

        public void Invalidate()
        {
            Parent.Invalidate(bounds);
        }

        /// <summary>
        /// Puts a real control (a button) on the element's control.
        /// </summary>
        protected void AddToParent(Control control)
        {
            Parent.Controls.Add(control);
        }

        protected virtual void OnPaint(PaintEventArgs e)
        {
            if (!string.IsNullOrEmpty(Text))
            {
                new StringLayout(e.Graphics).DrawString(Text, Font, ForeColor, ClientRectangle, TextAlign);
            }
        }

        protected virtual void OnMouseEnter()
        {
            ShowTooltip();
        }

        protected virtual void OnMouseLeave()
        {
            if (managedToolTip != null && !string.IsNullOrEmpty(tooltipText))
            {
                managedToolTip.RemoveToolTip(Parent);
            }
        }

        protected virtual void OnClick(EventArgs e)
        {
            var handler = Click;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnVisibleChanged(bool value)
        {
        }

        protected virtual void OnTextChanged(EventArgs e)
        {
        }

        protected virtual void OnLocationChanged(EventArgs e)
        {
        }

        protected virtual void OnResize(EventArgs e)
        {
        }

        private void ShowTooltip()
        {
            if (managedToolTip != null && !string.IsNullOrEmpty(tooltipText))
            {
                managedToolTip.SetToolTip(Parent, tooltipText);
            }
        }

        private void ParentPaint(object sender, PaintEventArgs e)
        {
            if (VisibleResolved && e.ClipRectangle.IntersectsWith(bounds))
            {
                OnPaint(e);
            }
        }

        private void ParentMouseMove(object sender, MouseEventArgs e)
        {
            bool over = VisibleResolved && MouseCaptured;
            if (over == mouseOver)
            {
                return;
            }
            mouseOver = over;
            if (over)
            {
                OnMouseEnter();
            }
            else
            {
                OnMouseLeave();
            }
        }

        private void ParentMouseLeave(object sender, EventArgs e)
        {
            if (mouseOver)
            {
                mouseOver = false;
                OnMouseLeave();
            }
        }

        private void ParentMouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && VisibleResolved && MouseCaptured)
            {
                OnClick(e);
            }
        }
    }
}
