namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Arguments for a PIN change prompt; the handler fills Result.
    /// </summary>
    public interface IChangePinArguments
    {
        IChangePinResult Result { get; }
        
        /// <summary>
        /// Remaining number of attempts. When no attempts are left the pin is blocked.
// ReSharper disable LocalizableElement
        /// </summary>
        int AttemptsRemaining { get; }
// ReSharper restore LocalizableElement
    }
}
