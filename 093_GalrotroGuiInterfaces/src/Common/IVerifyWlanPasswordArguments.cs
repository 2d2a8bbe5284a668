/*
 * Passes a WLAN password to check, and a result object whose settable validity flag and error text
 * carry the verdict back.
 */
namespace Galrotro.Gui.Interfaces.Common
{
  public interface IVerifyWlanPasswordArguments
  {
    string Password { get; set; }
    IVerifyWlanPasswordResult Result { get; }
  }

  public interface IVerifyWlanPasswordResult
  {
    bool PasswordIsValid { get; set; }
    string ErrorInformation { get; set; }
  }
}
