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
    /// <summary>
    /// The loaded library and the signal of the thread that gets its manager (JalnetiaSdkAbstractionLevel).
    /// </summary>
    internal System.Reflection.Assembly Assembly { get; set; }
    internal System.Threading.ManualResetEvent ResetEvent { get; set; }

    internal JalnetiaLibraryInfo(string libraryName, string libraryNamespace, string libraryPath)
    {
      LibraryName = libraryName;
      LibraryNamespace = libraryNamespace;
      LibraryPath = libraryPath;
      Manager = null;
    }
  }
}
