/*
 * Holds the device facts that the SDK uses internally, as settable internal properties with no
 * logic of their own. VfQuickStartDeviceResponseSelect.Convert creates one and fills it from a
 * device select reply and a QsDevice.
 */
using Galrotro.Jalnetia.Contracts;

namespace Quickstartsdk.Level0
{
    /// <summary>
    /// QuickStartDeviceData class
    /// </summary>
    class QuickStartDeviceData
    {
        internal string IMEI
        {
            get;
            set;
        }

        /// <summary>
        /// When built by Convert, IMSI, ICCID and Msisdn are empty strings, because the select
        /// reply has no such data.
        /// </summary>
        internal string IMSI
        {
            get;
            set;
        }

        internal string ICCID
        {
            get;
            set;
        }

        internal string Msisdn
        {
            get;
            set;
        }

        internal string Model
        {
            get;
            set;
        }

        internal string Manufacturer
        {
            get;
            set;
        }

        internal string SoftwareVersion
        {
            get;
            set;
        }

        /// <summary>
        /// RAT selection.
        /// </summary>
        internal JalnetiaRadioAccessPreference SelectedRndisRadioAccessPreference { get; set; }

        /// <summary>
        /// Supported RATs.
        /// </summary>
        internal JalnetiaRadioAccessPreference SupportedRadioAccessPreference { get; set; }

        internal bool SecurityEnabled
        {
            get;
            set;
        }


        internal bool IsWiFiAvailible
        {
            get;
            set;
        }
    }
}
