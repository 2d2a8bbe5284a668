/*
 * Mobile device detection: start it, check internal or plugged devices once or in a loop, set the
 * default library, and signal switches between quickstart and non-quickstart SDKs.
 */
using Galrotro.Base.Contracts;

namespace Galrotro.Core.Contracts
{
    public interface IL2MobileDeviceSelector
    {
        bool HasPluggedDevice { get; }

        event MisaliaAction SdkChangedBetweenQuickstartAndNonQuickstart;

        void ActivateInternalDeviceChecking();

        void CheckDevices();

        void Start();

        void SetDefaultLibrary();
        void CheckPluggedDevices();
        void CheckPluggedDevicesInLoop();
    }
}
