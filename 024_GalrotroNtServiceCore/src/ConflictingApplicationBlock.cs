/*
 * Holds a revision, an interval and an ordered list of conflicting applications. Entries go in
 * through AddApplication; GetApplications clears the caller's list and copies them over in
 * insertion order.
 */
using Galrotro.Base.Contracts;

using System;
using System.Collections.Generic;

namespace Galrotro.NtService.Core
{
    internal class ConflictingApplicationBlock : IL0ConflictingApplicationBlock
    {
        private List<IL0ConflictingApplication> applications;

        public int Revision { get; internal set; }

        public short Interval { get; internal set; }

        public void GetApplications(IList<IL0ConflictingApplication> applications)
        {
            if (null == applications)
            {
                throw new ArgumentNullException("applications");
            }

            applications.Clear();

            foreach (IL0ConflictingApplication application in this.applications)
            {
                applications.Add(application);
            }
        }

        /// <summary>
        /// Null is rejected with ArgumentNullException, so GetApplications never hands out a null
        /// entry.
        /// </summary>
        internal void AddApplication(IL0ConflictingApplication application)
        {
            if (null == application)
            {
                throw new ArgumentNullException("application");
            }

            this.applications.Add(application);
        }

        internal ConflictingApplicationBlock()
        {
            this.applications = new List<IL0ConflictingApplication>();
        }
    }
}
