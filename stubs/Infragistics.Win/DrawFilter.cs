// Stand-in for Infragistics' Infragistics.Win draw-filter pieces (IUIElementDrawFilter, UIElementDrawParams,
// UIElement), written from the callers: a control hands each element it draws to its draw filter, which may
// draw a phase itself or change the appearance used for it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Infragistics.Win
{
    public interface IUIElementDrawFilter
    {
        DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams);
        bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams);
    }

    /// <summary>A rectangle of a control that draws itself, with its child elements.</summary>
    public class UIElement : IDisposable
    {
        protected UIElementsCollection childElementsCollection;

        public UIElement(UIElement parent) { Parent = parent; }

        public UIElement Parent { get; private set; }
        public Rectangle Rect { get; set; }
        public virtual Control Control { get { return Parent != null ? Parent.Control : null; } }

        public UIElementsCollection ChildElements
        {
            get { return childElementsCollection ?? (childElementsCollection = new UIElementsCollection()); }
        }

        public virtual void Dispose() { }

        public virtual UIElementBorderStyle BorderStyle { get { return UIElementBorderStyle.Default; } }

        public virtual Infragistics.Win.AppStyling.UIRole UIRole { get { return null; } }

        /// <summary>Fills in the appearance values asked for (those not yet set).</summary>
        protected virtual void InitAppearance(ref AppearanceData appearance, ref AppearancePropFlags requestedProps)
        {
        }

        /// <summary>Places the child elements in this element's rectangle.</summary>
        protected virtual void PositionChildElements()
        {
        }

        protected virtual void DrawBackColor(ref UIElementDrawParams drawParams)
        {
            if (drawParams.AppearanceData.BackColor.IsEmpty) return;
            using (var brush = new SolidBrush(drawParams.AppearanceData.BackColor)) drawParams.Graphics.FillRectangle(brush, Rect);
        }

        protected virtual void OnAfterDraw(ref UIElementDrawParams defaultDrawParams)
        {
        }

        /// <summary>Lays the children out and draws: back colour, children, then the after-draw step.</summary>
        public void Draw(Graphics graphics, Rectangle invalidRect)
        {
            PositionChildElements();
            var appearance = new AppearanceData();
            var flags = AppearancePropFlags.AllRender;
            InitAppearance(ref appearance, ref flags);
            var drawParams = new UIElementDrawParams(this, graphics, appearance) { InvalidRect = invalidRect };
            DrawBackColor(ref drawParams);
            if (childElementsCollection != null)
                foreach (var child in childElementsCollection.ToArray())
                    if (child.Rect.IntersectsWith(invalidRect)) child.Draw(graphics, invalidRect);
            OnAfterDraw(ref drawParams);
        }
    }

    public class UIElementsCollection : List<UIElement> { }

    /// <summary>What a draw filter gets: the element, the graphics and the appearance it is drawn with.</summary>
    public struct UIElementDrawParams
    {
        public UIElement Element;
        public Graphics Graphics;
        public Rectangle InvalidRect;
        public AppearanceData AppearanceData;

        public UIElementDrawParams(UIElement element, Graphics graphics, AppearanceData appearanceData)
        {
            Element = element;
            Graphics = graphics;
            InvalidRect = element != null ? element.Rect : Rectangle.Empty;
            AppearanceData = appearanceData;
        }

        public void DrawImage(Image image, Rectangle rect, bool preserveAspect, ImageAttributes attributes)
        {
            if (image == null || Graphics == null) return;
            if (preserveAspect && image.Width > 0 && image.Height > 0)
            {
                float scale = Math.Min((float)rect.Width / image.Width, (float)rect.Height / image.Height);
                int w = (int)(image.Width * scale), h = (int)(image.Height * scale);
                rect = new Rectangle(rect.X + (rect.Width - w) / 2, rect.Y + (rect.Height - h) / 2, w, h);
            }
            if (attributes == null) Graphics.DrawImage(image, rect);
            else Graphics.DrawImage(image, rect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
        }
    }
}
