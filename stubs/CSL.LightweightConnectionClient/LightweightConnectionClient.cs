// Stand-in for the CSL.LightweightConnectionClient SDK's client, written from its caller (081's SdkHandling).
// The hotspot-account web service it talks to is not here: every call that needs the service ends as one to a
// service that can't be reached (ServiceUnavailableException), reported through its Completed event.
using System;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Threading;
using CSL.LightweightConnectionClient.Exceptions;

namespace CSL.LightweightConnectionClient
{
    public enum AsyncJobStatus
    {
        Success,
        Failed
    }

    public interface IAsyncOpResult : IAsyncResult
    {
        AsyncJobStatus Result { get; }
        Exception Error { get; }
    }

    public interface ILightweightConnectionClient
    {
        event Action<IAsyncOpResult> AuthorizationCheckCompleted, DeRegisterAsyncCompleted, DirectoryUpdateCompleted,
            RegisterAsyncCompleted, WISPrConnectCompleted, WISPrDisconnectCompleted;
        event ProgressChangedEventHandler AuthorizationCheckProgressChanged, DeRegisterAsyncProgressChanged,
            DirectoryUpdateProgressChanged, RegisterAsyncProgressChanged, WISPrConnectProgressChanged,
            WISPrDisconnectProgressChanged;
        bool IsRegistered { get; }
        bool HasInternetConnection();
        bool IsInDirectory(string ssid);
        void AuthorizationCheckAsync();
        void DeRegisterAsync();
        void DirectoryUpdateAsync(bool deltaUpdate);
        void RegisterAsync(string userName, string password, Guid deviceId);
        void WISPrConnectAsync(string ssid);
        void WISPrConnectAsyncCancel(string ssid);
        void WISPrDisconnectAsync(string ssid);
        void WISPrDisconnectAsyncCancel(string ssid);
    }

    public class LightweightConnectionClient : ILightweightConnectionClient
    {
        private sealed class AsyncOpResult : IAsyncOpResult
        {
            internal AsyncOpResult(Exception error) { Error = error; }
            public AsyncJobStatus Result => Error == null ? AsyncJobStatus.Success : AsyncJobStatus.Failed;
            public Exception Error { get; }
            public object AsyncState => null;
            public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);
            public bool CompletedSynchronously => false;
            public bool IsCompleted => true;
        }

        public event Action<IAsyncOpResult> AuthorizationCheckCompleted, DeRegisterAsyncCompleted, DirectoryUpdateCompleted,
            RegisterAsyncCompleted, WISPrConnectCompleted, WISPrDisconnectCompleted;
        public event ProgressChangedEventHandler AuthorizationCheckProgressChanged, DeRegisterAsyncProgressChanged,
            DirectoryUpdateProgressChanged, RegisterAsyncProgressChanged, WISPrConnectProgressChanged,
            WISPrDisconnectProgressChanged;

        /// <summary>directory: the folder of the client's data (registration, hotspot directory), of which none
        /// arrives while the service can't be reached.</summary>
        public LightweightConnectionClient(string directory)
        {
        }

        /// <summary>No registration can have been made: the service that grants it can't be reached.</summary>
        public bool IsRegistered => false;

        public bool HasInternetConnection()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>The hotspot directory comes from the service by DirectoryUpdateAsync; none was ever fetched.</summary>
        public bool IsInDirectory(string ssid)
        {
            throw new HotspotDirectoryNotFoundException();
        }

        public void AuthorizationCheckAsync() { Fail(AuthorizationCheckCompleted); }

        public void DeRegisterAsync() { Fail(DeRegisterAsyncCompleted); }

        public void DirectoryUpdateAsync(bool deltaUpdate) { Fail(DirectoryUpdateCompleted); }

        public void RegisterAsync(string userName, string password, Guid deviceId) { Fail(RegisterAsyncCompleted); }

        public void WISPrConnectAsync(string ssid) { Fail(WISPrConnectCompleted); }

        public void WISPrDisconnectAsync(string ssid) { Fail(WISPrDisconnectCompleted); }

        // Each attempt has ended by the time it could be cancelled: nothing is pending.
        public void WISPrConnectAsyncCancel(string ssid) { }

        public void WISPrDisconnectAsyncCancel(string ssid) { }

        /// <summary>Completes an operation on a pool thread, as the service's answer would come.</summary>
        private static void Fail(Action<IAsyncOpResult> completed)
        {
            ThreadPool.QueueUserWorkItem(_ => completed?.Invoke(new AsyncOpResult(new ServiceUnavailableException())));
        }
    }
}
