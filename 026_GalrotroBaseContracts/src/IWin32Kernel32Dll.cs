/*
 * Wraps kernel32 calls for handles, events, file mappings and memory, each returning a bool for
 * success with handles or strings in out parameters. Shared memory follows the Win32 sequence:
 * create or open a mapping, map a view to get a base address, unmap that view, then close the
 * mapping handle.
 */
namespace Galrotro.Base.Contracts
{
    public interface IWin32Kernel32Dll
    {
        bool CliCloseHandle(System.IntPtr objectHandle);
        bool CliCreateEvent(bool manualReset, bool initialState, string name, out System.IntPtr eventHandle);
        bool CliCreateFileMapping(Win32Page pageProtection, long maximumSize, string name, out System.IntPtr fileMappingHandle);
        bool CliGetModuleHandle(string moduleName, out System.IntPtr moduleHandle);
        bool CliGetShortPathName(string longPath, out string shortPath);
        bool CliMapViewOfFile(System.IntPtr fileMappingHandle, Win32FileMap desiredAccess, long fileOffset, long numberOfBytesToMap, out System.IntPtr baseAddress);
        bool CliOpenFileMapping(Win32FileMap desiredAccess, bool inheritHandle, string name, out System.IntPtr fileMappingHandle);
        /// <summary>
        /// Only the process handle is passed; working-set limits are not parameters here.
        /// </summary>
        bool CliSetProcessWorkingSetSize(System.IntPtr process);
        bool CliUnmapViewOfFile(System.IntPtr baseAddress);
        /// <summary>
        /// No timeout parameter is passed.
        /// </summary>
        bool CliWaitForSingleObject(System.IntPtr objectHandle);
    }
}
