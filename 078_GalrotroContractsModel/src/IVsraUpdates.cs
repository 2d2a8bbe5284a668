using System;
using System.Collections.Generic;
using System.IO;
using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Model
{
    /// <summary>
    /// One security alert with its title, message and creation date.
    /// </summary>
    public interface IVsraAlert
    {
        string Title { get; }
        string Message { get; }
        DateTime CreationDate { get; }
    }

    public interface IVsraParser
    {
        /// <summary>
        /// Parse results arrive through this event, not as a return value.
        /// </summary>
        event Action<IEnumerable<IVsraAlert>> Parsed;
        void DoParse(TextReader reader);
    }

    /// <summary>
    /// Listeners re-read Alerts and the flags when AlertsChanged fires.
    /// </summary>
    public interface IVsraUpdatesModel
    {
        /// <summary>
        /// Raised when the collection of IVsraAlerts has changed
        /// </summary>
        event MisaliaAction AlertsChanged;

        /// <summary>
        /// Returns an enumeration of alerts
        /// </summary>
        IEnumerable<IVsraAlert> Alerts { get; }

        /// <summary>
        /// Returns whether there are new alerts
        /// </summary>
        bool HasNewAlerts { get; }

        /// <summary>
        /// Returns whether the alerts are configured to be checked
        /// </summary>
        bool IsConfigured { get; }

        /// <summary>
        /// Returns whether there are old alerts
        /// </summary>
        bool HasAlerts { get; }
    }
}
