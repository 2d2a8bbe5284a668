/*
 * Top-level container for conflicting-application data: a Revision and an Interval, plus the
 * applications, which are added to a list the caller passes in.
 */
using System.Collections.Generic;

namespace Galrotro.Base.Contracts
{
    public interface IConflictingApplicationBlock
    {
        short Revision { get; }
        short Interval { get; }
        void GetApplications(IList<IConflictingApplication> applications);
    }
}
