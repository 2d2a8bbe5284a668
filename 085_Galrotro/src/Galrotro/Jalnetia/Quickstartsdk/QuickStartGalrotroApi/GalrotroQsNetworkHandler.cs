/*
 * Reads the current network through a single POST to the device URL itself, with no command path
 * appended. The reply is deserialized and converted to QsCurrentNetworkData. The other interface
 * members return null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CommonObjects.Level0;
using Galrotro.Jalnetia.Quickstartsdk.Galvorio;
using Galrotro.Jalnetia.Quickstartsdk.Internal;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    public class GalrotroQsNetworkHandler : IRndisNetworkHandler
    {
        private string deviceUrl;

        public GalrotroQsNetworkHandler(string url)
        {
            this.deviceUrl = url;
        }

        public event EventHandler DataChanged;

        #region Implementation of IRndisNetworkHandler

        public QsCurrentNetworkData GetCurrentNetwork()
        {
            VfQuickStartCurrentNetworkResponseSelect response = null;

            // The request body is built from empty values and no token.
            string request = CommonFunctions.GetRequestString(string.Empty, string.Empty, string.Empty, string.Empty, typeof (VfQuickStartCurrentNetworkRequestSelect));

            object r = CommonFunctions.SendPostCommand(this.deviceUrl, request, typeof (VfQuickStartCurrentNetworkResponseSelect));

            // Any reply that is null or not the expected response type, including an error object,
            // yields null.
            if (r == null)
                return null;
            else if (r is VfQuickStartCurrentNetworkResponseSelect)
                response = r as VfQuickStartCurrentNetworkResponseSelect;
            else
                return null;

            return response.CurrentNetwork.Response.Select.Convert();
        }

        public GalvorioTrafficStatistics GetNetworkStatistics()
        {
            return null;
        }

        public object GetCurrentPlmn()
        {
            return null;
        }

        #endregion

        #region Implementation of IRndisNetworkHandler

        /// <summary>
        /// This is an explicit interface implementation, so it can only be called through an
        /// IRndisNetworkHandler reference.
        /// </summary>
        List<NetworkDescription> IRndisNetworkHandler.GetPlmnList()
        {
            return null;
        }

        #endregion
    }
}
