/*
 * Lets an object report unsaved modification.
 */
namespace Galrotro.Gui.Interfaces.Model
{
  public interface IModifyable
  {
    bool IsModified { get; }
  }
}
