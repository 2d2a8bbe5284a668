using System;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// A windowless element showing an image at its own size; an animated image (GIF) plays its
    /// frames while the animation runs, which AutoStart starts for every image set.
    /// </summary>
    public class ImageAnimation : UIElement
    {
        private Image image;
        private bool animating;

        public ImageAnimation(Control parent, IManagedToolTipLogicModel managedToolTip)
            : base(parent, managedToolTip)
        {
            parent.Disposed += (sender, e) => StopAnimation();
        }

        public bool AutoStart { get; set; }

        public Image Image
        {
            get { return image; }
            set
            {
                if (image == value)
                {
                    return;
                }
                StopAnimation();
                image = value;
                if (image != null)
                {
                    Size = image.Size;
                    if (AutoStart)
                    {
                        StartAnimation();
                    }
                }
                Invalidate();
            }
        }

        /// <summary>
        /// Plays the frames of an animated image; a still image stays as it is.
        /// </summary>
        public void StartAnimation()
        {
            if (animating || image == null || !ImageAnimator.CanAnimate(image))
            {
                return;
            }
            ImageAnimator.Animate(image, OnFrameChanged);
            animating = true;
        }

        public void StopAnimation()
        {
            if (!animating)
            {
                return;
            }
            ImageAnimator.StopAnimate(image, OnFrameChanged);
            animating = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (image == null)
            {
                return;
            }
            if (animating)
            {
                ImageAnimator.UpdateFrames(image);
            }
            ImageUtil.DrawImage(e.Graphics, image, Left, Top);
        }

        /// <summary>
        /// Raised on the animator's thread: the repaint is passed to the control's thread.
        /// </summary>
        private void OnFrameChanged(object sender, EventArgs e)
        {
            if (Parent.IsDisposed || !Parent.IsHandleCreated)
            {
                return;
            }
            Parent.BeginInvoke((MethodInvoker)Invalidate);
        }
    }
}
