/*
 * Exposes a FormClosing event and a ProcessFormClosing method, both taking a WinForms
 * FormClosingEventArgs.
 */
using System;
using System.Windows.Forms;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IFormClosingHandler
  {
    event Action<FormClosingEventArgs> FormClosing;
    void ProcessFormClosing(FormClosingEventArgs e);
  }
}
