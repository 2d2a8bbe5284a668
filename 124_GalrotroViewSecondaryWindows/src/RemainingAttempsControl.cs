using System.Drawing;
using System.Windows.Forms;
using Galrotro.Resources;

namespace Galrotro.View.SecondaryWindows
{
    /// <summary>
    /// Tells the user how many PIN or PUK attempts are left. The PIN and PUK dialogs place it over
    /// their info text; it shows itself only once an attempt has failed, that is, while fewer
    /// attempts are left than a SIM card allows (3 for the PIN, 10 for the PUK).
    /// </summary>
    internal class RemainingAttempsControl : UserControl
    {
        private const int MaximumPinAttempts = 3;
        private const int MaximumPukAttempts = 10;

        private readonly Label labelAttempts;

        public RemainingAttempsControl()
        {
            labelAttempts = new Label { AutoSize = true, MaximumSize = new Size(312, 0), Location = new Point(0, 0), Name = "labelAttempts" };
            Controls.Add(labelAttempts);
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
        }

        /// <summary>
        /// Shows the number of attempts left for the PIN (isPin) or the PUK.
        /// </summary>
        internal void SetUpForAttempts(bool isPin, int attempts)
        {
            labelAttempts.Text = string.Format(isPin ? Strings.RemainingPinAttempts : Strings.RemainingPukAttempts, attempts);
            Visible = attempts < (isPin ? MaximumPinAttempts : MaximumPukAttempts);
        }
    }
}
