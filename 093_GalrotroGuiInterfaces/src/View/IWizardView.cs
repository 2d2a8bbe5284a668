/*
 * Wizard page control linked to previous and next pages, with a title, a read-write IMagicItem, a
 * ShouldShow flag and SetItemData.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IWizardView : IUserControl
  {
    string WizardTitle { get; }
    IWizardView PreviousScreen { get; }
    IWizardView NextScreen { get; }
    IMagicItem Item { get; set; }
    bool ShouldShow { get; }
    void SetItemData();
  }
}
