namespace Galrotro.DeviceAccess.Factory
{
  /// <summary>
  /// Describes one loaded library by name, namespace and path; Manager starts null and is assigned
  /// later by the caller.
  /// </summary>
  internal class JalnetiaLibraryInfo
  {
    internal string LibraryName { get; private set; }
    internal string LibraryNamespace { get; private set; }
    internal string LibraryPath { get; private set; }
    internal object Manager { get; set; }

    internal JalnetiaLibraryInfo(string libraryName, string libraryNamespace, string libraryPath)
    {
      LibraryName = libraryName;
      LibraryNamespace = libraryNamespace;
      LibraryPath = libraryPath;
      Manager = null;
    }
  }
}
