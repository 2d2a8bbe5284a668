using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Galrotro.DataAccessor
{
    /// <summary><para type="description">
    /// Define all <see cref="Watcher"/> contained by a <see cref="EventDef"/>.
    /// </para></summary>
    public class Watchers
    {
        /// <summary><para type="description">
        /// Initialize a new instance of the <see cref="Watchers"/> class.
        /// </para></summary>
        public Watchers() { Watchs = new List<Watcher>(); }


        /// <summary><para type="description">
        /// Gets or sets the list of sub <see cref="Watcher"/> objects.
        /// </para></summary>
        [XmlElement("Watch", typeof(Watcher))]
        public List<Watcher> Watchs { get; set; }


        /// <summary><para type="description">
        /// Returns an enumeration object of this class.
        /// </para></summary>
        /// <returns><para type="description">
        /// An IEnumerator object supporting this class.
        /// </para></returns>
        /// <remarks><para type="description">
        /// This use of iterators and <see langword="yield"/> allows the
        /// whole collection from hierarchy of each <see cref="Watcher"/>.
        /// </para></remarks>
        /// <example><para type="description">
        /// This example shows how to use the enumerator and <see langword="foreach"/>.
        ///	<code lang="CS">
        /// <![CDATA[
        ///		foreach (Watcher eventWatcher in eventWatchers)
        ///		{
        ///			// do something here
        ///		}
        /// ]]>
        ///	</code>
        /// </para></example>
        /// <seealso href="http://msdn.microsoft.com/en-us/library/9k7k7cf0(v=VS.100).aspx">C# Language Specification - Iterators</seealso>
        /// <seealso href="http://msdn.microsoft.com/en-us/library/9k7k7cf0(v=VS.100).aspx#yield">C# Language Specification - Yield Type</seealso>
        /// <seealso href="http://msdn.microsoft.com/en-us/library/xszfhb92.aspx">C# Language Reference - Yield</seealso>
        public IEnumerator<Watcher> GetEnumerator()
        {
            // Yields the Watch entries in document order. Changing Watchs while enumerating
            // throws, as with any List enumeration.
            foreach (Watcher w in Watchs)
                yield return (w);
        }

        /// <summary><para type="description">
        /// Creates and returns a string representaqtion of the
        /// <see cref="Watchers"/> class.
        /// </para></summary>
        /// <returns><para type="description">
        /// The string representation of the <see cref="Watchers"/> class.
        /// </para></returns>
        public override string ToString()
        {
            // 240 is only a starting capacity. StringBuilder grows past it for long watch lists.
            StringBuilder builder = new StringBuilder(240);
            // The header line is always written, even when there are no watches, so an empty list
            // still shows up in the trace.
            builder.AppendLine("Watch List");
            foreach (Watcher w in Watchs)
                builder.AppendLine(w.ToString());
            return (builder.ToString());
        }
    } // End of Watchers
}
