/*
 * Exposes a settable USSD enabled flag together with an event for its changes.
 */
using Galrotro.Core.Contracts;
using System;

namespace Galrotro.Core.Contracts
{
    public interface IUssdHandler
    {
        event Action UssdEnabledChanged;

        bool UssdEnabled { get; set; }
    }
} // Galrotro.Core.Contracts
