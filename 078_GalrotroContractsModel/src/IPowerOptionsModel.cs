namespace Galrotro.Contracts.Model
{
  /// <summary>
  /// Power options of the selected device, and whether the radio access technology tool is shown.
  /// </summary>
  public interface IPowerOptionsModel
  {
    /// <summary>
    /// The power option flags set for the selected device.
    /// </summary>
    PowerOptions PowerOptions { get; }

    bool RatSelectionToolVisible { get; }

    /// <summary>
    /// Sets or clears one power option of the selected device.
    /// </summary>
    void SetPowerMode( PowerOptions option, bool value );
  }
}
