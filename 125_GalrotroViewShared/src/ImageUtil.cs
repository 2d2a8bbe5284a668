using System.Drawing;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// Drawing helpers for images.
    /// </summary>
    public static class ImageUtil
    {
        /// <summary>
        /// Draws the image at its size in pixels, whatever resolution the image file states
        /// (Graphics.DrawImage(image, x, y) would scale it by its resolution).
        /// </summary>
        public static void DrawImage(Graphics graphics, Image image, int x, int y)
        {
            graphics.DrawImage(image, new Rectangle(x, y, image.Width, image.Height));
        }
    }
}
