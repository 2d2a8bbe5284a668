/*
 * Button subclass that sets a fixed bold 8.25-point Microsoft Sans Serif font on construction and
 * re-raises every Click as LeftMouseButtonClick with the same sender and arguments. The title
 * constructor resolves its string through StringsResolverProxy after the default constructor has
 * run.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Resources;
using Galrotro.View.Shared;
using Appearance = Galrotro.View.Shared.Appearance;

namespace Galrotro.View.AdvancedView
{
    internal class GlobalWiFiButton : Button
    {
        public event EventHandler LeftMouseButtonClick;

        public GlobalWiFiButton()
        {
            InitializeWinButton();
        }

        public GlobalWiFiButton(string title) : this()
        {
            Text = StringsResolverProxy.GetString(title);
        }

        /// <summary>
        /// Builds a new Font from the current one, keeping name, unit, GDI charset and vertical
        /// flag and replacing only the size and the bold or regular style.
        /// </summary>
        private Font ChangeFontSize(float fsize, bool bold = true)
        {
            return new Font(Font.Name, fsize, bold ? FontStyle.Bold : FontStyle.Regular, Font.Unit, Font.GdiCharSet, Font.GdiVerticalFont);
        }

        /// <summary>
        /// Each read creates a new Font instance, so callers never share one object.
        /// </summary>
        private Font AppearanceFont
        {
            get
            {
                return new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            }
        }

        /// <summary>
        /// Applies the title-bar colors and attaches two behaviors. The focus behavior answers each
        /// OnGetShowFocusCues request with this button's ShowFocusCues. The hover behavior switches
        /// the back color between normal, hover and press shades while keeping the same fore color.
        /// </summary>
        private void InitializeManagedButton()
        {
            Font = AppearanceFont;
            var focusableBehavior = new FocusableBehavior();
            focusableBehavior.OnGetShowFocusCues += (response) => response(ShowFocusCues);
            focusableBehavior.Attach(this);
            
            ForeColor = Appearance.TitleBarForeColor;
            BackColor = Appearance.TitleBarBackColor;

            new HoveringBehavior
            {
                Appearance = new ControlAppearance
                {
                    ForeColor = Appearance.TitleBarForeColor,
                    BackColor = Appearance.TitleBarBackColor
                },
                HotTrackedAppearance = new ControlAppearance
                {
                    ForeColor = Appearance.TitleBarForeColor,
                    BackColor = Appearance.TitleBarBackColorHover
                },
                ClickedAppearance = new ControlAppearance
                {
                    ForeColor = Appearance.TitleBarForeColor,
                    BackColor = Appearance.TitleBarBackColorPress
                }
            }.Attach(this);
        }

        private void InitializeWinButton()
        {
            Font = AppearanceFont;
            // Button.Click also fires for keyboard activation and PerformClick, so
            // LeftMouseButtonClick is not limited to mouse input.
            Click += (sender, e) =>
            {
                if (LeftMouseButtonClick != null)
                {
                    LeftMouseButtonClick(sender, e);
                }
            };
        }
    }
}
