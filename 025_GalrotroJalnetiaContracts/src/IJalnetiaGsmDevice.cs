using System;

namespace Galrotro.Jalnetia.Contracts
{
    /// <summary>
    /// GSM-specific extension; Sim and Phonebook may only come later through OnSim and OnPhonebook.
    /// </summary>
    public interface IJalnetiaGsmDevice : IJalnetiaDevice
    {
        //Properties

        /// <summary>
        /// Automatic or manual
        /// </summary>
        JalnetiaOperatorSelectionMode OperatorSelectionMode { get; }

        /// <summary>
        /// Reported from radio
        /// </summary>
        JalnetiaRadioAccessPreference SupportedRadioAccessPreferences { get; }

        /// <summary>
        /// Specifies radio access preference currently selected. It can be default or set with method SetSelectedRadioAccessPreference
        /// </summary>
        JalnetiaRadioAccessPreference SelectedRadioAccessPreference { get; }

        /// <summary>
        /// SIM interface
        /// </summary>
        IJalnetiaSim Sim { get; }

        /// <summary>
        /// Phonebook interface
        /// </summary>
        IJalnetiaPhonebook Phonebook { get; }


        //Methods

        /// <summary>
        /// Set selected radio supported access
        /// </summary>
        /// <param name="ratPreference"></param>
        /// <param name="state"></param>
        void SetSelectedRadioAccessPreference(JalnetiaRadioAccessPreference ratPreference, object state);

        /// <summary>
        /// Select operator
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="plmn"></param>
        /// <param name="state"></param>
        void SelectOperator(JalnetiaOperatorSelectionMode mode, string plmn, object state);


        //Events

        event JalnetiaActionWithResult<JalnetiaRadioAccessPreference> OnSelectedRadioAccessPreference;

        event Action<IJalnetiaRequestResult> OnOperatorSelection;

        event Action<IJalnetiaSim> OnSim;

        event Action<IJalnetiaPhonebook> OnPhonebook;
    }
}
