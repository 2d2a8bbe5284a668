/*
 * Wraps Configuration Manager device-node calls: locate a node by instance id, get a node's id, or
 * get its parent. Each call returns success and delivers its result through an out parameter.
 */
namespace Galrotro.Base.Contracts
{
    public interface IWin32Cfgmgr32Dll
    {
        bool CliCmGetDeviceId(int deviceInstanceHandle, out string deviceInstanceId);
        bool CliCmGetParent(int deviceInstanceHandle, out int parentHandle);
        bool CliCmLocateDevNode(string deviceInstanceId, out int deviceInstanceHandle);
    }
}
