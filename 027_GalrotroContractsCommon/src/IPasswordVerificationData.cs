/*
 * A read-only password, with writable IsValid and ErrorInformation, passed to
 * PasswordVerificationDelegate callbacks.
 */
namespace Galrotro.Contracts.Common
{
    public interface IPasswordVerificationData
    {
        string Password { get; }

        bool IsValid { get; set; }

        string ErrorInformation { get; set; }

    }
}
