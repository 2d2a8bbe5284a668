/*
 * Gives access to the WinForms UserControl behind an implementer.
 */
using System.Windows.Forms;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IUserControl
  {
    UserControl UserControl { get; }
  }
}
