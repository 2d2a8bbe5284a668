/*
 * Exposes the device's web UI settings along with an event for changes to them.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;

namespace Galrotro.Core.Contracts
{
    public interface IWebUiSettingsHandler
    {
        IL0DeviceExtraInformationWebUi WebUiSettings { get; }

        event Action WebUiSettingsChanged;
    }
} // Galrotro.Core.Contracts
