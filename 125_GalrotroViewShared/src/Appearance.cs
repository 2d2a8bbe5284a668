/*
 * Supplies the fixed colour palette and fonts used by the shared view layer as static read-only
 * properties. Nothing is cached or stored, so each read builds its value again and there is no
 * shared state or required call order. Derived entries such as SelectedColor and TitleBarBackColor
 * are computed from other entries at read time, so changing a base colour moves them too.
 */
namespace Galrotro.View.Shared
{
    using System.Drawing;

    public static class Appearance
    {
        public static Fonts Fonts
        {
            get
            {
                // Delegates on every read, so callers get whatever GetFonts returns at that
                // moment; no instance is kept here.
                return Fonts.GetFonts();
            }
        }

        public static Color GalrotroRed
        {
            get
            {
                return Color.FromArgb(230, 0, 0);
            }
        }

        public static Color ForeColor
        {
            get
            {
                return Color.FromArgb(68, 68, 68);
            }
        }

        public static Color BorderColorDark
        {
            get
            {
                return Color.FromArgb(154, 154, 154);
            }
        }

        public static Color BorderColorLight
        {
            get
            {
                return Color.FromArgb(224, 224, 224);
            }
        }

        public static Color SelectedColor
        {
            get
            {
                var foreColor = ForeColor;

                // Keeps ForeColor's RGB and sets alpha to 50 of 255, about 20% opacity; e.g. (68,
                // 68, 68) becomes a translucent grey laid over whatever is behind the selected
                // element.
                return Color.FromArgb(50, foreColor);
            }
        }

        public static Color ControlBackColor
        {
            get
            {
                // Transparent lets the parent's background show through, unlike BackColor, which
                // paints an opaque white.
                return Color.Transparent;
            }
        }

        public static Color BackColor
        {
            get
            {
                return Color.White;
            }
        }

        /// <summary>
        /// Tracks the brand red, so changing GalrotroRed recolours the title bar as well.
        /// </summary>
        public static Color TitleBarBackColor
        {
            get
            {
                return GalrotroRed;
            }
        }

        public static Color TitleBarBackColorHover
        {
            get
            {
                return Color.FromArgb(110, 29, 15);
            }
        }

        public static Color TitleBarBackColorPress
        {
            get
            {
                return Color.FromArgb(181, 43, 32);
            }
        }

        public static Color TitleBarForeColor
        {
            get
            {
                return Color.White;
            }
        }

        public static Color HoverColor
        {
            get
            {
                return Color.FromArgb(208, 218, 229);
            }
        }

        public static Color PressedColor
        {
            get
            {
                return Color.FromArgb(177, 185, 194);
            }
        }

        public static Color GradientStartColor
        {
            get
            {
                return Color.White;
            }
        }

        public static Color GradientEndColor
        {
            get
            {
                return Color.FromArgb(243, 243, 243);
            }
        }

        public static Color RibbonItemColor
        {
            get
            {
                // Same RGB as HoverColor but a separate value, so changing one leaves the other as
                // it is.
                return Color.FromArgb(208, 218, 229);
            }
        }

        public static Color QuickstartTitleBarColor
        {
            get
            {
                return Color.FromArgb(249, 249, 250);
            }
        }

        public static Color QuickstartTextColor
        {
            get
            {
                return Color.FromArgb(64, 64, 64);
            }
        }

        public static Color UsageLimitSignalColor
        {
            get
            {
                // Defined on its own rather than from GalrotroRed (230, 0, 0), so changing the
                // brand red does not change this signal colour.
                return Color.FromArgb(255, 0, 0);
            }
        }

        public static Color UsageProgressColor
        {
            get
            {
                return Color.FromArgb(0, 100, 255);
            }
        }
    }
}
