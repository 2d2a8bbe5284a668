/*
 * Exposes availability, a settable management mode, two decision events, and methods to postpone
 * or resolve conflicts.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.Core.Contracts
{
    public interface IL2ConflictHandling
    {
        #region properties

        bool IsAvailable { get; }

        L2ConflictManagementMode ManagementMode { get; set; }

        #endregion

        #region events

        event Action DecideConflictManagementMode;

        event Action DecideConflictResolution;

        #endregion

        #region methods

        void PostponeConflictModeDecision();

        /// <summary>
        /// Takes a list that the caller owns and fills it, instead of returning a new list;
        /// onlyUnresolved narrows the selection.
        /// </summary>
        void GetConflicts(bool onlyUnresolved, IList<IL2Conflict> conflicts);

        void PostponeConflictResolution(IEnumerable<IL2Conflict> conflicts);

        void ResolveConflicts(bool afterEvent, IEnumerable<IL2Conflict> conflicts);

        #endregion
    }
}
