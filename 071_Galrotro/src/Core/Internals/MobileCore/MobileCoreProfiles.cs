/*
 * Builds ordered lists of mobile connection profiles. It wraps the stored ConnectionPreference
 * entries of the current operator in MobileCoreProfile objects and, for cellular data, adds those
 * of the SIMs' home operators, renumbering SortOrder into one sequence. When the device reports a
 * current profile, the matching stored profile, or a new Custom profile made from the device's
 * values, is moved to the front. The list is then resorted, each entry is written back, and
 * subscribers are told which service type the device prefers. The sortLock keeps that reorder and
 * the building of requested profile lists from running at the same time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using Galrotro.Platform;
using System.Text;
using Galrotro.Core.Internals.MobileManager;
using AccountType = Galrotro.Data.AccountType;

namespace Galrotro.Core.Internals.MobileCore
{
    /// <summary>
    /// Managing several Mobile Core profiles.
    /// </summary>
    internal class MobileCoreProfiles : IMobileCoreProfiles
    {

        #region Fields

        private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Mobile, "MOBILE");
        /// <summary>
        /// Taken by the device-profile handler and by GetProfileList, so a list is not built while
        /// the handler is reordering and storing profiles.
        /// </summary>
        private readonly object sortLock = new object();

        /// <summary>
        /// Source of the device's current profile. Its OnCurrent event drives the reorder in
        /// MobileDeviceProfiles_OnCurrent.
        /// </summary>
        private readonly MobileDeviceProfiles mobileDeviceProfiles;

        #endregion
        #region ctor

        /// <summary>
        /// The class follows device profile changes only when the product uses the inherited APN.
        /// The handler is also run once at once, so the stored order and DevicePreferredType match
        /// the profile already on the device; otherwise DevicePreferredType keeps its default
        /// value.
        /// </summary>
        internal MobileCoreProfiles(IMobileCore mobileCore, IProductData productData)
        {
            mobileDeviceProfiles = new MobileDeviceProfiles(mobileCore);

            if (productData.UseInheritedApn)
            {
                mobileDeviceProfiles.OnCurrent += MobileDeviceProfiles_OnCurrent;
                MobileDeviceProfiles_OnCurrent();
            }
        }
        
        #endregion

        #region IMobileCoreProfiles Members

        /// <summary>
        /// Raised at the end of every handler run, including the no-profile case, with the value
        /// just stored in DevicePreferredType.
        /// </summary>
        public event Action<RankModuleType> SetDevicePreferredService;

        public RankModuleType DevicePreferredType { get; private set; }

        #region  Events

        /// <summary>
        /// Matches the device's current profile against the stored cellular profiles and then, if
        /// needed, the web session profiles. The match, or a new Custom entry, is brought to the
        /// front, and every entry is stored with its new SortOrder.
        /// </summary>
        void MobileDeviceProfiles_OnCurrent()
        {
            using (Tracer tracer = new Tracer())
            {
                lock (sortLock)
                {
                    IL1MobileProfile deviceProfile = mobileDeviceProfiles.Current;

                    if (deviceProfile == null)
                    {
                        // device has none profile
                        tracer.WriteTraceLine("Device has no current profile.");

                        // With no device profile there is nothing to match, so only the preferred
                        // type is reset to None and announced; stored profiles stay untouched.
                        DevicePreferredType = RankModuleType.None;

                        if (null != SetDevicePreferredService)
                            SetDevicePreferredService(DevicePreferredType);
                        return;
                    }

                    tracer.WriteTraceLine("Device has current profile {0}.", deviceProfile.Apn);
                    // Cellular data is assumed first; the type changes to Wlan only if the device
                    // profile matches a web session profile below.
                    DevicePreferredType = RankModuleType.Cellular3G;
                    AccountType account = GetAccountFromRankType(DevicePreferredType);
                    AccountType customAccount = AccountType.Custom;
                    List<IMobileCoreProfile> coreProfiles = new List<IMobileCoreProfile>();

                    OPCO opco = OpcoSettings.Profile;
                    BuildCoreListForOpco(account, customAccount, ref coreProfiles, opco);

                    bool doInsertIfNotFound = false, doSort = false;
                    // doInsertIfNotFound receives whether a match was found. doSort is true only
                    // when that match was not already at index 0.
                    doSort = CheckForSortInCurrentDeviceProfile(coreProfiles, deviceProfile, out doInsertIfNotFound);

                    // The web session list is tried only when the cellular list had no match and
                    // the operator offers web sessions.
                    if (doInsertIfNotFound == false && OpcoSettings.Profile.HasWebSession)
                    {
                        account = GetAccountFromRankType(RankModuleType.Wlan);
                        customAccount = AccountType.CustomWebSession;
                        List<IMobileCoreProfile> coreProfilesWs = new List<IMobileCoreProfile>();
                        BuildCoreListForOpco(account, customAccount, ref coreProfilesWs, opco);
                        doSort = CheckForSortInCurrentDeviceProfile(coreProfilesWs, deviceProfile, out doInsertIfNotFound);
                        if (doInsertIfNotFound)
                        {
                            tracer.WriteTraceLine("Device has current WebSession profile!");
                            DevicePreferredType = RankModuleType.Wlan;
                        }
                        // The web session list replaces the cellular one only if its match had to
                        // be moved. A match already first leaves coreProfiles as the cellular
                        // list, with nothing sorted or stored.
                        if (doSort)
                            coreProfiles = coreProfilesWs;
                    }

                    // No match in either list: the device profile becomes a new Custom entry for
                    // the current operator at the front of the cellular list, which then has to be
                    // sorted and stored.
                    if (doInsertIfNotFound == false)
                    {
                        string partnerName = opco.OpcoData.PartnerName;
                        string plmn = opco.OpcoData.PLMN;
                        InsertCurrentDeviceProfile(coreProfiles, deviceProfile, partnerName, plmn, AccountType.Custom);
                        doSort = true;
                    }

                    if (doSort)
                    {
                        // The front entry has SortOrder 0 and is met first, so it stays first even
                        // if another entry also had 0. Each entry is then written back with its
                        // renumbered order.
                        SortProfiles(ref coreProfiles);
                        // store 
                        coreProfiles.ForEach(p => SetalvoZoProfile(p));
                    }

                    if (null != SetDevicePreferredService)
                        SetDevicePreferredService(DevicePreferredType);
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns null for any type other than Wlan or Cellular3G, and when an exception occurs.
        /// The operator default for the normal account serves as a template when present, otherwise
        /// a new preference for the operator's PLMN. Its Account is set to the custom type, so
        /// later selections pick it with the Custom or CustomWebSession entries. Nothing is stored
        /// here; SetalvoZoProfile does that.
        /// </summary>
        public IMobileCoreProfile CreateMobileProfile(RankModuleType rankType)
        {
            IMobileCoreProfile newCoreProfile = null;

            using (Tracer tracer = new Tracer(string.Format("RankType:{0}", rankType)))
            {

                try
                {
                    if (rankType != RankModuleType.Wlan && rankType != RankModuleType.Cellular3G)
                        return newCoreProfile;

                    IOpcoData opcoData = EnvironmentData.GetInstance().Opco;
                    OPCO opco = OpcoSettings.Profile;
                    AccountType customAccount = rankType == RankModuleType.Wlan ? AccountType.CustomWebSession : AccountType.Custom;
                    AccountType normalAccount = rankType == RankModuleType.Wlan ? AccountType.WebSession : (AccountType)opcoData.UserAccount;

                    // either default connection or rpely new opco connection
                    ConnectionPreference cp = ProfilesData.GetOpcoDefaultConnectionPreference(normalAccount, opco) ?? new ConnectionPreference(opco.OpcoData.PLMN, customAccount);
                    cp.Account = customAccount;
                    newCoreProfile = new MobileCoreProfile(opco.OpcoData.PartnerName, cp);
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
            return newCoreProfile;
        }

        /// <summary>
        /// Writes the wrapped ConnectionPreference through ProfilesData. Profiles that are not
        /// MobileCoreProfile instances are ignored without error.
        /// </summary>
        public void SetalvoZoProfile(IMobileCoreProfile profile)
        {
            MobileCoreProfile cp = profile as MobileCoreProfile;
            if (cp == null)
                return;
            ProfilesData.SetConnectionPreference(cp.Profile);
        }

        /// <summary>
        /// Removes the wrapped ConnectionPreference from the connection data. Other implementations
        /// are ignored, and exceptions inside the try are only traced.
        /// </summary>
        public void RemoveProfile(IMobileCoreProfile profile)
        {
            using (Tracer tracer = new Tracer(string.Format("Name:{0}", profile.Name)))
            {
                try
                {
                    MobileCoreProfile cp = profile as MobileCoreProfile;
                    if (cp == null)
                        return;
                    MisaliaSettings.Profile.ConnectionData.RemoveConnectionPreference(cp.Profile);
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }

        }

        /// <summary>
        /// Holds sortLock while the list is built. The result is null if building it failed.
        /// </summary>
        public IList<IMobileCoreProfile> GetProfileList(RankModuleType rankType)
        {
            IList<IMobileCoreProfile> profiles;
            lock (sortLock)
            {
                profiles = GetUnlockedProfileList(rankType);
            }
            return profiles;
        }

        /// <summary>
        /// Orders entries by SortOrder, then renumbers them 0 to n-1; ref lets the caller receive
        /// the new list instance. Null entries are dropped. The foreach casts each element to
        /// MobileCoreProfile, so any other implementation throws. That exception is logged and
        /// leaves the caller's reference unchanged.
        /// </summary>
        public void SortProfiles(ref List<IMobileCoreProfile> list)
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "SortProfiles CoreProfiles:");
                logger.Log(TraceLevel.Verbose, Print(list));

                SortedList<int, IMobileCoreProfile> sortedList = new SortedList<int, IMobileCoreProfile>(list.Count);
                foreach (MobileCoreProfile profile in list)
                {
                    if (profile == null)
                        continue;
                    // Equal SortOrder: the new profile goes right after the existing one. All
                    // entries behind it are taken out and moved up by one, then the new profile
                    // gets key+1. E.g. keys 0,1,2 and a new 1: the 2 becomes 3 and the new profile
                    // becomes 2, giving 0,1,2,3.
                    if (sortedList.ContainsKey(profile.SortOrder))
                    {
                        int numCorrectSortedIndexes = sortedList.Count;
                        int idxItemBefore = sortedList.IndexOfKey(profile.SortOrder);
                        SortedList<int, IMobileCoreProfile> sortedList2 = new SortedList<int, IMobileCoreProfile>(list.Count);
                        for (int i = idxItemBefore + 1; i < numCorrectSortedIndexes; i++)
                        {
                            // The index is always idxItemBefore + 1 because each Remove shifts the
                            // next entry into that slot.
                            IMobileCoreProfile p2 = sortedList.Values[idxItemBefore + 1];
                            sortedList.Remove(p2.SortOrder);

                            p2.SortOrder++;
                            sortedList2.Add(p2.SortOrder, p2);
                        }

                        profile.SortOrder++;
                        sortedList.Add(profile.SortOrder, profile);
                        foreach (IMobileCoreProfile p in sortedList2.Values)
                            sortedList.Add(p.SortOrder, p);
                    }
                    else
                        sortedList.Add(profile.SortOrder, profile);
                }

                list = new List<IMobileCoreProfile>(sortedList.Values);
                // Renumbers densely in list order, e.g. keys 0,3,7 become 0,1,2, so SortOrder
                // equals the list index afterwards.
                int numSorted = sortedList.Count;
                for (int i = 0; i < numSorted; i++)
                {
                    if (list[i].SortOrder != i)
                        list[i].SortOrder = i;
                }


                logger.Log(TraceLevel.Verbose, "SortProfiles sorted:");
                logger.Log(TraceLevel.Verbose, Print(list));
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }
            
            /// <summary>
            /// Returns one line per profile, each prefixed with "* ". An element that is not a
            /// MobileCoreProfile makes the cast yield null and throw. That exception, like any
            /// other here, is returned as "Error: " text instead of thrown, so logging does not
            /// abort the sort.
            /// </summary>
            string Print(List<IMobileCoreProfile> list)
            {
                StringBuilder sb = new StringBuilder(800);
                try
                {
                    foreach (IMobileCoreProfile item in list)
                    {
                        MobileCoreProfile profile = item as MobileCoreProfile;
                        sb.Append("* ").AppendLine(profile.Print());
                    }

                    return sb.ToString();
                }
                catch (Exception ex)
                {
                    return "Error: " + ex.ToString();
                }
            }
        #endregion
        #region private methods



        /// <summary>
        /// Called under sortLock by GetProfileList. Collects the profiles for the current operator,
        /// then, for Cellular3G only, adds those of each SIM home operator that differs from it.
        /// Returns null on any exception.
        /// </summary>
        private IList<IMobileCoreProfile> GetUnlockedProfileList(RankModuleType rankType)
        {
            using (Tracer tracer = new Tracer(rankType))
            {
                try
                {
                    AccountType account = GetAccountFromRankType(rankType);
                    AccountType customAccount = AccountType.Custom;
                    // Wlan pairs WebSession with CustomWebSession; every other type uses Custom as
                    // the custom account.
                    if (account == AccountType.WebSession)
                        customAccount = AccountType.CustomWebSession;

                    logger.Log(TraceLevel.Verbose, MisaliaSettings.Profile.ConnectionData.Print());

                    List<IMobileCoreProfile> coreProfiles = new List<IMobileCoreProfile>();

                    OPCO opco = OpcoSettings.Profile;
                    BuildCoreListForOpco(account, customAccount, ref coreProfiles, opco);

                    // only for DataProfile we have to look for CP's to other MNOs
                    // therefore walk thru all SIM entries and add the profiles for all 
                    // for the real opcos

                    ReadOnlyCollection<SimCard> homeOpIds = MisaliaSettings.Profile.Sims.ReadHomeOpIds();

                    // A SIM is skipped when its home operator is empty or equals the current one
                    // (already added above), when its settings cannot be read or are missing, or
                    // when the read settings carry a different PLMN.
                    if (rankType == RankModuleType.Cellular3G && homeOpIds != null && homeOpIds.Count > 0)
                    {
                        foreach (SimCard simCard in homeOpIds)
                        {
                            OPCO simOpco = opco;
                            if (!string.IsNullOrEmpty(simCard.HomeOpId) && simCard.HomeOpId != opco.OpcoData.PLMN)
                            {
                                tracer.WriteTraceLine("---> get Profiles for SIM {0}", simCard.ToString());
                                try
                                {
                                    simOpco = OpcoSettings.ReadOpCo(simCard.HomeOpId);
                                }
                                catch (Exception e)
                                {
                                    tracer.WriteErrorLine("ReadOpcoSettingsFromXML for " + simCard.HomeOpId + " : " + e);
                                    continue;
                                }
                                if (simOpco == null)
                                {
                                    tracer.WriteErrorLine(simCard.HomeOpId + " not found!");
                                    continue;
                                }
                                tracer.WriteTraceLine("Sim.HomeOpId:" + simCard.HomeOpId + " = Opcosettings:" + simOpco.OpcoData);
                                if (simCard.HomeOpId != simOpco.OpcoData.PLMN)
                                {
                                    tracer.WriteErrorLine("Inconsistent: Sim.HomeOpId:" + simCard.HomeOpId + " and Opcosettings:" + simOpco.OpcoData.PLMN);
                                    continue;
                                }
                                // Appends that operator's profiles and resorts the whole list, so
                                // all operators share one SortOrder numbering.
                                BuildCoreListForOpco(account, customAccount, ref coreProfiles, simOpco);
                            }
                            //else leave it as it is
                        }
                    }
                    logger.Log(TraceLevel.Info, "MobileProfiles for {0}: count {1}", rankType, coreProfiles.Count.ToString());
                    // Builds a format string with one placeholder per profile, so two profiles
                    // give {0} and {1}, each followed by a newline, and each profile's text lands
                    // on its own line.
                    string fmt = string.Empty;
                    for (int i = 0; i < coreProfiles.Count; i++)
                        fmt += "{" + i + "}" + System.Environment.NewLine;
                    logger.Log(TraceLevel.Verbose, fmt, coreProfiles.ToArray());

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
        /// Cellular3G maps to the normalized account from the settings, Wlan to WebSession and any
        /// other type to None.
        /// </summary>
        private static AccountType GetAccountFromRankType(RankModuleType rankType)
        {
            AccountType account = AccountType.None;

            if (rankType == RankModuleType.Cellular3G)
            {
                account = MisaliaSettings.GetNormalizedAccountType();
            }
            else if (rankType == RankModuleType.Wlan) // WebSession or VcWiFi
            {
                account = AccountType.WebSession;
            }

            return account;
        }

        /// <summary>
        /// Appends to coreProfiles the profiles stored for this operator's PLMN: custom-account
        /// entries first, then normal-account ones. The operator default for the normal account is
        /// added too when it is not yet wrapped. Existing entries are kept and the whole list is
        /// resorted; ref is needed because SortProfiles hands back a new list.
        /// </summary>
        private void BuildCoreListForOpco(AccountType account, AccountType customAccount, ref List<IMobileCoreProfile> coreProfiles, OPCO opco)
        {
            List<ConnectionPreference> cpList = MisaliaSettings.Profile.ConnectionData.ConnectionSettingsList;
          
            List<ConnectionPreference> sourceProfiles = new List<ConnectionPreference>();

            string partnerName = opco.OpcoData.PartnerName;
            string plmn = opco.OpcoData.PLMN;
            SelectFromConnectionPreferences(cpList, sourceProfiles, customAccount, plmn);
            int numCustom = sourceProfiles.Count;
            logger.Log(TraceLevel.Verbose, "{0} Profiles for {1} found {2}", customAccount, plmn, numCustom);

            // SelectFromConnectionPreferences appends, so sourceProfiles now holds both groups,
            // and the count difference gives the number of normal-account entries.
            SelectFromConnectionPreferences(cpList, sourceProfiles, account, plmn);
            logger.Log(TraceLevel.Verbose, "{0} Profiles for {1} found {2}", account, plmn, sourceProfiles.Count - numCustom);

            if (sourceProfiles.Count > 0)
                coreProfiles.AddRange(CreateProfileList(sourceProfiles, partnerName));

            // any default with CommonSystemAccount?
            ConnectionPreference currentProfile = ProfilesData.GetOpcoDefaultConnectionPreference(account, opco);
            // The operator default goes after the active profiles when the list does not already
            // wrap it.
            if (currentProfile != null)
                SetAtPlace(currentProfile, coreProfiles, partnerName);

            SortProfiles(ref coreProfiles);
        }


        /// <summary>
        /// Builds a ConnectionPreference from the device's APN, credentials, DNS servers, security
        /// and IP address; missing addresses become empty strings. The first entry with the same
        /// Name is removed, and the new profile goes to index 0 with SortOrder 0, so the following
        /// sort keeps it first.
        /// </summary>
        private void InsertCurrentDeviceProfile(List<IMobileCoreProfile> coreProfiles, IL1MobileProfile deviceProfile, string partnerName, string plmn, AccountType account)
        {

            ConnectionPreference cp = new ConnectionPreference(plmn, account, deviceProfile.Apn, deviceProfile.User, deviceProfile.Password,
                IpAddressString(deviceProfile.Dns1), IpAddressString(deviceProfile.Dns2), string.Empty, string.Empty);

            SetDeviceSecurityIntoCp(deviceProfile.Security, cp);
            cp.IpAddress = IpAddressString(deviceProfile.IpAddress);

            MobileCoreProfile coreProfile = new MobileCoreProfile(partnerName, cp);
            coreProfile.SortOrder = 0;
            int num = coreProfiles.Count;
            for (int i = 0; i < num; ++i)
            {
                if (coreProfiles[i].Name == coreProfile.Name)
                {
                    coreProfiles.RemoveAt(i);
                    break;
                }
            }
            coreProfiles.Insert(0, coreProfile);
        }

        /// <summary>
        /// Finds the first core profile that matches the device profile field by field, and found
        /// reports whether one exists. The match always gets SortOrder 0. The result is true only
        /// when the match had to move from a later index to the front, because only then does the
        /// list order change.
        /// </summary>
        private bool CheckForSortInCurrentDeviceProfile(List<IMobileCoreProfile> coreProfiles, IL1MobileProfile deviceProfile, out bool found)
        {
            bool doSort = false;
            found = false;

            int num = 0;
            for (num = 0; num < coreProfiles.Count; ++num)
            {
                bool equals = AreEqual(coreProfiles[num], deviceProfile);
                if (equals)
                {
                    // sync core profile with device 
                    // even if index is 0, because sort order could be wrong
                    coreProfiles[num].SortOrder = 0;
                    found = true;
                    break;
                }
            }
            if (found && num > 0)
            {

                IMobileCoreProfile move = coreProfiles[num];
                coreProfiles.RemoveAt(num);
                coreProfiles.Insert(0, move);
                doSort = true;
            }
            return doSort;
        }

        /// <summary>
        /// Compares APN, user, password, both DNS servers, IP address, WINS and security. Device
        /// addresses go through IpAddressString, so a null device address equals an empty core
        /// field.
        /// </summary>
        private bool AreEqual(IMobileCoreProfile coreProfile, IL1MobileProfile deviceProfile)
        {
            bool equals = deviceProfile.Apn == coreProfile.Apn
                && deviceProfile.User == coreProfile.User
                && deviceProfile.Password == coreProfile.Password
                && IpAddressString(deviceProfile.Dns1) == coreProfile.PrimaryDns
                && IpAddressString(deviceProfile.Dns2) == coreProfile.SecondaryDns
                && IpAddressString(deviceProfile.IpAddress) == coreProfile.IpAddress
                && IpAddressString(deviceProfile.Wins) == coreProfile.PrimaryWins
                && ConvertDeviceSecurity2CpSecurity(deviceProfile.Security).Equals(coreProfile.Security);

            return equals;
        }

        /// <summary>
        /// Gives text only for IPv4 and IPv6 addresses; null and any other family give an empty
        /// string.
        /// </summary>
        private string IpAddressString(System.Net.IPAddress ipaddress)
        {
            string ipString = string.Empty;
            if (ipaddress == null)
                return ipString;
            if (ipaddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                ipString = ipaddress.ToString();
            if (ipaddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                ipString = ipaddress.ToString();

            return ipString;
        }

        /// <summary>
        /// Leaves cp.Security as the constructor set it when no mapped flag is set on the device.
        /// </summary>
        private void SetDeviceSecurityIntoCp(L1ProfileSecurity l1ProfileSecurity, ConnectionPreference cp)
        {
            Security cpSecurity = ConvertDeviceSecurity2CpSecurity(l1ProfileSecurity);
            if (cpSecurity != Security.None)
                cp.Security = cpSecurity;
        }

        /// <summary>
        /// Copies the five flags that have a counterpart, one by one, and drops any other device
        /// flag. E.g. PAPSpecified plus CHAPSpecified on the device gives PAPSpecified |
        /// CHAPSpecified.
        /// </summary>
        private Security ConvertDeviceSecurity2CpSecurity(L1ProfileSecurity l1ProfileSecurity)
        {
            Security cpSecurity = Security.None;
            if ((l1ProfileSecurity & L1ProfileSecurity.PAPSpecified) != 0)
                cpSecurity |= Security.PAPSpecified;

            if ((l1ProfileSecurity & L1ProfileSecurity.CHAPSpecified) != 0)
                cpSecurity |= Security.CHAPSpecified;

            if ((l1ProfileSecurity & L1ProfileSecurity.MSCHAP) != 0)
                cpSecurity |= Security.MSCHAP;

            if ((l1ProfileSecurity & L1ProfileSecurity.StaticPassword) != 0)
                cpSecurity |= Security.StaticPassword;

            if ((l1ProfileSecurity & L1ProfileSecurity.MSCHAPv2) != 0)
                cpSecurity |= Security.MSCHAPv2;

            return cpSecurity;
        }



        /// <summary>
        /// Appends each non-null entry whose Account and HomeOpId both equal the given values,
        /// keeping source order, and never clears toList first.
        /// </summary>
        private void SelectFromConnectionPreferences(IEnumerable<ConnectionPreference> fromList, List<ConnectionPreference> toList,
            AccountType account, string plmn)
        {
            foreach (ConnectionPreference cp in fromList)
            {
                if (cp == null)
                    continue;
                if (cp.Account == account && cp.HomeOpId == plmn)
                {
                    logger.Log(TraceLevel.Verbose, "SelectFromConnectionPreferences: {0}", cp);
                    toList.Add(cp);
                }
            }
        }


        /// <summary>
        /// current should not be first in list 
        /// However - it could be there, if it was become current by core and not by device.
        /// 
        /// </summary>
        private void SetAtPlace(ConnectionPreference curr, List<IMobileCoreProfile> mpList, string partnerName)
        {
            bool found = false;
            try
            {
                // Ends as one past the SortOrder of the last active profile seen before a match,
                // where Profile is compared with curr using ==. E.g. SortOrders 0,1,2 with the
                // first two active give index 2.
                int iniSortOrder = 0; // the index after the list's active ones
                foreach (IMobileCoreProfile mp in mpList)
                {
                    MobileCoreProfile mc = mp as MobileCoreProfile;
                    if (mc != null && mc.Profile == curr)
                    {
                        found = true;
                        break;
                    }
                    if (mp.IsActive)
                        iniSortOrder = mp.SortOrder + 1;
                }

                if (found == false)
                {
                    IMobileCoreProfile mp = new MobileCoreProfile(partnerName, curr);
                    // SortOrder values are not bounded by the list length, so the index is clamped
                    // to Count to keep Insert in range.
                    if (iniSortOrder > mpList.Count)
                        iniSortOrder = mpList.Count;
                    logger.Log(TraceLevel.Info, "SetCurrentAtPlace {0}", curr);
                    mpList.Insert(iniSortOrder, mp);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "SetCurrentAtPlace");
            }
        }

        #region Library

        /// <summary>
        /// Create a list of Profiles
        /// </summary>
        /// <param name="sourceProfiles"></param>
        /// <returns></returns>
        private List<IMobileCoreProfile> CreateProfileList(IList<ConnectionPreference> sourceProfiles, string partnerName)
        {
            // Wraps each preference with the partner name in source order. On an exception it logs
            // and returns null.
            try
            {
                logger.Log(TraceLevel.Verbose, "CreateProfileList for {0} Count:{1}", partnerName, sourceProfiles.Count.ToString());
                List<IMobileCoreProfile> mpList = new List<IMobileCoreProfile>(sourceProfiles.Count);
                foreach (ConnectionPreference cp in sourceProfiles)
                {
                    mpList.Add(new MobileCoreProfile(partnerName, cp));
                }
                return mpList;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
                return null;
            }
        }

        #endregion

        #endregion
    }
}
