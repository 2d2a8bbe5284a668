/*
 * Exposes the current IStandardView as a read-only property.
 */
namespace Galrotro.Gui.Interfaces.View
{
  public interface IStandardWindowSelector
  {
    IStandardView CurrentStandardWindow { get; }
  }
}
