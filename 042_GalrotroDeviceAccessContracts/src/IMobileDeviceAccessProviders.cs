/*
 * Contract for choosing among mobile device libraries. Libraries are added and a default is set at
 * startup, then one becomes current, and it can be paused, resumed or started. All libraries can
 * be stopped at once.
 */
using System;

namespace Galrotro.DeviceAccess.Contracts
{
    public interface IMobileDeviceAccessProviders
    {
        String CurrentLibrary { get; }
        event Action<String> CurrentLibraryChanged;

        Boolean AddLibraryAtStartup(String libraryName);
        void SetDefaultLibraryAtStartup(String libraryName);
        Boolean SetCurrentLibrary(String libraryName);

        void PauseLibrary();
        void ResumeLibrary();
        void StopAllLibraries();
        void StartCurrentLibrary();

        event Galrotro.Base.Contracts.MisaliaAction StartSdk;
        event Galrotro.Base.Contracts.MisaliaAction StopSdk;
    }
}
