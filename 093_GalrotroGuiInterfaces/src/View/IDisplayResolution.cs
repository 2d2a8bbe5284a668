/*
 * Holds the GUI scale factor, width and height with height bounds; InitializeMaximalDisplaySize
 * measures against a given WinForms Screen.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.Gui.Interfaces.View
{
    public interface IDisplayResolution
    {
        SizeF GuiScaleFactor { get; set; }

        int Height { get; set; }

        int MaxHeight { get; set; }

        int MinHeight { get; set; }

        int Width { get; set; }

        void InitializeMaximalDisplaySize(Screen screen);

        /// <summary>
        /// Calculate the width and height.
        /// </summary>
        void CalculateParameters();
    }
}
