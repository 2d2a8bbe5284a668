namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// When AttemptsRemaining reaches zero the PUK can no longer be entered.
    /// </summary>
    public interface IPukRequiredArguments
    {
// ReSharper disable LocalizableElement
        int AttemptsRemaining { get; }
// ReSharper restore LocalizableElement
        IPukRequiredResult Result { get; }
    }
}
