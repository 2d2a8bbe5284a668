/*
 * Holds one device service identifier and derives a service kind and an integer value from it. The
 * constructor parses the given ID as a Guid and stores the Guid's lowercase, hyphenated string
 * form. DevServName and Parameters parse the stored ID again on every read and compare the result
 * with fixed strings, so both depend on that canonical form. ToString reads DevServName, so every
 * property reader needs DeviceServiceID to hold a parseable GUID.
 */
using System;

namespace MbnHelper
{
    /// <summary>
    /// Class implementations state MBBDeviceService 
    /// </summary>
    internal class MbbDeviceService
    {
        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        internal    MbbDeviceService() 
        { 
        }

        /// <summary>
        /// UIID Constructor
        /// </summary>
        /// <param name="devServId"></param>
        internal    MbbDeviceService(string devServId)
        {
            // new Guid throws on null or malformed input, so a bad ID fails here. The round trip
            // through ToString turns braced or uppercase input into lowercase 8-4-4-4-12 text with
            // no braces.
            Guid    temp = new Guid(devServId);
            this.deviceServiceID = temp.ToString();
        }

        #endregion

        #region Properties

        public bool DataReadSupported { get; set; }
        public bool DataWriteSupported { get; set; }

        /// <summary>
        /// The setter stores the value without checking it, and the default constructor leaves the
        /// field null. In either case a value Guid cannot parse makes DevServName, Parameters and
        /// ToString throw.
        /// </summary>
        public   string DeviceServiceID
        {
            get { return this.deviceServiceID; }
            set { this.deviceServiceID = value; }
        }

        public MbbAvailableServices DevServName
        {
            get
            {
                // Parsing again means a value set in any format Guid accepts still matches the
                // lowercase case labels.
                Guid temp = new Guid(this.DeviceServiceID);
                String uuid = temp.ToString();

                switch (uuid)
                {
                    case "a289cc33-bcbb-8b4f-b6b0-133ec2aae6df":
                        return MbbAvailableServices.BasicConnect;
                    case "533fbeeb-14fe-4467-9f90-33a223e56c3f":
                        return MbbAvailableServices.Sms;
                    case "4bf38476-1e6a-41db-b1d8-bed289c25bdb":
                        return MbbAvailableServices.Phonebook;
                    case "e550a0c8-5e82-479e-82f7-10abf4c3351f":
                        return MbbAvailableServices.Ussd;
                    case "1d2b5ff7-0aa1-48b2-aa52-50f15767174e":
                        return MbbAvailableServices.Auth;
                    case "d8f20131-fcb5-4e17-8602-d6ed3816164c":
                        return MbbAvailableServices.Stk;
                    // Any other GUID, even a well-formed one, maps to Unknown.
                    default:
                        return MbbAvailableServices.Unknown;
                }
            }
        }

        /// <summary>
        /// Returns 3 for the Phonebook ID and 0 for every other ID, whether it is listed or not.
        /// </summary>
        public int Parameters
        {
            get 
            {
                Guid temp = new Guid(this.DeviceServiceID);
                String uuid = temp.ToString();

                switch (uuid)
                {
                    // MBB_UUID_BASIC_CONNECT
                    case "a289cc33-bcbb-8b4f-b6b0-133ec2aae6df":
                        return 0;
                    // MBB_UUID_SMS
                    case "533fbeeb-14fe-4467-9f90-33a223e56c3f":
                        return 0;
                    // MBB_UUID_PHONEBOOK
                    case "4bf38476-1e6a-41db-b1d8-bed289c25bdb":
                        return 3;
                    // MBB_UUID_USSD
                    case "e550a0c8-5e82-479e-82f7-10abf4c3351f":
                        return 0;
                    // MBB_UUID_AUTH
                    case "1d2b5ff7-0aa1-48b2-aa52-50f15767174e":
                        return 0;
                    // MBB_UUID_STK
                    case "d8f20131-fcb5-4e17-8602-d6ed3816164c":
                        return 0;
                    default:
                        return 0;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads DevServName, so it throws under the same conditions as that property.
        /// </summary>
        public override string ToString()
        {
            return "Name=" + this.DevServName.ToString() 
                + ";DevServId=" + this.DeviceServiceID
                + ";Read=" + this.DataReadSupported.ToString()
                + ";Write=" + this.DataWriteSupported.ToString();
        }

        #endregion

        #region Members

        /// <summary>
        /// Backing field for DeviceServiceID. It is null after the default constructor.
        /// </summary>
        string   deviceServiceID;

        #endregion
    }
}
