// Stand-in for Infragistics' Infragistics.Win.Utilities and DrawUtility, written from the callers.
using System;
using System.Drawing;

namespace Infragistics.Win
{
    public static class Utilities
    {
        /// <summary>The object a weak reference still holds, else null.</summary>
        public static object GetWeakReferenceTarget(WeakReference reference)
        {
            return reference != null && reference.IsAlive ? reference.Target : null;
        }
    }

    public static class DrawUtility
    {
        /// <summary>
        /// Draws a shadow of the given depth right of and below the bounds, fading from the alpha given to nothing,
        /// clipped to the invalid rectangle.
        /// </summary>
        public static void DrawBorderShadow(Graphics graphics, Rectangle invalidRect, Rectangle bounds, Color color, int alpha, int offset, int depth)
        {
            var clip = graphics.Clip;
            graphics.SetClip(invalidRect);
            for (int i = 0; i < depth; i++)
            {
                using (var brush = new SolidBrush(Color.FromArgb(alpha * (depth - i) / depth / depth, color)))
                {
                    graphics.FillRectangle(brush, bounds.Right + i, bounds.Top + offset + i + 1, 1, bounds.Height - offset);
                    graphics.FillRectangle(brush, bounds.Left + offset + i + 1, bounds.Bottom + i, bounds.Width - offset, 1);
                }
            }
            graphics.Clip = clip;
        }
    }
}
