/*
 * Builds ordered lists of mobile connection profiles for the current operator and keeps the
 * device's active profile at the head of that order. Stored ConnectionPreference entries are
 * filtered by operator PLMN and account type, wrapped as MobileCoreProfile objects, merged with
 * the operator's default preference and then renumbered by SortProfiles into a gap-free 0..n-1
 * SortOrder. When the device reports a new current profile, the handler looks for it in the WWAN
 * list and then in the WebSession list, moves it to position 0 or inserts it there, saves each
 * entry of the re-sorted list and sets the preferred service. sortLock serializes that handler
 * with GetProfileList, since both read and rewrite the same SortOrder values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Core.Internals.MobileManager;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using Galrotro.Data;
using System.Net;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Each wrapper handed out writes straight through to the ConnectionPreference it was built
    /// from, so SortOrder changes made while sorting are what SetalvoZoProfile later saves.
    /// </summary>
    internal class MobileCoreProfiles : IMobileCoreProfiles
    {
        private static readonly Logger Logger = LoggerProvider.GetKnownLogger(KnownLoggerType.DeviceAccess);
        
        /// <summary>
        /// Must be assigned before the device reports a profile change, because the handler calls
        /// it without a null check.
        /// </summary>
        internal IServiceInformation ServiceInformation { get; set; }

        /// <summary>
        /// Held while a device change is processed and while GetProfileList builds a list, so the
        /// two never renumber SortOrder values at the same time.
        /// </summary>
        private readonly object sortLock;
        private readonly MobileDeviceProfiles mobileDeviceProfiles;

        public MobileCoreProfiles(MobileDeviceProfiles mobileProfiles)
        {
            sortLock = new object();
            mobileDeviceProfiles = mobileProfiles;
            // The handler runs on whichever thread raises OnCurrent, which is why it takes
            // sortLock itself.
            mobileDeviceProfiles.OnCurrent += MobileDeviceProfiles_OnCurrent;
        }

        /// <summary>
        /// Matches the device's current profile against the stored lists, brings it to the front,
        /// saves the new order and reports which module is preferred.
        /// </summary>
        private void MobileDeviceProfiles_OnCurrent()
        {
            using (Tracer tracer = new Tracer())
            {
                lock (sortLock)
                {
                    IL1MobileProfile deviceProf = mobileDeviceProfiles.Current;
                    // With no device profile there is nothing to match, so the preferred service
                    // is cleared to None and no profile is saved.
                    if (deviceProf == null)
                    {
                        tracer.WriteTraceLine("Device has no current profile.");
                        ServiceInformation.SetDevicePreferredService(RankModuleType.None);
                        return;
                    }

                    tracer.WriteTraceLine("Device has current profile {0}.", deviceProf.Apn);

                    // WWAN is tried first; in the list built below the CIP entries come before the
                    // entries of the account itself.
                    RankModuleType preferedModule = RankModuleType.WWAN;
                    var account = GetAccountFromRankType(preferedModule);
                    var customAccount = AccountType.CIP;

                    List<IMobileCoreProfile> coreProfiles = new List<IMobileCoreProfile>();
                    OPCO currentOpco = OpcoSettings.Profile;
                    BuildCoreListForOpco(account, customAccount, coreProfiles, currentOpco);

                    bool found = false;
                    bool sorted = false;
                    // found tells whether the device profile matched an entry; sorted is true only
                    // when that entry had to move forward. A match at index 2 gives sorted true,
                    // while a match at index 0 gives false and nothing is saved.
                    sorted = CheckForSortInCurrentDeviceProfile(coreProfiles, deviceProf, out found);
                    if (!found)
                     {
                        // Only operators with a web session get a second search in the M2M/CSD
                        // list; a match there switches the preferred module to WebSession.
                        if (OpcoSettings.Profile.HasWebSession)
                        {
                            account = GetAccountFromRankType(RankModuleType.WebSession);
                            customAccount = AccountType.CSD;

                            var localProfiles = new List<IMobileCoreProfile>();
                            BuildCoreListForOpco(account, customAccount, localProfiles, currentOpco);

                            sorted = CheckForSortInCurrentDeviceProfile(localProfiles, deviceProf, out found);

                            if (found)
                            {
                                tracer.WriteTraceLine("Device has current WebSession profile!");
                                preferedModule = RankModuleType.WebSession;
                            }

                            // The WebSession list replaces the WWAN one only when its entry was
                            // moved, so a match already at index 0 leaves coreProfiles as the WWAN
                            // list.
                            if (sorted)
                            {
                                coreProfiles = localProfiles;
                            }
                        }
                    }

                    // Neither list held the device profile, so a CIP entry built from its settings
                    // is put at the front of the current list, and that list then always needs
                    // saving.
                    if (!found)
                    {
                        string partnerName = currentOpco.OpcoData.PartnerName;
                        string plmn = currentOpco.OpcoData.PLMN;

                        InsertCurrentDeviceProfile(coreProfiles, deviceProf, partnerName, plmn, AccountType.CIP);
                        sorted = true;
                    }

                    if (sorted)
                    {
                        // Renumbers so the front entry keeps 0 and the former holders of low
                        // values shift up by one, then writes each entry back through
                        // SetalvoZoProfile.
                        SortProfiles(ref coreProfiles);
                        coreProfiles.ForEach(p => SetalvoZoProfile(p));
                    }

                    // Reached on every path except the no-profile case; preferedModule is
                    // WebSession only after a WebSession match.
                    ServiceInformation.SetDevicePreferredService(preferedModule);
                }
            }

        }

        /// <summary>
        /// Returns null for rank types other than WWAN and WebSession, or when anything throws. The
        /// result has not been saved yet. Call SetalvoZoProfile to store it.
        /// </summary>
        public IMobileCoreProfile CreateMobileProfile(RankModuleType rankType)
        {
            IMobileCoreProfile coreProfile = null;

            using (Tracer tracer = new Tracer(string.Format("RankType:{0}", rankType)))
            {
                try
                {
                    if (rankType != RankModuleType.WebSession && rankType != RankModuleType.WWAN)
                    {
                        return coreProfile;
                    }

                    IOpcoData opcoData = EnvironmentData.GetInstance().Opco;
                    OPCO opcosettings = OpcoSettings.Profile;
                    // WebSession maps to a CSD entry looked up under M2M; WWAN maps to CIP looked
                    // up under the operator's user account.
                    AccountType cponpype = rankType == RankModuleType.WebSession ? AccountType.CSD : AccountType.CIP;
                    AccountType selectAccount = rankType == RankModuleType.WebSession ? AccountType.M2M : opcoData.UserAccount;


                    // Falls back to a fresh preference holding only the PLMN and type when the
                    // operator defines no default for the selected account.
                    ConnectionPreference defaultConnecection = 
                        ProfilesData.GetOpcoDefaultConnectionPreference(selectAccount, opcosettings) ??
                        new ConnectionPreference(opcosettings.OpcoData.PLMN, cponpype);
                    // Forcing the account to CIP or CSD makes the wrapper report IsCustom true, so
                    // its Name comes from the preference rather than from the partner name.
                    defaultConnecection.Account = cponpype;

                    coreProfile = new MobileCoreProfile(opcosettings.OpcoData.PartnerName, defaultConnecection);
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }

            // Still null if the type was rejected or a call threw, since the catch only logs.
            return coreProfile;
        }

        /// <summary>
        /// Writes the wrapped ConnectionPreference, including its current SortOrder, through
        /// ProfilesData; any other IMobileCoreProfile implementation is ignored without notice.
        /// </summary>
        public void SetalvoZoProfile(IMobileCoreProfile profile)
        {
            MobileCoreProfile mobileCore = profile as MobileCoreProfile;
            if (mobileCore == null)
            {
                return;
            }

            ProfilesData.SetConnectionPreference(mobileCore.Profile);
        }

        /// <summary>
        /// Removes the wrapped preference from the stored connection data. profile.Name is read for
        /// the trace before the try block, so that read is outside the error handling, while
        /// failures inside the block are logged and swallowed.
        /// </summary>
        public void RemoveProfile(IMobileCoreProfile profile)
        {
            using (Tracer tracer = new Tracer(string.Format("Name:{0}", profile.Name)))
            {
                try
                {
                    MobileCoreProfile mobileCore = profile as MobileCoreProfile;
                    if (mobileCore == null)
                    {
                        return;
                    }

                    MisaliaSettings.Profile.ConnectionData.RemoveConnectionPreference(mobileCore.Profile);
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Takes sortLock so a list is never built while a device change is renumbering the same
        /// profiles; the result is null when building fails.
        /// </summary>
        public IList<IMobileCoreProfile> GetProfileList(RankModuleType rankType)
        {
            IList<IMobileCoreProfile> profileList;

            lock (sortLock)
            {
                profileList = GetUnlockedProfileList(rankType);
            }

            return profileList;
        }

        /// <summary>
        /// Orders the list by SortOrder, settles equal values by their position in the input and
        /// rewrites SortOrder to 0..n-1. list is replaced with a new List, so callers must use the
        /// ref result. Entries are cast to MobileCoreProfile and nulls are dropped. On an exception
        /// the error is logged and list keeps its old reference, though some SortOrder values may
        /// already have changed.
        /// </summary>
        public void SortProfiles(ref List<IMobileCoreProfile> list)
        {
            try
            {
                Logger.Log(System.Diagnostics.TraceLevel.Verbose, "SortProfiles CoreProfiles:");
                Logger.Log(System.Diagnostics.TraceLevel.Verbose, Print(list));

                // SortedList is keyed on SortOrder, so two entries cannot share a key and
                // duplicates must be shifted before they are added.
                var temp = new SortedList<int, IMobileCoreProfile>(list.Count);
                foreach (MobileCoreProfile mp in list)
                {
                    if (mp == null)
                    {
                        continue;
                    }

                    // An earlier entry already holds this SortOrder. That entry keeps its key, the
                    // new one takes the next key and every entry above it is lifted by one.
                    // Example: keys {0:A,1:B,2:C} and a new D with 1 move C to 3 and set D to 2,
                    // giving A,B,D,C.
                    if (temp.ContainsKey(mp.SortOrder))
                    {
                        // this will shove the currently occupying value down by one position until
                        // there are no more duplicate values, starting with the first duplicate

                        int t3 = temp.Count;
                        int to = temp.IndexOfKey(mp.SortOrder);

                        var temp3 = new SortedList<int, IMobileCoreProfile>(list.Count);
                        for (int i = to + 1; i < t3; ++i)
                        {
                            // Always reads index to+1, because each removal shifts the following
                            // entries down by one.
                            IMobileCoreProfile intermediate = temp.Values[to + 1];

                            temp.Remove(intermediate.SortOrder);
                            intermediate.SortOrder = intermediate.SortOrder + 1;

                            // Parked in temp3 until the duplicate is added, so the lifted keys
                            // cannot collide with the key it takes.
                            temp3.Add(intermediate.SortOrder, intermediate);
                        }

                        // finally add the dulicated value as well
                        mp.SortOrder = mp.SortOrder + 1;
                        temp.Add(mp.SortOrder, mp);

                        // and adding all the intermediates that had been removed..
                        foreach (IMobileCoreProfile intermediate in temp3.Values)
                        {
                            temp.Add(intermediate.SortOrder, intermediate);
                        }
                    }
                    else
                    {
                        temp.Add(mp.SortOrder, mp);
                    }
                }

                // Keys may have gaps, for example 5,6,9, so the loop below renumbers them by
                // position to 0,1,2.
                list = new List<IMobileCoreProfile>(temp.Values);

                int t4 = temp.Count;
                for (int i = 0; i < t4; ++i)
                {
                    if (list[i].SortOrder != i)
                    {
                        // Writes through to the wrapped preference, so the new numbers persist
                        // once the profile is saved.
                        list[i].SortOrder = i;
                    }
                }

                Logger.Log(System.Diagnostics.TraceLevel.Verbose, "SortProfiles sorted:");
                Logger.Log(System.Diagnostics.TraceLevel.Verbose, Print(list));
            }
            catch (Exception ex)
            {
                Logger.Log(System.Diagnostics.TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Builds a multi-line dump for verbose logging; an entry that is not a MobileCoreProfile
        /// leaves mp null, the call throws and the returned text becomes the error message instead.
        /// </summary>
        private string Print(List<IMobileCoreProfile> list)
        {
            System.Text.StringBuilder sb = new StringBuilder(800);
            MobileCoreProfile mp;
            try
            {
                foreach (IMobileCoreProfile c in list)
                {
                    mp = c as MobileCoreProfile;
                    sb.Append("* ").AppendLine(mp.Print());
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                return "Error: " + ex.ToString();
            }
        }

        

        #region Private methods

        /// <summary>
        /// The caller holds sortLock. Starts with the current operator's profiles and, for WWAN,
        /// appends those of each other SIM home operator; returns null if anything throws.
        /// </summary>
        private IList<IMobileCoreProfile> GetUnlockedProfileList(RankModuleType rankType)
        {
            using (Tracer tracer = new Tracer(rankType))
            {
                try
                {
                    AccountType account = GetAccountFromRankType(rankType);
                    AccountType customAccount = AccountType.CIP;
                    // M2M (WebSession) pairs with CSD entries, and any other account pairs with
                    // CIP entries.
                    if (account == AccountType.M2M)
                    {
                        customAccount = AccountType.CSD;
                    }

                    tracer.WriteTraceLine(MisaliaSettings.Profile.ConnectionData.Print());

                    List<IMobileCoreProfile> coreProfiles = new List<IMobileCoreProfile>();

                    OPCO currentOpco = OpcoSettings.Profile;
                    BuildCoreListForOpco(account, customAccount, coreProfiles, currentOpco);

                    ReadOnlyCollection<SimCard> sims = MisaliaSettings.Profile.Sims.ReadHomeOpIds();
                    // Other SIMs are considered only for WWAN; a SIM whose home operator is the
                    // current one is skipped because its profiles are already in the list.
                    if (rankType == RankModuleType.WWAN && sims != null && sims.Count > 0)
                    {
                        foreach (SimCard sim in sims)
                        {
                            var opCoReference = currentOpco;

                            if (sim.HomeOpId == currentOpco.OpcoData.PLMN)
                                continue;

                            tracer.WriteTraceLine("---> get Profiles for SIM {0}", sim.ToString());

                            try
                                {
                                    // A SIM is skipped when its operator settings cannot be read,
                                    // are missing or carry a different PLMN than the SIM reports.
                                    opCoReference = OpcoSettings.ReadOpCo(sim.HomeOpId);
                                }
                            catch (Exception ex)
                                {
                                    tracer.WriteErrorLine("ReadOpcoSettingsFromXML for " + sim.HomeOpId + " : " + ex);
                                    continue;
                                }
                            if (opCoReference == null)
                            {
                                tracer.WriteErrorLine(sim.HomeOpId + " not found!");
                                continue;
                            }

                            tracer.WriteTraceLine("Sim.HomeOpId:" + sim.HomeOpId + " = Opcosettings:" + opCoReference.OpcoData);
                            if (sim.HomeOpId != opCoReference.OpcoData.PLMN)
                            {
                                tracer.WriteErrorLine("Inconsistent: Sim.HomeOpId:" + sim.HomeOpId + " and " +
                                    "Opcosettings:" + opCoReference.OpcoData.PLMN);
                                continue;
                            }

                            // Appends to the same list and re-sorts all of it, so profiles from
                            // several operators share one SortOrder sequence.
                            BuildCoreListForOpco(account, customAccount, coreProfiles, opCoReference);
                        }
                    }

                    Logger.Log(System.Diagnostics.TraceLevel.Info, "MobileProfiles for {0}: count {1}", rankType, coreProfiles.Count.ToString());
                    string cnt = string.Empty;
                    // Builds a format string with one placeholder per profile, e.g. "{0}" and
                    // "{1}" on separate lines for two, so the log call prints each profile on its
                    // own line.
                    for (int i = 0; i < coreProfiles.Count; ++i)
                    {
                        cnt += string.Concat("{", i, "}", Environment.NewLine);
                    }

                    Logger.Log(System.Diagnostics.TraceLevel.Verbose,
                                cnt,
                                coreProfiles.ToArray());

                    return coreProfiles;
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// WWAN uses the normalized account from the settings and WebSession is always M2M; any
        /// other type gives Undefined.
        /// </summary>
        private static AccountType GetAccountFromRankType(RankModuleType rankType)
        {
            AccountType account = AccountType.Undefined;
            if (rankType == RankModuleType.WWAN)
            {
                account = MisaliaSettings.GetNormalizedAccountType(); 
            }
            else if (rankType == RankModuleType.WebSession)
            {
                account = AccountType.M2M;
            }
            return account;
        }

        /// <summary>
        /// Appends to coreProfiles the stored preferences for the operator's PLMN, custom-account
        /// entries first and then account entries, adds the operator default for account if it is
        /// not already present, and sorts the whole list. coreProfiles is refilled in place because
        /// SortProfiles returns a new list object while the caller keeps its own reference.
        /// </summary>
        private void BuildCoreListForOpco(AccountType account, AccountType customAccount, List<IMobileCoreProfile> coreProfiles, OPCO opco)
        {
            var vmbsettings_raw_profiles = MisaliaSettings.Profile.ConnectionData.ConnectionSettingsList;

            var mProfilesList = new List<ConnectionPreference>();

            string plmn = opco.OpcoData.PLMN;
            string partnerName = opco.OpcoData.PartnerName;

            SelectFromConnectionPreferences(vmbsettings_raw_profiles, mProfilesList, customAccount, plmn);

            int cnt = mProfilesList.Count;
            Logger.Log(System.Diagnostics.TraceLevel.Verbose, "{0} Profiles for {1} found {2}", customAccount, plmn, cnt);

            SelectFromConnectionPreferences(vmbsettings_raw_profiles, mProfilesList, account, plmn);

            // Count minus cnt is the number of entries added by the second pass.
            Logger.Log(System.Diagnostics.TraceLevel.Verbose, "{0} Profiles for {1} found {2}", account, plmn, mProfilesList.Count - cnt);

            if (mProfilesList.Count > 0)
            {
                coreProfiles.AddRange(CreateProfileList(mProfilesList, partnerName));
            }

            // SetAtPlace skips the default when the same preference is already wrapped in the
            // list.
            ConnectionPreference cp = ProfilesData.GetOpcoDefaultConnectionPreference(account, opco);
            if (cp != null)
            {
                SetAtPlace(cp, coreProfiles, partnerName);
            }

            var sortedProfiles = coreProfiles;
            SortProfiles(ref sortedProfiles);
            // The references are equal only when SortProfiles threw before replacing the list, in
            // which case the contents are left as they were.
            if (!ReferenceEquals(sortedProfiles, coreProfiles))
            {
                coreProfiles.Clear();
                coreProfiles.AddRange(sortedProfiles);
            }
        }

        /// <summary>
        /// Same steps as the device-change handler for one list: sort, match or insert the device
        /// profile, and if the order changed, re-sort and save each entry. Reassignments through
        /// ref change only this method's parameter, not the list object the caller holds.
        /// </summary>
        private void UpdateDueToDeviceProfile(AccountType customAccount, IL1MobileProfile deviceProfile, List<IMobileCoreProfile> coreProfiles)
        {
            bool sorted = false;
            string plmn = OpcoSettings.Profile.OpcoData.PLMN;
            string partnerName = OpcoSettings.Profile.OpcoData.PartnerName;

            SortProfiles(ref coreProfiles);
            sorted = CheckForSortInOrInsertCurrentDeviceProfile(coreProfiles, deviceProfile, partnerName, plmn, customAccount);

            if (sorted)
            {
                SortProfiles(ref coreProfiles);
                coreProfiles.ForEach(p => SetalvoZoProfile(p));
            }
        }

        /// <summary>
        /// Returns true whenever the list changed, either because the match was moved forward or
        /// because a new entry was inserted.
        /// </summary>
        private bool CheckForSortInOrInsertCurrentDeviceProfile(List<IMobileCoreProfile> coreProfiles, IL1MobileProfile deviceProfile, 
                                                            string partnerName, string plmn, AccountType account)
        {
            bool found = false;

            bool sorted = CheckForSortInCurrentDeviceProfile(coreProfiles, deviceProfile, out found);
            if (found)
            {
                return sorted;
            }

            InsertCurrentDeviceProfile(coreProfiles, deviceProfile, partnerName, plmn, account);
            return true;
        }

        /// <summary>
        /// Creates a preference from the device's APN, user, password, DNS, IP address and
        /// security, and puts it at index 0 with SortOrder 0; because it comes first, SortProfiles
        /// moves the previous holder of 0 up to 1.
        /// </summary>
        private void InsertCurrentDeviceProfile(List<IMobileCoreProfile> coreProfiles, IL1MobileProfile deviceProfile, 
                                                string partnerName, string plmn, AccountType account)
        {
            var cp = new ConnectionPreference(plmn, account, deviceProfile.Apn, deviceProfile.User, deviceProfile.Password,
                                            IpAddressString(deviceProfile.Dns1), IpAddressString(deviceProfile.Dns2),
                                            string.Empty, string.Empty);

            SetDeviceSecurityIntoCp(deviceProfile.Security, cp);
            cp.IpAddress = IpAddressString(deviceProfile.IpAddress);

            var profile = new MobileCoreProfile(partnerName, cp);
            profile.SortOrder = 0;

            coreProfiles.Insert(0, profile);
        }

        /// <summary>
        /// Finds the first profile equal to the device profile, sets its SortOrder to 0 and moves
        /// it to the front; returns true only if it moved. A match already at index 0 still gets
        /// SortOrder 0 but returns false.
        /// </summary>
        private bool CheckForSortInCurrentDeviceProfile(List<IMobileCoreProfile> coreProfiles, IL1MobileProfile deviceProfile, out bool found)
        {
            bool sorted = false;
            found = false;

            int pos = 0;
            for (pos = 0; pos < coreProfiles.Count; ++pos)
            {
                bool equal = AreEqual(coreProfiles[pos], deviceProfile);
                if (equal)
                {
                    coreProfiles[pos].SortOrder = 0;
                    found = true;
                    break;
                }
            }

            if (found && pos > 0)
            {
                var old = coreProfiles[pos];
                coreProfiles.RemoveAt(pos);
                coreProfiles.Insert(0, old);
                sorted = true;
            }

            return sorted;
        }

        /// <summary>
        /// APN, user, password, both DNS servers, IP address, primary WINS and security must all
        /// match; secondary WINS and the IPv6 fields are not compared.
        /// </summary>
        private bool AreEqual(IMobileCoreProfile coreProfile, IL1MobileProfile deviceProfile)
        {
            // Device addresses are compared as text, and a null address becomes an empty string,
            // so it matches only an empty stored field.
            bool equal = deviceProfile.Apn == coreProfile.Apn
                && deviceProfile.User == coreProfile.User
                && deviceProfile.Password == coreProfile.Password
                && IpAddressString(deviceProfile.Dns1) == coreProfile.PrimaryDns
                && IpAddressString(deviceProfile.Dns2) == coreProfile.SecondaryDns
                && IpAddressString(deviceProfile.IpAddress) == coreProfile.IpAddress
                && IpAddressString(deviceProfile.Wins) == coreProfile.PrimaryWins
                && ConvertDeviceSecurity2CpSecurity(deviceProfile.Security).Equals(coreProfile.Security);

            return equal;
        }

        /// <summary>
        /// Only IPv4 and IPv6 addresses produce text; null or any other address family yields an
        /// empty string.
        /// </summary>
        private string IpAddressString(IPAddress ipaddress)
        {
            string ipaddressStr = string.Empty;
            if (ipaddress == null)
            {
                return ipaddressStr;
            }

           if (ipaddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
           {
               ipaddressStr = ipaddress.ToString();
           }

           if (ipaddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
           {
               ipaddressStr = ipaddress.ToString();
           }

           return ipaddressStr;
        }

        /// <summary>
        /// Security is overwritten only when at least one flag maps, so a device with no known
        /// flags leaves the preference's own default.
        /// </summary>
        private void SetDeviceSecurityIntoCp(L1ProfileSecurity l1ProfileSecurity, ConnectionPreference cp)
        {
            Security sec = ConvertDeviceSecurity2CpSecurity(l1ProfileSecurity);

            if (sec != Security.None)
            {
                cp.Security = sec;
            }
        }

        /// <summary>
        /// Translates flag by flag: Pap|Chap on the device gives Security.Pap|Security.Chap, and a
        /// device value of zero gives None.
        /// </summary>
        private Security ConvertDeviceSecurity2CpSecurity(L1ProfileSecurity l1ProfileSecurity)
        {
            Security sec = Security.None;

            if ((l1ProfileSecurity & L1ProfileSecurity.Pap) != 0)
            {
                sec |= Security.Pap;
            }

            if ((l1ProfileSecurity & L1ProfileSecurity.Chap) != 0)
            {
                sec |= Security.Chap;
            }

            if ((l1ProfileSecurity & L1ProfileSecurity.MsChap) != 0)
            {
                sec |= Security.MsChap;
            }

            if ((l1ProfileSecurity & L1ProfileSecurity.Plain) != 0)
            {
                sec |= Security.Plain;
            }

            if ((l1ProfileSecurity & L1ProfileSecurity.Encrypted) != 0)
            {
                sec |= Security.Encrypted;
            }

            return sec;
        }

        /// <summary>
        /// Appends, in source order, every non-null entry whose Account and HomeOpId both match;
        /// toList is not cleared, so repeated calls accumulate.
        /// </summary>
        private void SelectFromConnectionPreferences(IEnumerable<ConnectionPreference> fromList, List<ConnectionPreference> toList, 
                                                    AccountType account, string plmn)
        {
            foreach (ConnectionPreference cp in fromList)
            {
                if (cp == null)
                    continue;
                if (cp.Account != account)
                    continue;
                if (cp.HomeOpId != plmn)
                    continue;

                Logger.Log(System.Diagnostics.TraceLevel.Verbose, "SelectFromConnectionPreferences: {0}", cp);
                
                toList.Add(cp);
            }
        }

        /// <summary>
        /// Inserts curr just after the last active profile seen, at that profile's SortOrder plus
        /// one capped at the list length; with no active profile it goes to the front. The position
        /// decides which entry keeps its key when SortProfiles meets equal SortOrder values.
        /// Example: active entries at SortOrder 0 and 2 in a three-item list give position 3, the
        /// end.
        /// </summary>
        private void SetAtPlace(ConnectionPreference curr, List<IMobileCoreProfile> mpList, string partnerName)
        {
            bool already = false;
            try
            {
                int pos = 0;
                MobileCoreProfile temp;
                foreach (IMobileCoreProfile tempProfile in mpList)
                {
                    temp = tempProfile as MobileCoreProfile;
                    // A match ends the scan, and nothing is inserted.
                    if (temp != null && temp.Profile == curr)
                    {
                        already = true;
                        break;
                    }

                    if (tempProfile.IsActive)
                    {
                        pos = (tempProfile.SortOrder) + 1; 
                    }
                }

                if (!already)
                {
                    var mp = new MobileCoreProfile(partnerName,curr);
                    if (pos > mpList.Count)
                    {
                        pos = mpList.Count;
                    }

                    Logger.Log(System.Diagnostics.TraceLevel.Info, "SetCurrentAtPlace {0}", curr);

                    mpList.Insert(pos, mp);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(System.Diagnostics.TraceLevel.Error, ex, "SetCurrentAtPlace");
            }

        }

        /// <summary>
        /// Wraps each preference with the same partner name; returns null if wrapping throws.
        /// </summary>
        private List<IMobileCoreProfile> CreateProfileList(IList<ConnectionPreference> sourceProfiles, string partnerName)
        {
            try
            {
                Logger.Log(System.Diagnostics.TraceLevel.Verbose, "CreateProfileList for {0} Count:{1}", partnerName, sourceProfiles.Count.ToString());

                var mobileProfilesList = new List<IMobileCoreProfile>();
                foreach (ConnectionPreference cp in sourceProfiles)
                {
                    mobileProfilesList.Add(new MobileCoreProfile(partnerName, cp));
                }

                return mobileProfilesList;
            }
            catch (Exception ex)
            {
                Logger.Log(System.Diagnostics.TraceLevel.Error, ex);
                return null;
            }
        }

        #endregion
    }
}
