namespace Galrotro.Core.Internals.MobileCore
{
    /// <summary>
    /// Describes a loaded library by name, version, namespace and path, with its manager once
    /// retrieved and the failures that exclude it from selection.
    /// </summary>
    internal class JalnetiaLibraryInfo
    {
        internal string Name { get; private set; }

        internal string Version { get; private set; }

        internal string Namespace { get; private set; }

        internal string Path { get; private set; }

        internal bool IsQuickstart { get; private set; }

        internal object Manager { get; set; }

        internal bool CannotBeLoaded { get; set; }

        internal bool StartCommandCannotBeSent { get; set; }

        internal bool CannotBeStarted { get; set; }

        /// <summary>
        /// Values are stored as given; null or empty strings are not checked.
        /// </summary>
        internal JalnetiaLibraryInfo(string libraryName, string libraryVersion, string libraryNamespace, string libraryPath, bool isQuickstart)
        {
            this.Name = libraryName;
            this.Version = libraryVersion;
            this.Namespace = libraryNamespace;
            this.Path = libraryPath;
            this.IsQuickstart = isQuickstart;
        }

        public override string ToString()
        {
            return Name + " " + Version;
        }
    }
}
