/*
 * Offers starting a control panel or control executable with a parameter, or opening network
 * properties.
 */
namespace Galrotro.Gui.Interfaces.Model
{
  public interface IControlPanelLogicModel
  {
    void StartControlPanel(string parameter);
    void StartControlExe(string parameter);
    void OpenNetworkPropertiesControlPanel();
  }
}
