/*
 * Declares a contract for handling radio access preferences on an MbbDevice: setting and
 * re-reading a selected preference, building strings from a preference, narrowing the supported
 * set by Manufacturer, converting a list of strings and pruning a network list, with two events
 * raised to subscribers.
 */
using MbnHelper;
using System;
using System.Collections.Generic;


namespace Galrotro.Jalnetia.Mbnsdk
{
    internal interface IDeviceBehaviour
    {
        /// <summary>
        /// Returns a bool and takes selectedPref by ref, so an implementation can report an outcome
        /// and also replace the caller's selected value.
        /// </summary>
        bool SetSelectedRadioAccessPreference(ref Galrotro.Jalnetia.Contracts.JalnetiaRadioAccessPreference selectedPref, Galrotro.Jalnetia.Contracts.JalnetiaRadioAccessPreference supportedPrefs, Galrotro.Jalnetia.Contracts.JalnetiaRadioAccessPreference ratPreference, MbbDevice mbbDevice, object state);
        void ReadAndStoreSelectedPreference(Galrotro.Jalnetia.Contracts.JalnetiaRadioAccessPreference supportedPrefs, ref Galrotro.Jalnetia.Contracts.JalnetiaRadioAccessPreference selectedPref, MbbDevice mbbDevice, Galrotro.Jalnetia.Contracts.JalnetiaRadioAccessPreference lastSetPref);
        string SetBearerPrefString(Galrotro.Jalnetia.Contracts.JalnetiaRadioAccessPreference ratPreference);
        string GetBearerPrefString { get; }
        string AtString { get; }
        void FilterOutUnavailablePrefs(ref Galrotro.Jalnetia.Contracts.JalnetiaRadioAccessPreference supportedPrefs, Manufacturer mfr);
        void ConvertAndStoreAtPref(List<string> atPrefList);
        event EventHandler<AddToIsSetOperatorArgs> AddToIsSetOperator;
        event Galrotro.Jalnetia.Contracts.JalnetiaActionWithResult OnSetBearerPreference;
        /// <summary>
        /// availableNets is passed by ref, so an implementation may swap the whole list reference,
        /// not only remove entries.
        /// </summary>
        void FilterAvailableNetworks(ref IList<Galrotro.Jalnetia.Contracts.IJalnetiaNetworkDescription> availableNets);
    }
}
