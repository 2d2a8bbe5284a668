// Stand-in for Infragistics' Infragistics.Win.UltraWinProgressBar.UltraProgressBar, written from the callers
// (113's APN checker dialog): a progress bar with Minimum, Maximum and Value.
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinProgressBar
{
    public class UltraProgressBar : ProgressBar
    {
    }
}
