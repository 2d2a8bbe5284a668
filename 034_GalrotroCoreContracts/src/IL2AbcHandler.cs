/*
 * Raises decision-request and notification events and keeps integer action ids. The ids can be set
 * up, counted down, looked up and checked for being outdated, and an old action can be decided by
 * its id.
 */
using System;
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    public interface IL2AbcHandler
    {
        #region properties

        int CurrentActionId { get; }

        SwitchingBehaviourMode AbcSwitchingMode { get; }

        #endregion properties

        #region events

        event Action<IL2AbcDecisionRequestInfo> AbcDecisionRequest;

        event Action<IL2AbcNotificationInfo> AbcNotification;

        #endregion

        #region methods

        bool IsOutdatedAction(int actionId);

        bool DecideAboutOldAbcAction(bool actionConfirmed, bool suspend, int actionId);

        void SetupCurrentActionId(int actionId);

        void CountDownActionIds(int actionId);

        /// <summary>
        /// The bool result comes paired with the out value, so check it before using lastActionId.
        /// </summary>
        bool GetLastActionId(out int lastActionId);

        void ForceWwanConnections();

        #endregion 
    }
}
