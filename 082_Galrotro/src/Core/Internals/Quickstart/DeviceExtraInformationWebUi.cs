using System;
using Galrotro.Base.Contracts;

namespace Galrotro.Core.Internals.Quickstart
{
    /// <summary>
    /// Implementation for the interface IL0DeviceExtraInformationWebUi
    /// which contains the device specific extra information, that are URIs.
    /// </summary>
    internal class DeviceExtraInformationWebUi : IL0DeviceExtraInformationWebUi
    {
        #region methods

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="home">url for the Home button in HtmlLanding</param>
        /// <param name="sms">url for the SMS button in HtmlLanding</param>
        /// <param name="account">url for the Account button in HtmlLanding</param>
        /// <param name="settings">url for the Settings button in HtmlLanding</param>
        /// <param name="help">url for the Help button in HtmlLanding</param>
        /// <param name="locked">url for the LockedWaitingWebPage in HtmlLanding</param>
        internal DeviceExtraInformationWebUi(string home, string sms, string account, string settings, string help,
                                             string locked)
        {
            // All six values are stored as given; null or empty strings are not rejected, and
            // Equals and GetHashCode treat null as a valid value.
            Home = home;
            Sms = sms;
            Account = account;
            Settings = settings;
            Help = help;
            Locked = locked;
        }
        /// <summary>
        /// Overrides object.Equals(object obj).
        /// </summary>
        /// <param name="obj">object to compare with this object</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // A null argument is never equal, and the same reference is always equal without
            // comparing fields.
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Only an exact DeviceExtraInformationWebUi, or a subclass of it, can be equal; any
            // other type gives false.
            var cast = obj as DeviceExtraInformationWebUi;
            return cast != null && Equals(cast);
        }
        /// <summary>
        /// Overrides object.GetHashCode().
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            unchecked
            {
                // Null fields hash to 0 so that two instances with the same nulls hash alike,
                // matching string.Equals, which treats two nulls as equal.
                int result = (Home != null ? Home.GetHashCode() : 0);
                // Multiplying by the odd number 397 before each XOR makes the field order matter,
                // so swapping Home and Sms gives a different hash.
                result = (result*397) ^ (Sms != null ? Sms.GetHashCode() : 0);
                result = (result*397) ^ (Account != null ? Account.GetHashCode() : 0);
                result = (result*397) ^ (Settings != null ? Settings.GetHashCode() : 0);
                result = (result*397) ^ (Help != null ? Help.GetHashCode() : 0);
                result = (result*397) ^ (Locked != null ? Locked.GetHashCode() : 0);
                return result;
            }
        }
        /// <summary>
        /// compares all properties
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        private bool Equals(DeviceExtraInformationWebUi other)
        {
            // Ordinal, case-sensitive comparison of every field; this must stay consistent with
            // GetHashCode whenever a property is added.
            return string.Equals(Home, other.Home) && string.Equals(Sms, other.Sms) && string.Equals(Account, other.Account) && string.Equals(Settings, other.Settings) && string.Equals(Help, other.Help) && string.Equals(Locked, other.Locked);
        }

        #endregion

        #region properties

        /// <summary>
        /// the URI for the Home button in HtmlLanding
        /// </summary>
        public string Home { get; internal set; }
        /// <summary>
        /// the URI for the SMS button in HtmlLanding
        /// </summary>
        public string Sms { get; internal set; }
        /// <summary>
        /// the URI for the Account button in HtmlLanding
        /// </summary>
        public string Account { get; internal set; }
        /// <summary>
        /// the URI for the Settings button in HtmlLanding
        /// </summary>
        public string Settings { get; internal set; }
        /// <summary>
        /// the URI for the Help button in HtmlLanding
        /// </summary>
        public string Help { get; internal set; }
        /// <summary>
        /// the URI for the LockedWaitingWebPage
        /// </summary>
        public string Locked { get; internal set; }

        #endregion
    }
}
