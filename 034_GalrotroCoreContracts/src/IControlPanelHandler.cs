/*
 * Launches control panel items or executables and opens the network properties panel.
 */
namespace Galrotro.Core.Contracts
{
    public interface IControlPanelHandler
    {
        void StartControlPanel(string s);
        void StartControlExe(string s);
        void OpenNetworkPropertiesControlPanel();
    }
}
