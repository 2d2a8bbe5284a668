using System;

namespace Galrotro.Jalnetia.Contracts
{
    /// <summary>
    /// Cell registration identifiers, each held as a hexadecimal string, not as a number.
    /// </summary>
    public interface IJalnetiaNetRegistrationData
    {
        //Properties

        /// <summary>
        /// String that contains the UTRAN identifier as a hexadecimal number for GSM networks or 0000000xFFFF for CDMA networks.
        /// </summary>
        string UtranId { get; }

        /// <summary>
        /// String that contains the cell identifier as a hexadecimal number.
        /// </summary>
        string CellId { get; }

        /// <summary>
        /// String that contains the Radio Network Controller (RNC) identifier as a hexadecimal number.
        /// </summary>
        string RncId { get; }

        /// <summary>
        /// String that contains the tacking area code as a hexadecimal number.
        /// </summary>
        string Lac { get; }
    }

    /// <summary>
    /// Current serving network, with live signal, roaming and connection data.
    /// </summary>
    public interface IJalnetiaNetwork : IJalnetiaNetworkBase
    {
        //Properties

        /// <summary>
        /// Signal Strength
        /// </summary>
        int SignalStrength { get; }

        /// <summary>
        /// Network registration data
        /// </summary>
        IJalnetiaNetRegistrationData NetRegistrationData { get; }

        /// <summary>
        /// Roaming
        /// </summary>
        bool Roaming { get; }

        /// <summary>
        /// Connection info and statistics
        /// </summary>
        IJalnetiaConnection Connection { get; }


        //Events

        event Action<int> OnSignalStrength;

        event Action<IJalnetiaNetRegistrationData> OnNetRegistrationDataChanged;

        event Action<JalnetiaRadioAccessTechnology> OnRadioAccessTechnologyChanged;

        event Action<bool> OnRoamingChanged;
    }

    /// <summary>
    /// Fields shared by the serving network and by scanned networks.
    /// </summary>
    public interface IJalnetiaNetworkBase
    {
        //Properties

        /// <summary>
        /// Mobile operator name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Radio access technology
        /// </summary>
        JalnetiaRadioAccessTechnology RadioAccessTechnology { get; }

        /// <summary>
        /// Combination of the mobile country code and mobile network code
        /// </summary>
        string CarrierId { get; }
    } 

    /// <summary>
    /// One entry from a network scan; UnlockNetwork completes through OnUnlockNetwork.
    /// </summary>
    public interface IJalnetiaNetworkDescription : IJalnetiaNetworkBase
    {
        //Properties
        /// <summary>
        /// Network status
        /// </summary>
        JalnetiaNetworkStatus Status { get; }


        //Methods

        void UnlockNetwork(string code, object state);
        event Action<IJalnetiaRequestResult> OnUnlockNetwork;
    }
}
