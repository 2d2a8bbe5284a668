/*
 * Exposes a sequence of alerts, with flags for new alerts, configuration and presence, and
 * AlertsChanged to prompt re-reading them.
 */
using System;
using System.Collections.Generic;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
    public interface IVsraUpdatesModel
    {
        event Action AlertsChanged;

        IEnumerable<IVsraAlert> Alerts { get; }

        bool HasNewAlerts { get; }

        bool IsConfigured { get; }

        bool HasAlerts { get; }

    }
}
