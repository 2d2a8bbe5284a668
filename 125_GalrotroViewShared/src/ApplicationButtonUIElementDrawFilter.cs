#region Using Directives

using System.Drawing;

using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Resources;

#endregion

namespace Galrotro.View.Shared
{
    /// <summary>
    /// The filter class to be used for the drawing filter type for Ultra Toolbars Manager control.
    /// </summary>
    public class ApplicationButtonUIElementDrawFilter : IUIElementDrawFilter
    {
        #region IUIElementDrawFilter Members

        /// <summary>
        /// Specifies what drawing phases of the specified control the filter is interested in.
        /// </summary>
        /// <param name="drawParams">The parameters for drawing the element.
        /// Please refer for <see cref="UIElementDrawParams.Element" />.</param>
        public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
        {
            // Only the application menu button is filtered; every other element in the toolbar
            // draws unchanged.
            if (drawParams.Element is ApplicationMenuButtonUIElement)
            {
                // This phase runs early enough to set the background image before the element is
                // painted.
                return DrawPhase.BeforeDrawBorders;
            }

            return DrawPhase.None;
        }

        /// <summary>
        /// The notification that the element is about to be drawn.
        /// </summary>
        /// <param name="drawPhase">A <see cref="DrawPhase"/> enum indicating the current drawing phase.</param>
        /// <param name="drawParams">The parameters for drawing the element.
        /// Please refer for <see cref="UIElementDrawParams.Element" />.</param>
        public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
        {
                // Every element that reaches this point is an ApplicationMenuButtonUIElement in
                // the BeforeDrawBorders phase, because GetPhasesToFilter filters no other element
                // or phase.
                drawParams.AppearanceData.ImageBackground = Images.MISALIA_36x36;

            // Returning false lets the default drawing run with the replaced background image.
            return false;
        }

        #endregion
    }
}
