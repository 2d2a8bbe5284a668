/*
 * Model for SIM PIN settings, keyed by device Guid. It reads PIN options and sets whether the PIN
 * is saved. Changing the PIN and turning it on or off each have a request method, an event that
 * carries its arguments and an abort event. Overloads that take YesNoOptions act on the selected
 * device.
 */
using System;

using Galrotro.Base.Contracts;
using Galrotro.Contracts.Common;
using Galrotro.Core.Contracts;

namespace Galrotro.Contracts.Model
{
  public interface IPinOptionsModel
  {
    event MisaliaAction PinOptionsChanged;

    IL2MobileSimPinOptions GetPinOptions( Guid deviceId );

    void SetSavePinOption( Guid deviceId, bool pinShouldBeSaved );

    event Action<IChangePinArguments> ChangePinRequested;
    event MisaliaAction AbortChangePinRequested;
    void ChangePinCode( Guid deviceId );

    event Action<IPinRequiredArguments> TogglePinRequested;
    event MisaliaAction AbortTogglePinRequested;
    void RequestPin( Guid deviceId, bool pinShouldBeEnabled );
    bool SelectedMobileDeviceIsCurrentAndActive { get; }
    bool CurrentSimHasSecurity { get; }

    /// <summary>
    /// The IMSI switch mode is chosen here too, by option and flag.
    /// </summary>
    void ChooseImsiSwitchMode( ImsiSwitchOptions option, bool value );

    // The PIN commands' form: the answer of a yes/no option, for the selected device
    void RequestPin( YesNoOptions option );
    void SavePin( YesNoOptions option );
  }
}
