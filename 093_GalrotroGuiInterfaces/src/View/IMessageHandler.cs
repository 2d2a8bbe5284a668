/*
 * Declares one handled message ID and a Handle method taking a WinForms Message by ref.
 */
using System.Windows.Forms;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IMessageHandler
  {
    int HandledMessage { get; }
    bool Handle(ref Message m);
  }
}
