/*
 * Maps an arbitrary object value to an IOption.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IOptionConverter
  {
    IOption Convert(object value);
  }
}
