/*
 * Collapsible header bar. A click toggles IsFlyOutOpen, and OnIsFlyOutOpenChanged then shows or
 * hides FlyoutContent, resizes the bar to fit and repaints. The bar draws an expanded or collapsed
 * arrow at the top-left with the Text caption beside it.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Galrotro.Resources;

namespace Galrotro.View.Shared
{
    public class Flyout : UserControl
    {
        #region Constants
        protected const int DefaultHeight = 24;
        const int DefaultWidth = 500;
        #endregion 

        #region Fields
        private Control flyoutContent;
        #endregion 

        public Flyout()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        #region Properties
        protected virtual Rectangle CaptionRectangle
        {
            // The caption starts 34 px in, to the right of the arrow drawn at the origin, and
            // spans the header height.
            get { return new Rectangle(34, 0, Width - 34, DefaultHeight); }
        }

        protected bool IsFlyOutOpen { get; set; }

        protected Control FlyoutContent
        {
            get { return flyoutContent; }
            set
            {
                flyoutContent = value;
                // Applies the current open state to newly assigned content right away.
                OnIsFlyOutOpenChanged();
            }
        }
        #endregion 

        private void InitializeComponent()
        {
            SuspendLayout();

            // 
            // FlyOut
            // 
            IsFlyOutOpen = false;
            this.Size = new System.Drawing.Size(DefaultWidth, DefaultHeight);
            this.MinimumSize = new System.Drawing.Size(0, DefaultHeight);
            this.BackColor = Appearance.GalrotroRed;
            this.ResumeLayout(false);
            this.PerformLayout();
      
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            IsFlyOutOpen = !IsFlyOutOpen;
            OnIsFlyOutOpenChanged();
        }

        protected virtual void OnIsFlyOutOpenChanged()
        {
            // Without content there is nothing to size, so the header keeps its current height.
            if (FlyoutContent == null)
                return;

            FlyoutContent.Visible = IsFlyOutOpen;
            RecalculateHeight();
            
            // Places the content one pixel below the header.
            flyoutContent.Location = new Point(0, DefaultHeight + 1);

            Invalidate();
        }

        protected void RecalculateHeight()
        {
            // Requires flyoutContent whenever the bar is open. E.g. content 100 px high gives a
            // height of 124 when open and 24 when closed.
            Height = IsFlyOutOpen ? DefaultHeight + flyoutContent.Height : DefaultHeight; 
        }
        
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Image arrow = IsFlyOutOpen ? Galrotro.Resources.Images.arrow_expanded : Galrotro.Resources.Images.arrow_collapsed;
            e.Graphics.DrawImage(arrow, 0, 0);

            StringLayout layout = new StringLayout(e.Graphics);
            layout.DrawString(Text, Appearance.Fonts.Title, Appearance.TitleBarForeColor, CaptionRectangle, ContentAlignment.MiddleLeft);
        }
    }
}
