/*
 * Lets a model report whether its function is enabled.
 */
namespace Galrotro.Gui.Interfaces.Model
{
  public interface IModel
  {
    bool IsFunctionEnabled { get; }
  }
}
