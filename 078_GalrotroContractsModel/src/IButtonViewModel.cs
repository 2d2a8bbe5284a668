namespace Galrotro.Contracts.Model
{
  /// <summary>
  /// Interface for enable/disable buttons.
  /// </summary>
  public interface IButtonViewModel
  {
    /// <summary>
    /// Gets the text of the button.
    /// </summary>
    string Text { get; }

    /// <summary>
    /// Gets whether the button should be enabled.
    /// </summary>
    bool Enabled { get; }

    /// <summary>
    /// Gets tooltip to display for button.
    /// </summary>
    string Tooltip { get; }

    /// <summary>
    /// Execute the button command.
    /// </summary>
    void ExecuteCommand();
  }
}
