/*
 * Wizard window that can be shown with or without a parent Form, with a name, a read-write
 * location and a close call.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IWizard
  {
    void ShowWizard();

    void ShowWizard(Form parent);

    string Name { get; }

    Point WindowsLocation { get; set; }

    void CloseWizard();
  }
}
