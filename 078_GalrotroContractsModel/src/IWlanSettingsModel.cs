/*
 * Contract for choosing a WLAN client and querying configured state, wireless connections and
 * allowance.
 */
using System.Collections.Generic;

namespace Galrotro.Contracts.Model
{
    public interface IWlanSettingsModel
    {
        string SelectedWlanClient { get; set; }
        bool IsWlanConfigured { get; }
        List<string> GetWirelessConnections();
        string[] GetNotWlanStrList();
        bool IsWlanAllowed();
    }
}
