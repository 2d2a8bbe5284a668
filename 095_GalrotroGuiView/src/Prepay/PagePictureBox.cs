/*
 * Shows a program's image stretched to 32 by 32 pixels, with a hover highlight and a managed
 * tooltip. Mouse enter and leave toggle a flag and BackColor. While the flag is set, background
 * painting draws a vertical light yellow to gold gradient instead of the plain back color; after
 * the mouse leaves, base painting uses white.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.Gui.View.Prepay
{
    internal class PagePictureBox : PictureBox
    {
        private readonly IManagedToolTipLogicModel managedToolTip;
        private readonly Image enableImage;
        private bool backGround;

        internal PagePictureBox(IManagedToolTipLogicModel managedToolTip, string caption, Image image)
        {
            this.managedToolTip = managedToolTip;

            Size = new Size(32, 32);
            Image = image;
            enableImage = Image;
            Anchor = AnchorStyles.None;
            SizeMode = PictureBoxSizeMode.StretchImage;

            MouseEnter += (sender, e) =>
                              {
                                  backGround = true;
                                  BackColor = Color.Gold;
                              };
            
            MouseLeave += (sender, e) =>
                              {
                                  backGround = false;
                                  BackColor = Color.White;
                              };

            // Doubled ampersands are collapsed for the tooltip, so a caption such as "Save &&
            // Print" is shown as "Save & Print".
            string withOutDoubleAmpersand = caption.Replace("&&", "&");
            this.managedToolTip.SetToolTip(this, withOutDoubleAmpersand);
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            if (backGround)
            {
                Graphics graph = pevent.Graphics;
                Rectangle bounds = new Rectangle(0, 0, Width, Height);
                LinearGradientBrush gradientBrush = new LinearGradientBrush(bounds, Color.LightYellow, Color.Gold, LinearGradientMode.Vertical);
                graph.FillRectangle(gradientBrush, bounds);
                // The brush is disposed right after the fill, and returning skips the base call so
                // the gradient is not painted over with the solid back color.
                gradientBrush.Dispose();
                return; 
            }
            base.OnPaintBackground(pevent);
        }

        internal void UpdateEnabledFromTool()
        {
        }
    }
}
