using System;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// A button drawn as an image, which changes when the mouse hovers or presses it
    /// (HoveringBehavior.Appearance and its hot-tracked and clicked appearances).
    /// </summary>
    public class ImageButton : OptimizedUserControl
    {
        public ImageButton()
        {
            HoveringBehavior = new HoveringBehavior();
            HoveringBehavior.Attach(this);
            Cursor = Cursors.Hand;
        }

        public HoveringBehavior HoveringBehavior { get; private set; }
    }
}
