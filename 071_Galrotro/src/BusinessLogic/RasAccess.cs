/*
 * Adapts the dial-up handler given to the constructor to the IRasAccess contract, so callers work
 * with phonebook entries, credentials, countries and profiles without touching the handler's own
 * types. Most members pass their arguments straight to the handler. The others wrap handler
 * objects in RasCountry or RasEntryProfile, pack out-parameters into RasCredentials, or, in
 * EditSettings, chain several handler calls. The two wrappers read through to the wrapped object
 * on every property access instead of copying values when they are built.
 */
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Implements IRasAccess
    /// Needed as runaway of PhoneBookHandler so GUI Layer doesn't need a reference to L1
    /// </summary>
    public sealed class RasAccess : IRasAccess
    {
        /// <summary>
        /// The only dependency: every member works through it. The constructor stores it without
        /// checking for null, so a null handler only shows up when a member is first used.
        /// </summary>
        private readonly IL1DialUpHandler dialUpHandler;

        public RasAccess(IL1DialUpHandler dialUpHandler)
        {
            this.dialUpHandler = dialUpHandler;
        }

        public IList<IRasCountry> Countries
        {
            get
            {
                // A new list is built on each get, so callers can change the result without
                // affecting the handler, and repeated reads give separate lists holding separate
                // wrappers.
                var returnedCountries = new List<IRasCountry>();
                var countries = dialUpHandler.RasCountries;
                foreach (IL1RasCountry country in countries)
                {
                    returnedCountries.Add(new RasCountry(country));
                }
                return returnedCountries;
            }
        }

        public IEnumerable<string> RasDeviceNames
        {
            get { return dialUpHandler.RasDeviceNames; }
        }


        public void CreateEntry(string name, string countryId, string phone, string areaCode, string prefix, string device, bool showDialog)
        {
            dialUpHandler.CreateEntry(name, countryId, phone, areaCode, prefix, device, showDialog);
        }

        public void SetCredentials(string name, string user, string password, string domain)
        {
            dialUpHandler.SetCredentials(name, user, password, domain);
        }

        public void SetDefaultEntry(string name, bool isDefaultEntry)
        {
            dialUpHandler.SetDefaultEntry(name, isDefaultEntry);
        }

        public bool EditEntry(string name, string countryId, string phone, string areaCode, string prefix, string device, bool openDialog)
        {
            return dialUpHandler.EditEntry(name, countryId, phone, areaCode, prefix, device, openDialog);
        }

        /// <summary>
        /// Reopens an existing entry with its stored values. The country id (turned into a string
        /// because EditEntry takes one), local phone number, area code and device name come from
        /// GetEntryEx, and the prefix is fetched separately; all are passed with openDialog set to
        /// true.
        /// </summary>
        public void EditSettings(string entryName, string selectedDevice)
        {
            IWin32Rasentry rasEntry = dialUpHandler.GetEntryEx(entryName);
            string rasPrefix = dialUpHandler.GetPrefix(entryName);
            bool result = dialUpHandler.EditEntry(entryName, rasEntry.CountryId.ToString(), rasEntry.LocalPhoneNumber, rasEntry.AreaCode, rasPrefix, rasEntry.DeviceName, true);

            // selectedDevice is only used when the edit returns false. If it is null or empty, the
            // handler's AddOrEditRasDevices runs; otherwise AddDeviceForDialUp is called with that
            // device.
            if (!result)
            {
                if (string.IsNullOrEmpty(selectedDevice))
                    dialUpHandler.AddOrEditRasDevices();
                else
                    dialUpHandler.AddDeviceForDialUp(selectedDevice);
            }
        }

        public IWin32Rasentry GetEntryEx(string entryName)
        {
           return  dialUpHandler.GetEntryEx(entryName);
        }

        public bool DeleteEntry(string entryName)
        {
            return dialUpHandler.DeleteEntry(entryName);
        }

        /// <summary>
        /// The handler fills three out-parameters, which are packed into an immutable
        /// RasCredentials exactly as the handler left them, null values included.
        /// </summary>
        public IRasCredentials GetCredentials(string entryName)
        {
            string user, password, domain;
            dialUpHandler.GetCredentials(entryName, out user, out password, out domain);
            return new RasCredentials(user, password, domain);
        }

        public bool IsOpcoEntry(string entryName)
        {
            return dialUpHandler.IsOpcoEntry(entryName);
        }

        public Win32ApiResult ValidateEntryName(string entryName)
        {
            return dialUpHandler.ValidateEntryName(entryName);
        }

        /// <summary>
        /// An iterator: the handler is not called until the result is first enumerated. Each new
        /// enumeration calls GetEntryProfiles again and creates one fresh wrapper per handler
        /// profile.
        /// </summary>
        public IEnumerable<IRasEntryProfile> GetEntryProfiles(string phonebookPath)
        {
            var l1RasEntryProfiles = dialUpHandler.GetEntryProfiles(phonebookPath);

            foreach (var l1RasEntryProfile in l1RasEntryProfiles)
            {
                yield return new RasEntryProfile(l1RasEntryProfile);
            }
        }

        public string GetPrefix(string entryName)
        {
            return dialUpHandler.GetPrefix(entryName);
        }

        public bool IsAutoVpnEntry(string entryName)
        {
            return dialUpHandler.IsAutoVpnEntry(entryName);
        }

        public void BackupPhonebook()
        {
            dialUpHandler.BackupPhonebook();
        }

        public void SetLockedEntry(string entryName, bool lockedEntry)
        {
            dialUpHandler.SetLockedEntry(entryName, lockedEntry);
        }

        public void SetAutoVpn(string entryName, bool autoVpn)
        {
            dialUpHandler.SetAutoVpnEntry(entryName, autoVpn);
        }

        public bool IsConnected(string entryName)
        {
            return dialUpHandler.IsConnectedEntry(entryName);
        }
    }

    /// <summary>
    /// Read-through view of one handler country; Id and Name are fetched from the wrapped object on
    /// each access.
    /// </summary>
    internal sealed class RasCountry : IRasCountry
    {
        private readonly IL1RasCountry l1RasCountry;

        public RasCountry(IL1RasCountry l1RasCountry)
        {
            this.l1RasCountry = l1RasCountry;
        }

        public string Id
        {
            get { return l1RasCountry.Id; }
        }

        public string Name
        {
            get { return l1RasCountry.Name; }
        }
    }

    /// <summary>
    /// Unlike the two internal wrappers, this is a plain value holder: its three strings are fixed
    /// at construction because the setters are private.
    /// </summary>
    public class RasCredentials : IRasCredentials
    {
        public RasCredentials(string user, string password, string domain)
        {
            User = user;
            Password = password;
            Domain = domain;
        }

        public string User { get; private set; }
        public string Password { get; private set; }
        public string Domain { get; private set; }
    }

    /// <summary>
    /// Read-through view of one handler entry profile; each flag and the prefix reflect the wrapped
    /// object's state at the moment they are read.
    /// </summary>
    internal sealed class RasEntryProfile : IRasEntryProfile
    {
        private readonly IL1RasEntryProfile l1RasEntryProfile;

        public RasEntryProfile(IL1RasEntryProfile l1RasEntryProfile)
        {
            this.l1RasEntryProfile = l1RasEntryProfile;
        }

        public string EntryName
        {
            get { return l1RasEntryProfile.EntryName; }
        }

        public bool AutoVpn
        {
            get { return l1RasEntryProfile.AutoVpn; }
        }

        public bool DefaultEntry
        {
            get { return l1RasEntryProfile.DefaultEntry; }
        }

        public bool LockedEntry
        {
            get { return l1RasEntryProfile.LockedEntry; }
        }

        public string EntryPrefix
        {
            get { return l1RasEntryProfile.EntryPrefix; }
        }
    }
}
