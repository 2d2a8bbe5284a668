namespace Galrotro.Base.Win32
{
    public class User32Dll
    {
        private static void LogError(string error)
        {
            Win32Common.LogError(error);
        }

        /// <summary>
        /// Formats the calling thread's last Win32 error. Call it straight after the failing native
        /// call, before anything else can overwrite that error.
        /// </summary>
        private static void LogFunctionAndLastError(string cliFunctionName, string win32FunctionName)
        {
            Win32Common.LogFunctionAndLastError(cliFunctionName, win32FunctionName);
        }
    }
}
