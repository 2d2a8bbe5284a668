/*
 * Carries what the manage-conflicts dialog needs: the owner form, the application name, the
 * unresolved conflicts and whether this is the first detection. Each instance creates its own
 * result object, and the caller reads the deactivated indexes and the dialog result from it after
 * the dialog closes.
 */
namespace Galrotro.Gui.Model.SoftwareConflicts
{
    using System.Collections.Generic;
    using Galrotro.Core.Contracts;
    using Galrotro.Gui.Interfaces.Common;
    using System.Windows.Forms;

    internal class ManageConflictsArguments : IManageConflictsArguments
    {
        public Form Owner { get; private set; }

        public string ApplicationName { get; private set; }

        public IEnumerable<IL2Conflict> UnresolvedConflicts { get; private set; }

        public bool FirstConflictDetection { get; private set; }

        public IManageConflictsResult Result { get; private set; }

        internal ManageConflictsArguments(
            Form owner,
            string applicationName,
            IEnumerable<IL2Conflict> unresolvedConflicts,
            bool firstConflictDetection)
        {
            this.Owner = owner;
            this.ApplicationName = applicationName;
            this.UnresolvedConflicts = unresolvedConflicts;
            this.FirstConflictDetection = firstConflictDetection;
            this.Result = new ManageConflictsResult();
        }
    }
}
