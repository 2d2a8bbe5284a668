/*
 * Three payload-free events; a subscriber learns only which of the three conditions occurred.
 */
using System;

namespace Galrotro.Core.Contracts
{
    public interface IFirstNwSearchTimeout
    {
        #region events

        event Action AutoNetworkSearchTimeout;

        event Action SimActivationRequired;

        event Action DeviceInRestrictedState;

        #endregion
    }
}
