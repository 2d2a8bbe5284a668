/*
 * Extends the basic device contract with mobile operations: entering and changing a PIN, enabling
 * or disabling, disconnecting and querying available networks. It also exposes firmware,
 * manufacturer, model and IMEI details and the attached SIM.
 */
namespace Galrotro.DeviceAccess.Interfaces
{
   internal interface IMobileDevice : IDevice
   {
      bool ChangePin(string oldValue, string newValue);
      bool RequestPin(string pinValue, bool enterPIN);
      void SetSwEnabled(bool enable, bool signalEnableDisableSuccess);
   
      string FirmwareVersion { get; }
      string Manufacturer { get; }
      string Model { get; }
      string Imei { get; }
      ISim Sim { get; }
      ulong Disconnect();
      void QueryAvailableNetworks();
   }
}
