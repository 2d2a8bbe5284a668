using System;
using System.Xml.Serialization;
using Galrotro.Common;
using Galrotro.Platform;
using Galrotro.LogEngine;
using Galrotro.Data;
using System.Management;
using System.IO;


namespace Galrotro.DataAccessor
{
    /// <summary><para type="description">
    /// Watch definition to detect the change of registry or watch directory file.
    /// The watcher will trigger the <see cref="DataAccessor.DataHandler"/> definition.
    /// </para></summary>
    public class Watcher
    {
        /// <summary><para type="description">
        /// Initialize a new instance of the <see cref="Watcher"/> class.
        /// </para></summary>
        public Watcher() { Type = WatchType.Directory; Path = string.Empty; Filter = string.Empty; }


        /// <summary><para type="description">
        /// Gets or sets the type of the event to watch.
        /// </para></summary>
        [XmlAttribute("Type")]
        public WatchType Type { get; set; }

        /// <summary><para type="description">
        /// Gets or sets the file path to watch for change.
        /// </para></summary>
        [XmlAttribute("Path")]
        public string Path { get; set; }


        /// <summary><para type="description">
        /// Gets or sets the filter. This is a filename for Directory watch and a
        /// registry entry for Registry watch.
        /// </para></summary>
        [XmlAttribute("Filter")]
        public string Filter { get; set; }


        /// <summary><para type="description">
        /// Internal property denoting the File system watcher object.
        /// </para></summary>
        internal FileSystemWatcher DirectoryWatch { get; set; }


        /// <summary><para type="description">
        /// Internal property denoting the Registry watcher object.
        /// </para></summary>
        internal ManagementEventWatcher RegistryWatch { get; set; }


        /// <summary>
        /// Gives a single trace line in the form " Watch Directory: C:\Data(*.txt)". The filter
        /// sits directly against the path with no space.
        /// </summary>
        public override string ToString()
        {

            // Type prints as its enum name, so renaming a WatchType member changes the trace text.
            return " Watch " + Type + ": " + Path + "(" + Filter + ")";
        }

    } // End of Watcher
}
