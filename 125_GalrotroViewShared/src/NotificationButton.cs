using System.Drawing;

namespace Galrotro.View.Shared
{
    public sealed class NotificationButton : ConnectButton
    {
        public NotificationButton(Image activeImage, Image inactiveImage)
            : base(activeImage, inactiveImage)
        {            
        }

        public NotificationButton(Image activeImage)
            : base(activeImage, null)
        {            
        }

        /// <summary>
        /// One pixel taller than the base area so two lines of text fit; example: height 40, offset
        /// 6 gives 35.
        /// </summary>
        protected override Rectangle TextLayoutRectangle
        {
            get
            {
                return new Rectangle(
                    new Point(0, 0), 
                    new Size(this.Size.Width, Size.Height - this.TextOffsetY + 1));    //make this bigger as it can show 2 lines of text.                
            }
        }

        /// <summary>
        /// Kept one pixel taller to match the enlarged text area.
        /// </summary>
        protected override Rectangle FocusCuesRectangle
        {
            get
            {
                return new Rectangle(
                    new Point(5, 5),
                    new Size(this.Size.Width - 10, Size.Height - 10 - this.TextOffsetY + 1));   //make this bigger as it can show 2 lines of text.
            }
        }
    }
}
