/*
 * Base model contract telling whether the model's function is enabled.
 */
namespace Galrotro.Contracts.Model
{
  public interface IModel
  {
    bool IsFunctionEnabled { get; }
  }
}
