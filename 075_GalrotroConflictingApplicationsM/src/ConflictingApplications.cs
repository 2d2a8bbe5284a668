/*
 * Root object of the document: two 16-bit counters plus the list of ConflictingApplication
 * entries. The serializer writes Revision and Interval even when they are 0. Each list item
 * becomes a ConflictingApplication element directly under the root. The constructor starts with an
 * empty list, so an element with no children reads back as zero entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galrotro.ConflictingApplicationsManager
{
    /// <summary>
    /// This is the root node in the ConflictingApplications XML
    /// </summary>
    [XmlRoot(ElementName = "ConflictingApplications", IsNullable = false)]
    public sealed class ConflictingApplications
    {
        private ushort revision;
        private ushort interval;
        private List<ConflictingApplication> content;

        public ConflictingApplications()
        {
            revision = 0;
            interval = 0;
            content = new List<ConflictingApplication>();
        }

        public ushort Revision
        {
            get { return revision; }
            set { revision = value; }
        }

        public ushort Interval
        {
            get { return interval; }
            set { interval = value; }
        }

        /// <summary>
        /// Gets or sets the content (ConflictingApplication elements).
        /// </summary>
        [XmlElement(ElementName = "ConflictingApplication", IsNullable = false)]
        public List<ConflictingApplication> Content
        {
            get { return content; }
            set { content = value; }
        }
    }
}
