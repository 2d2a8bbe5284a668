/*
 * Gives a button its text, enabled state and tooltip, and the command it runs.
 */
namespace Galrotro.Gui.Interfaces.Model
{
  public interface IButtonViewModel
  {
    string Text { get; }
    bool Enabled { get; }
    string Tooltip { get; }
    void ExecuteCommand();
  }
}
