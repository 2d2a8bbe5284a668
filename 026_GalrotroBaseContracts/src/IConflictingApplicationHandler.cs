/*
 * Writes a conflicting-application block to a file and reads it back, either as a whole block or
 * as IConflictingApplicationInfo entries; each call returns a bool for success.
 */
using System.Collections.Generic;

namespace Galrotro.Base.Contracts
{
    public interface IConflictingApplicationHandler
    {
        bool CreateFileAndSaveApplications(string filename, IConflictingApplicationBlock applicationBlock);
        bool LoadApplications(string filename, out IConflictingApplicationBlock applicationBlock);
        /// <summary>
        /// This overload adds IConflictingApplicationInfo entries to the caller's list instead of
        /// returning a block.
        /// </summary>
        bool LoadApplications(string filename, IList<IConflictingApplicationInfo> applications);
    }
}
