using System;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
    /// <summary>
    /// Custom panel which can be placed into, for example, the footer, header or a tab.
    /// </summary>
    public interface IBrandingView : IView, IUserControl
    {
        /// <summary>
        /// Write-only; setting it applies the branding to the panel.
        /// </summary>
        IBranding Branding { set;}

        /// <summary>
        /// Raised when the user clicks the own-number link.
        /// </summary>
        event EventHandler ShowOwnNumberHelp;
    }
}
