namespace Galrotro.Core.Internals.MobileCore
{
    /// <summary>
    /// Describes a loaded library by name, version, namespace and path.
    /// </summary>
    internal class JalnetiaLibraryInfo
    {
        internal string LibraryName { get; private set; }

        internal string LibraryVersion { get; private set; }

        internal string LibraryNamespace { get; private set; }

        internal string LibraryPath { get; private set; }

        /// <summary>
        /// Values are stored as given; null or empty strings are not checked.
        /// </summary>
        internal JalnetiaLibraryInfo(string libraryName, string libraryVersion, string libraryNamespace, string libraryPath)
        {
            this.LibraryName = libraryName;
            this.LibraryVersion = libraryVersion;
            this.LibraryNamespace = libraryNamespace;
            this.LibraryPath = libraryPath;
        }
    }
}
