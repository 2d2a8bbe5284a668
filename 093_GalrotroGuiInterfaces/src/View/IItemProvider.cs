/*
 * Receives an item through SetItem; TItem is contravariant, so it is input-only.
 */
namespace Galrotro.Gui.Interfaces.View
{
  public interface IItemProvider<in TItem>
  {
    void SetItem(TItem item);
  }
}
