/*
 * Maps the conflict handling service's management mode and conflict list to and from view data for
 * the software-conflicts page. GetViewData turns the mode into two flags and fills a reused list
 * with the current conflicts. SetModelFromViewData turns the two flags back into a mode. It either
 * stores that mode or, for managed manual resolution, passes the view's conflicts to be resolved.
 */
using System.Collections.Generic;
using Galrotro.Contracts.Model;
using Galrotro.Core.Contracts;
using Galrotro.Core.CoreInstanceProvider;

namespace Galrotro.Model.Options
{
    using Data;

    internal class SoftwareConflictsModel : OptionsModelBase, ISoftwareConflictsModel
    {
        private readonly IL2ConflictHandling conflictHandling;
        /// <summary>
        /// Reused across GetViewData calls and filled by GetConflicts. The view data copies it, so
        /// later calls do not alter results already returned.
        /// </summary>
        private readonly List<IL2Conflict> allConflicts; 

        public SoftwareConflictsModel()
            : base(LockMode.LockSoftwareConflicts)
        {
            ICoreInstanceProvider coreInstanceProvider = CoreInstanceProvider.Instance;
            conflictHandling = coreInstanceProvider.GetInstanceOf<IL2ConflictHandling>();
            allConflicts = new List<IL2Conflict>();
        }

        /// <summary>
        /// Empty list, unmanaged and not automatic, whatever the service state.
        /// </summary>
        public ISoftwareConflictsViewData CreateCleanViewData()
        {
            return new SoftwareConflictsViewData(
                new List<IL2Conflict>(),
                false,
                false);
        }

        public ISoftwareConflictsViewData GetViewData()
        {
            bool areConflictsManaged = true;
            bool isAutomaticResolutionEnabled = false;

            // Any mode other than the two named here, such as ManageResolution, yields managed
            // without automatic resolution.
            switch (conflictHandling.ManagementMode)
            {
                case L2ConflictManagementMode.AutomaticResolution:
                    isAutomaticResolutionEnabled = true;
                    break;
                case L2ConflictManagementMode.NoManagement:
                    areConflictsManaged = false;
                    break;
                default:
                    // Do Nothing
                    break;
            }

            conflictHandling.GetConflicts(false, allConflicts);

            return new SoftwareConflictsViewData(allConflicts, areConflictsManaged, isAutomaticResolutionEnabled);
        }

        public void SetModelFromViewData(ISoftwareConflictsViewData viewData)
        {
            bool areConflictsManaged = viewData.AreConflictsManaged;
            bool isAutomaticResolutionEnabled = viewData.IsAutomaticResolution;

            // Flags map as follows: unmanaged gives NoManagement whatever the second flag, managed
            // plus automatic gives AutomaticResolution, and managed alone gives ManageResolution.
            var mgtMode = L2ConflictManagementMode.AutomaticResolution;
            if (areConflictsManaged)
            {
                if (isAutomaticResolutionEnabled)
                {
                    mgtMode = L2ConflictManagementMode.AutomaticResolution;
                }
                else
                {
                    mgtMode = L2ConflictManagementMode.ManageResolution;
                }
            }
            else
            {
                mgtMode = L2ConflictManagementMode.NoManagement;
            }

            // For ManageResolution the mode is not written here; only ResolveConflicts is called,
            // with the view's list.
            if (mgtMode != L2ConflictManagementMode.ManageResolution)
            {
                conflictHandling.ManagementMode = mgtMode;
            }
            else
            {
                conflictHandling.ResolveConflicts(false, viewData.Conflicts);
            }
        }

        public override bool IsAvailable
        {
            get
            {
                return conflictHandling.IsAvailable;
            }
        }
    }
}
