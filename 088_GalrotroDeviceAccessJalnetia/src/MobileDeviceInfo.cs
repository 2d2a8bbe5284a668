/*
 * Mutable snapshot of a mobile device in three groups: identity, operator selection and device
 * status. Each group has its own change-ticks value and a matching interface, and the public
 * setters are internal so that only this assembly fills them. Alongside these it keeps seven
 * internal handles to Jalnetia services, such as AT and USSD pass-through, network, phonebook,
 * profiles, SIM and SMS. These handles belong to no implemented interface. ToString flattens
 * everything into one log line and reports each handle only as NULL or NOT NULL, never its
 * contents.
 */
using System.Text;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Data;
using Galrotro.Jalnetia.Contracts;


namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class MobileDeviceInfo : IL1MobileDeviceInfo, IL1MobileDeviceInfoAboutIdentity,
        IL1MobileDeviceInfoAboutOperator, IL1MobileDeviceInfoAboutStatus
    {
        public string DeviceInstanceId
        {
            get;
            internal set;
        }

        public string DriverVersion
        {
            get;
            internal set;
        }

        public bool ElevatedRightsForConnecting
        {
            get;
            internal set;
        }

        public bool ElevatedRightsForEnteringPuk
        {
            get;
            internal set;
        }

        public string FirmwareVersion
        {
            get;
            internal set;
        }

        public string FriendlyName
        {
            get;
            internal set;
        }

        public string Imei
        {
            get;
            internal set;
        }

        public string Manufacturer
        {
            get;
            internal set;
        }

        public string Model
        {
            get;
            internal set;
        }

        public PreferredWanConnection SupportedRadioAccessPreferences
        {
            get;
            internal set;
        }

        public long IdentityChangeTicks
        {
            get;
            internal set;
        }

        public L1OperatorSelectionMode OperatorSelectionMode
        {
            get;
            internal set;
        }

        public PreferredWanConnection SelectedRadioAccessPreference
        {
            get;
            internal set;
        }

        public long OperatorChangeTicks
        {
            get;
            internal set;
        }

        public L1DeviceStatus Status
        {
            get;
            internal set;
        }

        public long StatusChangeTicks
        {
            get;
            internal set;
        }

        /// <summary>
        /// These handles are reference-typed with no constructor, so they read null until code in
        /// this assembly assigns them. Consumers that hold only the L1 interfaces cannot reach
        /// them.
        /// </summary>
        internal IJalnetiaAtCommands AtPassThrough
        {
            get;
            set;
        }

        internal IJalnetiaNetwork Network
        {
            get;
            set;
        }

        internal IJalnetiaPhonebook Phonebook
        {
            get;
            set;
        }

        internal IJalnetiaProfiles Profiles
        {
            get;
            set;
        }

        internal IJalnetiaSim Sim
        {
            get;
            set;
        }

        internal IJalnetiaSmsHandler SmsHandler
        {
            get;
            set;
        }

        internal IJalnetiaUssdCommands UssdPassThrough
        {
            get;
            set;
        }

        public override string ToString()
        {
            // The 800 is only an initial capacity; the builder grows if the text is longer. Each
            // AppendFormat call ends with the next field's label, so that field's value opens the
            // following call.
            StringBuilder builder = new StringBuilder("[DeviceInstanceId=", 800);
            // The bool values print as True or False, and enum values such as
            // OperatorSelectionMode print by name.
            builder.AppendFormat(
                "{0};DriverVersion={1};ElevatedRightsForConnecting={2};ElevatedRightsForEnteringPuk=",
                this.DeviceInstanceId, this.DriverVersion, this.ElevatedRightsForConnecting);
            builder.AppendFormat(
                "{0};FirmwareVersion={1};FriendlyName={2};Imei={3};Manufacturer=",
                this.ElevatedRightsForEnteringPuk, this.FirmwareVersion, this.FriendlyName, this.Imei);
            builder.AppendFormat(
                "{0};Model={1};SupportedRadioAccessPreferences={2};IdentityChangeTicks=", Manufacturer, this.Model, 
                this.SupportedRadioAccessPreferences);
            builder.AppendFormat(
                "{0};OperatorSelectionMode={1};SelectedRadioAccessPreference={2};OperatorChangeTicks=", this.IdentityChangeTicks, 
                this.OperatorSelectionMode, this.SelectedRadioAccessPreference);
            builder.AppendFormat(
                "{0};Status={1};StatusChangeTicks={2};AtPassThrough=", this.OperatorChangeTicks, this.Status, this.StatusChangeTicks);

            // Each handle prints as NULL or NOT NULL. NOT is appended only when the handle is set,
            // and then the shared NULL text follows together with the next label, giving for
            // example AtPassThrough=NOT NULL;Network=NULL.
            if (this.AtPassThrough != null)
            {
                builder.Append("NOT ");
            }

            builder.Append("NULL;Network=");
            if (this.Network != null)
            {
                builder.Append("NOT ");
            }

            builder.Append("NULL;Phonebook=");
            if (this.Phonebook != null)
            {
                builder.Append("NOT ");
            }

            builder.Append("NULL;Profiles=");
            if (this.Profiles != null)
            {
                builder.Append("NOT ");
            }

            builder.Append("NULL;Sim=");
            if (this.Sim != null)
            {
                builder.Append("NOT ");
            }

            builder.Append("NULL;SmsHandler=");
            if (this.SmsHandler != null)
            {
                builder.Append("NOT ");
            }

            builder.Append("NULL;UssdPassThrough=");
            if (this.UssdPassThrough != null)
            {
                builder.Append("NOT ");
            }

            // Closes the bracket opened by the builder's initial text.
            builder.Append("NULL]");

            return builder.ToString();
        }
    }
}
