/*
 * Registers an IToolAdapter under a string name.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IOpCoButtonInstancesManager
  {
    void Add(string name, IToolAdapter toolAdapter);
  }
}
