/*
 * Holds one shared set of fonts in a fixed face at several point sizes, built once when the type
 * is first used and reached through GetFonts. Before each Font is created, its requested size is
 * snapped to a whole number of pixels at the screen's horizontal DPI. Text rendering uses the
 * system default hint, since anti-aliasing is switched off.
 */
using System.Drawing;
using System.Drawing.Text;
using Galrotro.Platform;

namespace Galrotro.View.Shared
{
    public class Fonts
    {
        public const string DefaultFont = "Galrotro Rg";

        #region Static Fields

        /// <summary>
        /// Created by the static initializer, so the DPI is read once and the cached fonts are not
        /// rebuilt if it changes later.
        /// </summary>
        private static readonly Fonts fonts = new Fonts();

        #endregion        

        #region Properties

        public Font Small { get; private set; }

        public Font SmallBold { get; private set; }
        public Font Normal { get; private set; }
        public Font NormalBold { get; private set; }
        public Font MediumBold { get; private set; }
        public Font Medium { get; private set; }
        public Font Large { get; private set; }
        public Font Title { get; private set; }
        public Font QuickstartTitle { get; private set; }

        public bool UseAntiAliasing { get; private set; }

        public TextRenderingHint TextRenderingHint { get; private set; }
        #endregion

        #region Construction and Finalization

        private Fonts()
        {
            this.Small = GetFont(9.0f);
            this.SmallBold = GetFont(9.0f, FontStyle.Bold);

            this.Normal = GetFont(10.0f);
            this.NormalBold = GetFont(10.0f, FontStyle.Bold);

            this.Medium = GetFont(11.0f);
            this.MediumBold = GetFont(11.0f, FontStyle.Bold);

            this.Large = GetFont(12.0f);
            this.Title = GetFont(12.0f);

            this.QuickstartTitle = GetFont(14.0f);

            this.UseAntiAliasing = false;
            // UseAntiAliasing is fixed to false just above, so this always yields SystemDefault.
            this.TextRenderingHint = this.UseAntiAliasing ? TextRenderingHint.AntiAlias : TextRenderingHint.SystemDefault;
        }

        /// <summary>
        /// Gets the current font definition set.
        /// </summary>
        /// <returns>The current set of font definitions.</returns>
        internal static Fonts GetFonts()
        {
            return fonts;
        }

        #endregion

        #region Public Methods

        public Font GetFont(float emSize)
        {
            return this.GetFont(emSize, FontStyle.Regular);
        }

        /// <summary>
        /// Every call creates a new Font that the caller is responsible for disposing; the
        /// properties hold fonts created once, in the constructor.
        /// </summary>
        public Font GetFont(float emSize, FontStyle fs)
        {
            return new Font(DefaultFont, GetDeviceIndependentPoints(emSize), fs, GraphicsUnit.Point);
        }

        public Font WithStyle(Font font, FontStyle fs)
        {
            return new Font(font, fs);
        }

        #endregion

        private float GetDeviceIndependentPoints(float emSize)
        {
            const float CONVERSION_FACTOR = 72;
            // Points become pixels, are rounded to a whole pixel and become points again. At 96
            // DPI, 10 pt is 13.33 px, rounded to 13, giving 9.75 pt; 9 pt is exactly 12 px and
            // stays 9 pt. Math.Round rounds halves to even.
            float inches = emSize / CONVERSION_FACTOR;
            int dpi = EnvironmentData.GetInstance().OperatingSystem.DotsPerInch.Width;
            float emPixels = (float)System.Math.Round(inches * dpi);
            float deviceIndependentEmPixels = (emPixels / dpi) * CONVERSION_FACTOR;

            return deviceIndependentEmPixels;
        }
    }
}
