/*
 * Translates the core's conflict-handling settings into view data for the options page, and back
 * again. GetViewData maps the handler's ManagementMode to two flags and fills a reused list with
 * the current conflicts. SetModelFromViewData maps the flags back to a mode, then either resolves
 * the listed conflicts or stores the mode. Availability follows the handler's own IsAvailable.
 */
using System.Collections.Generic;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Base.Contracts;
using MBB = Galrotro.Resources;
using Galrotro.LogEngine;

namespace Galrotro.Gui.Model.Options
{
    internal class SoftwareConflictsModel : OptionsModelBase, ISoftwareConflictsModel
    {
        readonly IL2ConflictHandling conflictHandling;
        /// <summary>
        /// Reused on each GetViewData call. The view data copies it in its constructor, so returned
        /// objects do not share this list.
        /// </summary>
        readonly List<IL2Conflict> allConflicts;

        #region Constructor(s)

        /// <summary>
        /// Initializes a new instance of the <see cref="SoftwareConflictsModel"/> class.
        /// </summary>
        /// <param name="coreInstanceProvider">Represents the provider for the core instance.</param>
        public SoftwareConflictsModel(ICoreInstanceProvider coreInstanceProvider)
            : base(coreInstanceProvider, L0LockMode.ApplicationConflicts)
        {
            conflictHandling = coreInstanceProvider.GetInstanceOf<IL2ConflictHandling>();
            allConflicts = new List<IL2Conflict>();
        }

        #endregion

        #region ISoftwareConflictsModel Member(s)

        /// <summary>
        /// Returns an empty list with both flags false, which SetModelFromViewData would map to
        /// Ignore.
        /// </summary>
        public ISoftwareConflictsViewData CreateCleanViewData()
        {
            return new SoftwareConflictsViewData(new List<IL2Conflict>(), false, false);
        }

        public ISoftwareConflictsViewData GetViewData()
        {
            var areConflictsManaged = true;
            var isAutomaticResolution = false;

            // Deactivate gives managed with automatic resolution, and Ignore gives unmanaged. Any
            // other mode, such as Notify, keeps the defaults: managed with manual resolution.
            switch (conflictHandling.ManagementMode)
            {
                case L2ConflictManagementMode.Deactivate:
                    isAutomaticResolution = true;
                    break;

                case L2ConflictManagementMode.Ignore:
                    areConflictsManaged = false;
                    break;
            }

            conflictHandling.GetConflicts(false, allConflicts);

            return new SoftwareConflictsViewData(allConflicts, areConflictsManaged, isAutomaticResolution);
        }

        public void SetModelFromViewData(ISoftwareConflictsViewData viewData)
        {
            var areConflictsManaged = viewData.AreConflictsManaged;
            var isAutomaticResolution = viewData.IsAutomaticResolution;

            // This is the inverse of GetViewData: unmanaged gives Ignore, managed and automatic
            // gives Deactivate, and managed alone gives Notify. For example, the flags (true,
            // false) lead to Notify.
            var newManagementMode = L2ConflictManagementMode.Ignore;

            if (areConflictsManaged)
            {
                if (isAutomaticResolution)
                {
                    newManagementMode = L2ConflictManagementMode.Deactivate;
                }
                else
                {
                    newManagementMode = L2ConflictManagementMode.Notify;
                }
            }

            // check if manual resolution
            if (newManagementMode == L2ConflictManagementMode.Notify)
            {
                // Manual resolution passes the view data's conflict list to the handler, with the
                // same false flag that GetViewData uses when fetching conflicts.
                conflictHandling.ResolveConflicts(false, viewData.Conflicts);
            }
            else
            {
                conflictHandling.ManagementMode = newManagementMode;
            }
        }
        #endregion

        public override bool IsAvailable { get { return conflictHandling.IsAvailable; } }
    }
}
