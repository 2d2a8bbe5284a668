/*
 * Declares two contracts: one reporting overall internet ConnectionState, one reporting whether
 * the Bing API and VfCell are available.
 */
using System.Net.Sockets;
using Galrotro.MisaliaApi;
using BingSearchProxy;
using Galrotro.MisaliaApi.Contracts;

namespace RalnoRen
{
    public interface IInternetConnectivity
    {
        ConnectionState CheckInternetConnectivity();
    }

    public interface IConnectivityProvider
    {
        bool IsBingApiAvailable();
        bool IsVfCellAvailable();
    }
}
