/*
 * Declares the device operations a presenter implements; several take option values from the
 * imported model and data namespaces, some paired with a boolean setting.
 */
using Galrotro.Contracts.Model;
using Galrotro.Data;

namespace Galrotro.Contracts.Presenter
{
    public interface IDevicePresenter
    {
        void RemoveDevice();

        // Members the device commands call
        void AddDevice();
        void ChangePinCode(ChangePinOptions option);
        void ChooseImsiSwitchMode(ImsiSwitchOptions option, bool value);
        void SetPowerMode(PowerOptions option, bool value);
        void SetServices(PreferredWanConnection preferred);
    }
}
