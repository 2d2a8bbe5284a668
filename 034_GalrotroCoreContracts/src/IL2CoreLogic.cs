/*
 * Controls switching behaviour through flags and modes, methods to change, suspend, update or
 * activate it, and events for suspend changes, method setting, connect permission and device
 * removal.
 */
using System;
using Galrotro.Data;
using Galrotro.Base.Contracts;

namespace Galrotro.Core.Contracts
{
    public interface IL2CoreLogic
    {
        #region properties

        bool HasAbc { get; }

        bool IsAbcFullMode { get; }

        bool HasSpecialModeChange { get; }

        bool AbcSuspendMode { get; set; }

        SwitchingBehaviourMode AbcSwitchingMode { get; }

        SwitchingBehaviourMode OnButtonAbcSwitchingMode { get; }

        bool InCorporateScenario { get; set; }

        bool HasCorporateAnchorpoint { get; }

        bool AskBeforeSwitchingAbcBehaviour { get; set; }

        #endregion

        #region methods

        // extra
        void ConnectToCurrentWwanConnection(ServiceType type);

        void DisconnectToCurrentWwanConnection(ServiceType type, L0DisconnectReason reason);

        #endregion

        #region events

        event Action AbcSuspendModeChanged;

        event Action AbcMethodSet;

        // extra
        event Action<ServiceType> AskForAllowConnect;

        event Action CurrentDeviceRemoved;

        #endregion

        #region methods

        /// <summary>
        /// Answer path for AskForAllowConnect: the event carries a ServiceType, and this call
        /// carries back the bool answer.
        /// </summary>
        void AllowConnectAnsweredBy(bool allow);

        void WaitUntilFinished(int millisecondsTimeout);

        void ChangeAbcBehaviour(SwitchingBehaviourMode mode, bool hasServiceOfWebSessions);

        void PerformAbcUpdate();

        /// <summary>
        /// reset defaults to true, so a caller passing only active gets reset behaviour.
        /// </summary>
        void SetActiveState(bool active, bool reset = true);

        /// <summary>
        /// Settable AbcSuspendMode and this method give two ways to change the suspend state.
        /// </summary>
        void AbcSetSuspendMode(bool value);

        // extra
        ImsiType GetCurrentImsiType();

        #endregion
    }
}
