using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Galrotro.LogEngine
{
    // Wrapper for Native methods.
    internal static class PlatformInvoke
    {
        // Native method.
        [DllImport("kernel32.dll", ExactSpelling = true)]
        internal static extern int QueryPerformanceCounter(out long performanceCount);

        // Native method.
        [DllImport("kernel32.dll", ExactSpelling = true)]
        internal static extern int QueryPerformanceFrequency(out long performanceCount);

        // Native method.
        [DllImport("kernel32.dll", ExactSpelling = true)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern Int32 GetCurrentThreadId();
    }
}
