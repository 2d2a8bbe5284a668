using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.ConflictingApplicationHandler
{
    /// <summary>
    /// .net implementation of the XML root element ConflictingApplications: the revision and the
    /// check interval of the list, followed by its applications.
    /// </summary>
    [XmlRoot(ElementName = "ConflictingApplications", IsNullable = false)]
    internal class ConflictingApplicationBlock : IL0ConflictingApplicationBlock
    {
        /// <summary>
        /// revision of the list of conflicting applications
        /// </summary>
        public Int32 Revision { get; internal set; }

        /// <summary>
        /// interval of the conflict check
        /// </summary>
        public Int16 Interval { get; internal set; }

        /// <summary>
        /// the conflicting applications, each written as a ConflictingApplication element
        /// </summary>
        [XmlElement(ElementName = "ConflictingApplication", IsNullable = false)]
        internal List<ConflictingApplication> Applications { get; set; }

        /// <summary>
        /// Copies the applications to the given list after clearing it. If Applications is null,
        /// the list is left empty.
        /// </summary>
        public void GetApplications(IList<IL0ConflictingApplication> applications)
        {
            if (applications == null)
            {
                throw new ArgumentNullException("applications");
            }
            applications.Clear();
            if (Applications == null)
            {
                return;
            }
            foreach (ConflictingApplication application in Applications)
            {
                applications.Add(application);
            }
        }

        /// <summary>
        /// an empty constructor, used when reading from XML
        /// </summary>
        internal ConflictingApplicationBlock()
        {
            Revision = 0;
            Interval = 0;
            Applications = new List<ConflictingApplication>();
        }

        /// <summary>
        /// initializes the block from an interface provider; the applications are copied into new
        /// ConflictingApplication instances
        /// </summary>
        /// <param name="applicationBlock">interface provider to copy the values from</param>
        internal ConflictingApplicationBlock(IL0ConflictingApplicationBlock applicationBlock)
        {
            Revision = applicationBlock.Revision;
            Interval = applicationBlock.Interval;
            Applications = new List<ConflictingApplication>();
            var sourceApplications = new List<IL0ConflictingApplication>();
            applicationBlock.GetApplications(sourceApplications);
            foreach (IL0ConflictingApplication sourceApplication in sourceApplications)
            {
                Applications.Add(new ConflictingApplication(sourceApplication));
            }
        }
    }
}
