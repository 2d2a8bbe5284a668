/*
 * Presenter-hosting option dialog. Show returns a WinForms DialogResult, and AddOptionView adds a
 * named Control page with a lock flag.
 */
using System.Windows.Forms;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IOptionView : IPresenterView
  {
    DialogResult Show();

    void AddOptionView(string displayName, Control view, bool isLocked);
  }
}
