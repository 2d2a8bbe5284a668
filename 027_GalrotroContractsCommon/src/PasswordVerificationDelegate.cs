/*
 * Callback that receives IPasswordVerificationData, whose IsValid and ErrorInformation are
 * writable.
 */
namespace Galrotro.Contracts.Common
{
    public delegate void PasswordVerificationDelegate(IPasswordVerificationData passwordVerificationData);
}
