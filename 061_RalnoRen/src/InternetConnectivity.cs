using Galrotro.Diagnostics;
using RalnoRen;

namespace RalnoRen
{
    public class InternetConnectivity : IInternetConnectivity
    {
        private readonly IConnectivityProvider _connectivityProvider;

        public InternetConnectivity(IConnectivityProvider conProvider)
        {
            _connectivityProvider = conProvider;
        }

        /// <summary>
        /// Returns enum showing connectivity levels for Internet access, VF Cell, and Bing API
        /// </summary>
        /// <returns>
        /// ConnectionState.EDisconnected: No internet connection
        /// ConnectionState.EvfCellDisconnected: No VF Cell connection but internet is available
        /// ConnectionState.EBingApiDisconnected: No Bing API connection but internet is available
        /// ConnectionState.EConnected: Connected to Internet, VF Cell and Bing API
        /// </returns>
        public ConnectionState CheckInternetConnectivity()
        { 
            // With both services down the count reaches 2 and overrides the single-failure
            // results.
            var disconnectCount = 0;
            var result = ConnectionState.EConnected;
            
            if (!_connectivityProvider.IsVfCellAvailable())
            {
                 result = ConnectionState.EvfCellDisconnected;
                 disconnectCount++;
                 Logger.Log("CheckInternetConnectivity() VFCell not available");
            }

            if (!_connectivityProvider.IsBingApiAvailable())
            {
                    // If both checks fail this value is replaced by EDisconnected below, so the
                    // Bing result never hides the cell result alone.
                    result = ConnectionState.EBingApiDisconnected;
                    disconnectCount++;
                    Logger.Log("CheckInternetConnectivity() Bing API not available");
            }

            if(disconnectCount > 1)
                   result = ConnectionState.EDisconnected;

            return result;
        }
    }
}
