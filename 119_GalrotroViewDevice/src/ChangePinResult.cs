using Galrotro.Core.Contracts;

namespace Galrotro.View.Device
{
  /// <summary>
  /// View model of the Change Pin1 Code Dialog
  /// </summary>
  internal class ChangePinResult : IChangePinResult
  {
    /// <summary>
    /// Creates a new instance of <see cref="ChangePinResult"/>.
    /// </summary>
    /// <param name="attemptsRemaining">The number of attempts remaining before the SIM is blocked with the new PIN.</param>
    internal ChangePinResult( int attemptsRemaining )
    {
      // The count is fixed when the object is built. The PIN fields are filled in later through
      // their setters.
      AttemptsRemaining = attemptsRemaining;
    }

    /// <summary>
    /// Gets or sets the Pin 1 code, currently entered by the user
    /// </summary>
    public string OldPin { get; set; }

    /// <summary>
    /// Gets or sets the new Pin 1 code
    /// </summary>
    public string NewPin { get; set; }

    /// <summary>
    /// Gets or sets if PIN has been entered
    /// </summary>
    /// <value>True if PIN has been entered, otherwise false.</value>
    public bool PinGiven { get; set; }

    /// <summary>
    /// Gets the number of attempts remaining before the SIM is blocked with the new PIN.
    /// </summary>
    public int AttemptsRemaining { get; private set; }
  }
}
