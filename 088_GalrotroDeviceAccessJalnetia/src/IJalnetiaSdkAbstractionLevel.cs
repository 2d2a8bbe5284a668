using Galrotro.DeviceAccess.Interfaces;

namespace Galrotro.DeviceAccess.Jalnetia
{
    /// <summary>
    /// The JALNETIA abstraction level: loads a JALNETIA library and attaches its manager to the
    /// handlers. The manager is passed as object, as the factory keeps it per library.
    /// </summary>
    internal interface IJalnetiaSdkAbstractionLevel : ISdkAbstractionLevel
    {
        /// <summary>
        /// Loads the library from libraryPath and gets its manager through the static
        /// {libraryNamespace}.JalnetiaManager.GetInstance; null when that fails.
        /// </summary>
        object GetJalnetiaManager(string libraryName, string libraryNamespace, string libraryPath);

        void AttachToObjects(object jalnetiaManager);

        void DetachFromObjects();
    }
}
