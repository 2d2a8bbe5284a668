/*
 * Menu item surface with enabled, visible, image and text properties, all read-write.
 */
using System.Drawing;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IMenuItemTool
  {
    bool Enabled { get; set; }
    bool Visible { get; set; }
    Image Image { get; set; }
    string Text { get; set; }
  }
}
