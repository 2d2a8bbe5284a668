using System.Collections.Generic;

namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// A group of applications that are in relation to a network adapter
    /// </summary>
    public interface IL0ConflictingApplicationBlock
    {
        /// <summary>
        /// The version of this block
        /// </summary>
        int Revision { get; }

        /// <summary>
        /// The scanning interval in seconds suggested
        /// </summary>
        short Interval { get; }

        /// <summary>
        /// Gets a collection of conflicting applications according to the given restrictions as settings of ConflictResolverLib
        /// </summary>
        /// <param name="applications">The collections of applications that contains all conflicting applications on return</param>
        void GetApplications(IList<IL0ConflictingApplication> applications);
    }
}
