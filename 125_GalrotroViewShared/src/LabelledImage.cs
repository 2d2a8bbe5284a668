using System;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// A windowless element showing an image with a text beside it: the image on the leading side
    /// (the right one when IsRightToLeft), the text in the rest of the element.
    /// </summary>
    public class LabelledImage : UIElement
    {
        /// <summary>
        /// Space between the image and the text.
        /// </summary>
        private const int ImageTextSpacing = 4;

        private Image image;
        private ImageLayout imageLayout = ImageLayout.None;
        private bool autoSize;
        private Size? textOffset;

        public LabelledImage(Control parent, IManagedToolTipLogicModel managedToolTip)
            : base(parent, managedToolTip)
        {
        }

        public LabelledImage(UIElement parentElement, IManagedToolTipLogicModel managedToolTip)
            : base(parentElement, managedToolTip)
        {
        }

        public Image Image
        {
            get { return image; }
            set
            {
                if (image == value)
                {
                    return;
                }
                image = value;
                OnImageChanged(value);
                AdjustSize();
                Invalidate();
            }
        }

        /// <summary>
        /// None places the image on the leading side, vertically centred, with the text beside
        /// it; Center centres it in the element.
        /// </summary>
        public ImageLayout ImageLayout
        {
            get { return imageLayout; }
            set
            {
                imageLayout = value;
                Invalidate();
            }
        }

        public bool IsRightToLeft { get; set; }

        /// <summary>
        /// When set, the element takes the size of its image and text.
        /// </summary>
        public bool AutoSize
        {
            get { return autoSize; }
            set
            {
                autoSize = value;
                AdjustSize();
            }
        }

        /// <summary>
        /// Where the text starts, from the element's top-left corner: where a layout set it, else
        /// past the image on its left.
        /// </summary>
        public Size TextOffset
        {
            get
            {
                if (textOffset.HasValue)
                {
                    return textOffset.Value;
                }
                if (image == null || IsRightToLeft || imageLayout != ImageLayout.None)
                {
                    return Size.Empty;
                }
                return new Size(image.Width + ImageTextSpacing, 0);
            }
            set
            {
                textOffset = value;
                Invalidate();
            }
        }

        protected virtual void OnImageChanged(Image newValue)
        {
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            AdjustSize();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (image != null)
            {
                ImageUtil.DrawImage(e.Graphics, image, ImageBounds.X, ImageBounds.Y);
            }

            if (string.IsNullOrEmpty(Text))
            {
                return;
            }

            var textArea = ClientRectangle;
            if (image != null && imageLayout == ImageLayout.None)
            {
                textArea.Width -= image.Width + ImageTextSpacing;
                if (!IsRightToLeft)
                {
                    textArea.X += image.Width + ImageTextSpacing;
                }
            }
            var layout = new StringLayout(e.Graphics) { UseRightToLeft = IsRightToLeft };
            layout.DrawString(Text, Font, ForeColor, textArea, TextAlign);
        }

        private Rectangle ImageBounds
        {
            get
            {
                var area = ClientRectangle;
                int y = area.Top + (area.Height - image.Height) / 2;
                if (imageLayout == ImageLayout.Center)
                {
                    return new Rectangle(area.Left + (area.Width - image.Width) / 2, y, image.Width, image.Height);
                }
                int x = IsRightToLeft ? area.Right - image.Width : area.Left;
                return new Rectangle(x, y, image.Width, image.Height);
            }
        }

        /// <summary>
        /// Sizes an AutoSize element to its image and text.
        /// </summary>
        private void AdjustSize()
        {
            if (!autoSize)
            {
                return;
            }
            var textSize = string.IsNullOrEmpty(Text) ? Size.Empty : TextRenderer.MeasureText(Text, Font);
            int imageWidth = image == null ? 0 : image.Width + (textSize.IsEmpty ? 0 : ImageTextSpacing);
            int imageHeight = image == null ? 0 : image.Height;
            Size = new Size(imageWidth + textSize.Width, Math.Max(imageHeight, textSize.Height));
        }
    }
}
