// Stand-in for Infragistics' Infragistics.Win.Layout interfaces, written from the callers: a container a layout
// places its items in.
using System.Drawing;

namespace Infragistics.Win.Layout
{
    public interface ILayoutItem
    {
        Size MinimumSize { get; }
        Size PreferredSize { get; }
        bool IsVisible { get; }
    }

    public interface ILayoutContainer
    {
        /// <summary>The area the items are laid out in.</summary>
        Rectangle GetBounds(object containerContext);

        /// <summary>Puts an item at the rectangle the layout gave it.</summary>
        void PositionItem(ILayoutItem item, Rectangle rect, object containerContext);
    }
}
