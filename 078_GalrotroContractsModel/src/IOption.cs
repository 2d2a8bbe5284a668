namespace Galrotro.Contracts.Model
{
  /// <summary>
  /// Possible values (and how they should be presented to the user)
  /// </summary>
  public interface IOption
  {
    /// <summary>
    /// Label shown to the user; it may be null.
    /// </summary>
    string DisplayName { get; }

    object Value { get; }

    /// <summary>
    /// Settable so views can mark the chosen option.
    /// </summary>
    bool Selected { get; set; }
  }
}
