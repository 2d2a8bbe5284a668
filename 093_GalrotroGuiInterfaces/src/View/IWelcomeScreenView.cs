/*
 * Welcome screen window that takes user controls and can be shown with or without a parent Form.
 * It has a name and a read-write location, and CloseView closes it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IWelcomeScreenView
  {
    Point WindowsLocation { get; set; }
    void AddUserControl(IUserControl userControl);
    void ShowView();
    void ShowView(Form parent);
    string Name { get; }
    void CloseView();
  }
}
