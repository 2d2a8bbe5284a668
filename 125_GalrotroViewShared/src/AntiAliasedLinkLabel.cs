namespace Galrotro.View.Shared
{
    #region Using Directives

    using System.Windows.Forms;

    #endregion

    /// <summary>
    /// Creating an anti-aliased Link from the simple windows label
    /// </summary>
    public class AntiAliasedLinkLabel : LinkLabel
    {
        #region Protected Methods

        /// <summary>
        /// Applies the shared text rendering hint before the link label draws its text and link
        /// areas.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.TextRenderingHint = Fonts.GetFonts().TextRenderingHint;
            base.OnPaint(e);
        }

        #endregion
    }
}
