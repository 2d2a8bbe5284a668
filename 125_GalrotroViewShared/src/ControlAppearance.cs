/*
 * Plain mutable holder for one control's fore colour, back colour, image and border flag.
 */
namespace Galrotro.View.Shared
{
    using System.Drawing;

    public class ControlAppearance
    {
        public Color ForeColor { get; set; }

        public Color BackColor { get; set; }

        public Image Image { get; set; }

        public bool HasBorder { get; set; }
    }
}
