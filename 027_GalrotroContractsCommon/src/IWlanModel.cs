/*
 * Contract for querying WLAN configuration, whether WLAN is allowed and lists of connection names,
 * with a settable selected client.
 */
using System.Collections.Generic;

namespace Galrotro.Contracts.Common
{
    public interface IWlanModel
    {
        #region Properties

        /// <summary>
        /// The only member here that callers can set.
        /// </summary>
        string SelectedWlanClient { get; set; }

        #endregion

        #region Methods
        bool IsWlanConfigured { get; }

        List<string> GetWirelessConnections();

        string[] GetNotWlanStrList();

        bool IsWlanAllowed();
        #endregion

    }
}
