using System;
using System.Runtime.InteropServices;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Diverse MISALIA-interne Notizen, die fr? Visibility gebraucht werden.
    /// </summary>
	[Serializable]
    [ComVisible(false)]
    [Flags]
	public enum L2VisibilityInfo
    {
        /// <summary>
        /// Alle "blauen" Infos auf Clear sichern.
        /// </summary>
        Clear = 0,

        /// <summary>
        /// Etwas (z.B. WisprControl) teilt mit, dass gerade Showoffs angekommen sind.
        /// </summary>
        ShowoffAdded = 1,

        /// <summary>
        /// Etwas (z.B. WisprControl) teilt mit, dass gerade alle Showoffs abgelaufen sind.
        /// </summary>
        ShowoffRemoved = 2,

        /// <summary>
        /// Von WisprControl gesetzt, wenn irgendeine Information anliegt.
        /// Von UI geloescht, wenn der Messagebox weg ist.
        /// Wichtig: Nie vom WisprControl loeschen!
        /// </summary>
        ShowoffsPresent = 4
    }
}
