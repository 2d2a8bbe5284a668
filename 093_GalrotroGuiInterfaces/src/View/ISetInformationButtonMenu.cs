/*
 * Hands a WinForms ContextMenuStrip to the implementer as the information button's menu.
 */
using System.Windows.Forms;

namespace Galrotro.Gui.Interfaces.View
{
  public interface ISetInformationButtonMenu
  {
    void SetInformationButtonMenu(ContextMenuStrip menu);
  }
}
