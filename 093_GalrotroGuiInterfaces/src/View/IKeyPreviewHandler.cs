/*
 * Takes a WinForms KeyEventArgs to handle; its Handled flag can be set by the handler.
 */
using System.Windows.Forms;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IKeyPreviewHandler
  {
    void HandleKeyEvent(KeyEventArgs e);
  }
}
