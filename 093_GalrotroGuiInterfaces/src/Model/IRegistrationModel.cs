/*
 * Reports whether registration is required, the registration page, and starts registration.
 */
namespace Galrotro.Gui.Interfaces.Model
{
  public interface IRegistrationModel
  {
    bool RegistrationRequired { get; }
    string RegistrationPage { get; }

    void BeginRegistration();
  }
}
