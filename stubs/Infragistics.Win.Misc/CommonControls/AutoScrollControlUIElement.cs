// Stand-in for Infragistics' Infragistics.Win.Misc.CommonControls.AutoScrollControlUIElement, written from the
// callers: the main element of a control whose containers scroll, with the scroll bar elements it places.
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.Misc.CommonControls
{
    public class AutoScrollControlUIElement : UIElement
    {
        private readonly Control control;

        public AutoScrollControlUIElement(Control control, Control owner) : base(null)
        {
            this.control = control;
        }

        public override Control Control { get { return control; } }

        /// <summary>
        /// Places scroll bar elements for the container along the right and bottom of the rectangle (reusing old
        /// ones) and leaves in rect the area that is left for the container.
        /// </summary>
        protected void PositionScrollBars(Control container, ref Rectangle rect, bool verticalVisible, bool horizontalVisible, UIElementsCollection oldElements)
        {
            int width = SystemInformation.VerticalScrollBarWidth, height = SystemInformation.HorizontalScrollBarHeight;
            if (verticalVisible)
            {
                ChildElements.Add(TakeElement(oldElements, new Rectangle(rect.Right - width, rect.Top, width, rect.Height - (horizontalVisible ? height : 0))));
                rect.Width -= width;
            }
            if (horizontalVisible)
            {
                ChildElements.Add(TakeElement(oldElements, new Rectangle(rect.Left, rect.Bottom - height, rect.Width, height)));
                rect.Height -= height;
            }
        }

        private UIElement TakeElement(UIElementsCollection oldElements, Rectangle rect)
        {
            UIElement element = null;
            if (oldElements != null && oldElements.Count > 0)
            {
                element = oldElements[0];
                oldElements.RemoveAt(0);
            }
            element = element ?? new UIElement(this);
            element.Rect = rect;
            return element;
        }
    }
}
