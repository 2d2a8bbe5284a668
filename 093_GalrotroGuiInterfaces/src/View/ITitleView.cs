/*
 * Title control that inherits the Switch event and adds write-only account menu items and an
 * AllowSwitching flag.
 */
using System.Collections.Generic;

namespace Galrotro.Gui.Interfaces.View
{
  public interface ITitleView : IUserControl, ISwitchView
  {
    IEnumerable<IMenuItemTool> AccountMenuItems { set; }
    bool AllowSwitching { get; set; }
  }
}
