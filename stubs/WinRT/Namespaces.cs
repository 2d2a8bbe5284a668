// Stand-in for the Windows Runtime metadata (Windows.winmd): namespaces that 039
// (MbnsdkWinRtWrapper) imports without using a type of them. Each holds one declaration of the
// Windows Runtime's own, so that the namespace exists; nothing uses or creates them.
namespace Windows.Storage.Streams
{
    /// <summary> A buffer of bytes. </summary>
    public interface IBuffer
    {
    }
}

namespace Windows.UI.Core
{
    /// <summary> The dispatcher of a window's thread. </summary>
    public sealed class CoreDispatcher
    {
        private CoreDispatcher()
        {
        }
    }
}

namespace Windows.UI.Xaml
{
    /// <summary> The base of the XAML objects. </summary>
    public class DependencyObject
    {
        private DependencyObject()
        {
        }
    }
}

namespace Windows.Devices.Enumeration
{
    /// <summary> Information about a device. </summary>
    public sealed class DeviceInformation
    {
        private DeviceInformation()
        {
        }
    }
}

namespace Windows.System.Threading
{
    /// <summary> A timer of the thread pool. </summary>
    public sealed class ThreadPoolTimer
    {
        private ThreadPoolTimer()
        {
        }
    }
}

namespace Windows.ApplicationModel.Core
{
    /// <summary> The application object. </summary>
    public static class CoreApplication
    {
    }
}
