// Stand-in for the framework's System.Runtime.WindowsRuntime assembly (on Windows it comes with the
// Windows SDK's reference assemblies; the net48 reference pack lacks it and NuGet does not serve it):
// declarations only of the awaiters of the Windows Runtime's asynchronous operations that 039
// (MbnsdkWinRtWrapper) awaits. The Windows.Foundation stand-in's operations are never created under
// Mono, so these only throw PlatformNotSupportedException.
using System.Runtime.CompilerServices;
using Windows.Foundation;

namespace System
{
    /// <summary>
    /// Makes the Windows Runtime's asynchronous operations awaitable.
    /// </summary>
    public static class WindowsRuntimeSystemExtensions
    {
        /// <summary> Awaiter of an asynchronous action. </summary>
        public static TaskAwaiter GetAwaiter(this IAsyncAction source)
        {
            throw new PlatformNotSupportedException();
        }

        /// <summary> Awaiter of an asynchronous operation. </summary>
        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source)
        {
            throw new PlatformNotSupportedException();
        }

        /// <summary> Awaiter of an asynchronous operation with progress reports. </summary>
        public static TaskAwaiter<TResult> GetAwaiter<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source)
        {
            throw new PlatformNotSupportedException();
        }
    }
}
