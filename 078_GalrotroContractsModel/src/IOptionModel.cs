/*
 * Options contract to restart and to save the profile, with optional reset.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.Contracts.Model
{
  public interface IOptionModel
  {
    void Restart();

    void SaveProfile(bool reset);
  }
}
