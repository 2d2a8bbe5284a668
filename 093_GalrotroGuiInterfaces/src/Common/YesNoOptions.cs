/*
 * Offers yes, no or an invisible state for a two-way option.
 */
using System.Drawing.Imaging;

namespace Galrotro.Gui.Interfaces.Common
{
  public enum YesNoOptions
  {
    Yes,
    No,
    Invisible,
  }
}
