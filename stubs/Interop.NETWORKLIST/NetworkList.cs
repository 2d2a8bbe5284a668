// Stand-in for the interop assembly of Windows' Network List Manager type library (NETWORKLIST),
// written from the callers (071's NetConnectivity and SessionNetworkInfo): the coclass, the
// interfaces in their vtable order up to the last member used, and the enums with the SDK's values.
// Under Mono nothing activates NetworkListManagerClass: 071's SessionNetworkInfo creates
// NetConnectivity only on a Windows release after XP, which Mono's OSVersion is not.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NETWORKLIST
{
    [Flags]
    public enum NLM_CONNECTIVITY
    {
        NLM_CONNECTIVITY_DISCONNECTED = 0,
        NLM_CONNECTIVITY_IPV4_NOTRAFFIC = 1,
        NLM_CONNECTIVITY_IPV6_NOTRAFFIC = 2,
        NLM_CONNECTIVITY_IPV4_SUBNET = 0x10,
        NLM_CONNECTIVITY_IPV4_LOCALNETWORK = 0x20,
        NLM_CONNECTIVITY_IPV4_INTERNET = 0x40,
        NLM_CONNECTIVITY_IPV6_SUBNET = 0x100,
        NLM_CONNECTIVITY_IPV6_LOCALNETWORK = 0x200,
        NLM_CONNECTIVITY_IPV6_INTERNET = 0x400
    }

    public enum NLM_ENUM_NETWORK
    {
        NLM_ENUM_NETWORK_CONNECTED = 1,
        NLM_ENUM_NETWORK_DISCONNECTED = 2,
        NLM_ENUM_NETWORK_ALL = 3
    }

    public enum NLM_NETWORK_CATEGORY
    {
        NLM_NETWORK_CATEGORY_PUBLIC,
        NLM_NETWORK_CATEGORY_PRIVATE,
        NLM_NETWORK_CATEGORY_DOMAIN_AUTHENTICATED
    }

    public enum NLM_DOMAIN_TYPE
    {
        NLM_DOMAIN_TYPE_NON_DOMAIN_NETWORK,
        NLM_DOMAIN_TYPE_DOMAIN_NETWORK,
        NLM_DOMAIN_TYPE_DOMAIN_AUTHENTICATED
    }

    [ComImport, Guid("DCB00000-570F-4A9B-8D69-199FDBA5723B")]
    public interface INetworkListManager
    {
        IEnumNetworks GetNetworks(NLM_ENUM_NETWORK Flags);
    }

    [ComImport, Guid("DCB00000-570F-4A9B-8D69-199FDBA5723B"), CoClass(typeof(NetworkListManagerClass))]
    public interface NetworkListManager : INetworkListManager
    {
    }

    [ComImport, Guid("DCB00C01-570F-4A9B-8D69-199FDBA5723B"), ClassInterface(ClassInterfaceType.None)]
    public class NetworkListManagerClass : NetworkListManager
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern IEnumNetworks GetNetworks(NLM_ENUM_NETWORK Flags);
    }

    [ComImport, Guid("DCB00003-570F-4A9B-8D69-199FDBA5723B")]
    public interface IEnumNetworks : IEnumerable
    {
        [DispId(-4)]
        new IEnumerator GetEnumerator();
    }

    [ComImport, Guid("DCB00006-570F-4A9B-8D69-199FDBA5723B")]
    public interface IEnumNetworkConnections : IEnumerable
    {
        [DispId(-4)]
        new IEnumerator GetEnumerator();
    }

    [ComImport, Guid("DCB00002-570F-4A9B-8D69-199FDBA5723B")]
    public interface INetwork
    {
        string GetName();
        void SetName(string szNetworkNewName);
        string GetDescription();
        void SetDescription(string szDescription);
        Guid GetNetworkId();
        NLM_DOMAIN_TYPE GetDomainType();
        IEnumNetworkConnections GetNetworkConnections();
        void GetTimeCreatedAndConnected(out uint pdwLowDateTimeCreated, out uint pdwHighDateTimeCreated, out uint pdwLowDateTimeConnected, out uint pdwHighDateTimeConnected);
        bool IsConnectedToInternet { get; }
        bool IsConnected { get; }
        NLM_CONNECTIVITY GetConnectivity();
        NLM_NETWORK_CATEGORY GetCategory();
    }

    [ComImport, Guid("DCB00005-570F-4A9B-8D69-199FDBA5723B")]
    public interface INetworkConnection
    {
        INetwork GetNetwork();
        bool IsConnectedToInternet { get; }
        bool IsConnected { get; }
        NLM_CONNECTIVITY GetConnectivity();
        Guid GetConnectionId();
        Guid GetAdapterId();
    }
}
