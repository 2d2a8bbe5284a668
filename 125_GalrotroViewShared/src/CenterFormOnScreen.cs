/*
 * Places a form in the middle of the primary screen's working area, but only when its
 * StartPosition is CenterScreen; a null form or any other start position is left untouched.
 */
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// cencter the form
    /// </summary>
    public class CenterFormOnScreen
    {
        /// <summary>
        /// center the screen
        /// </summary>
        /// <param name="form">form</param>
        public void CenterForm(Form form)
        {
            if (form == null)
            {
                return;
            }

            if (form.StartPosition != FormStartPosition.CenterScreen)
            {
                return;
            }

            var screen = Screen.PrimaryScreen;

            int x, y;

            // Example: a working area 1920 wide and a form 800 wide give x = (1920 - 800) / 2 =
            // 560.
            x = (screen.WorkingArea.Width - form.Width) / 2;
            y = (screen.WorkingArea.Height - form.Height) / 2;

            form.SetDesktopLocation(x, y);
        }
    }
}
