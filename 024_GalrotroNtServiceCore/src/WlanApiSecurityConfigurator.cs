/*
 * Makes sure the WLAN API's security settings grant the built-in Users group a specific
 * access-allowed entry, doing the work on a background thread. It calls
 * BaseConfigurator.ConfigureWlanApi(true), reads the settings as an SDDL string plus an integer
 * used as the required access mask, copies the DACL entry by entry and searches it for a matching
 * Users entry. If a match exists and every entry before it is a qualified AccessAllowed entry,
 * nothing changes. Otherwise the match, if any, is removed, a new entry is inserted at index 0 and
 * the updated SDDL is written back. ConfigureWlanApi(false) runs afterwards, and any exception is
 * logged.
 */
namespace Galrotro.NtService.Core
{
    using System;
    using System.Diagnostics;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Threading;
    using System.ServiceProcess;

    using Galrotro.Base.Contracts;
    using Galrotro.Base.Factory;
    using Galrotro.LogEngine;
    
    internal class WlanApiSecurityConfigurator
    {
        #region Private Instance Fields
        private readonly Logger logger;
        /// <summary>
        /// Wrapper used to read and write the settings, supplied by the constructor.
        /// </summary>
        private readonly IWin32WlanapiDll wlanApi;
        #endregion

        #region Internal Instance Methods
        /// <summary>
        /// Returns at once; the work runs on a background thread, which does not keep the process
        /// alive when the service exits.
        /// </summary>
        internal void ConfigureSecurity()
        {
            Thread st_SecurityConfiguratorThread = new Thread(new ThreadStart(this.ConfiguringSecurity));
            st_SecurityConfiguratorThread.IsBackground = true;
            st_SecurityConfiguratorThread.Name = "SECURITY";
            st_SecurityConfiguratorThread.Start();
        }
        #endregion

        #region Private Instance Methods
        private void ConfiguringSecurity()
        {
            try
            {
                bool st_Result = BaseConfigurator.ConfigureWlanApi(true);
                // When enabling fails, the method returns here, before any read and before the
                // final ConfigureWlanApi(false).
                if (!st_Result)
                {
                    this.logger.Log(TraceLevel.Warning, "{0}: failure", "ConfiguringSecurity");
                    return;
                }

                string st_CurrentConnectionSecuritySddl;
                int st_CurrentConnectionNotificiationSource;
                bool st_GetSecurityResult = this.wlanApi.CliWlanGetSecuritySettings(out st_CurrentConnectionSecuritySddl, out st_CurrentConnectionNotificiationSource);
                // If the read fails, nothing is changed and ConfigureWlanApi(false) still runs.
                if (st_GetSecurityResult)
                {
                    this.logger.Log(TraceLevel.Info, "{0}: old settings are {1}", "ConfiguringSecurity", st_CurrentConnectionSecuritySddl);

                    // Parsing an invalid SDDL string throws, and the outer catch logs the
                    // exception.
                    RawSecurityDescriptor st_CurrentSecurityDescriptor = new RawSecurityDescriptor(st_CurrentConnectionSecuritySddl);
                    RawAcl st_CurrentDiscretionaryAcl = st_CurrentSecurityDescriptor.DiscretionaryAcl;

                    byte st_NewAclRevision;
                    int st_NewAclCapacity;
                    // A missing DACL becomes an empty new ACL at the default revision, so the loop
                    // below is skipped and the new entry is simply added.
                    if (st_CurrentDiscretionaryAcl == null)
                    {
                        st_NewAclRevision = GenericSecurityDescriptor.Revision;
                        st_NewAclCapacity = 0;
                    }
                    else
                    {
                        st_NewAclRevision = st_CurrentDiscretionaryAcl.Revision;
                        st_NewAclCapacity = st_CurrentDiscretionaryAcl.Count;
                    }
                    RawAcl st_NewDiscretionaryAcl = new RawAcl(st_NewAclRevision, st_NewAclCapacity);
                    
                    AceQualifier st_NewAceQualifier = AceQualifier.AccessAllowed;
                    AceFlags st_NewAceFlags = AceFlags.None;
                    // The second value returned by the read is used unchanged as the access mask
                    // the Users entry must grant.
                    int st_NewAccessMask = st_CurrentConnectionNotificiationSource;

                    // The built-in Users group; no domain SID is needed for a builtin account.
                    SecurityIdentifier st_SecurityIdentifierForNetworkUsers = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);

                    bool st_CurrentConnectionSecurityAllowsNetworkUsersToReceiveAceMedia = false;
                    int st_CurrentConnectionSecurityIndexOfAceMediaForNetworkUsers = -1;
                    bool st_CurrentConnectionSecurityAllowsNetworkUsersToReceiveAnyNotification = false;
                    if (st_NewAclCapacity > 0)
                    {
                        for (int st_NewIndex = 0; st_NewIndex < st_NewAclCapacity; ++st_NewIndex)
                        {
                            GenericAce st_NewAce = st_CurrentDiscretionaryAcl[st_NewIndex];

                            // Every existing entry is copied in its original position, whether or
                            // not it matches.
                            st_NewDiscretionaryAcl.InsertAce(st_NewIndex, st_NewAce);

                            // Checks stop once a matching entry has been found, so entries after
                            // it are copied but never tested.
                            if (!st_CurrentConnectionSecurityAllowsNetworkUsersToReceiveAceMedia)
                            {
                                QualifiedAce st_QualifiedAce = st_NewAce as QualifiedAce;
                                if (st_QualifiedAce == null)
                                {
                                    // A non-qualified or non-AccessAllowed entry before the match
                                    // forces a rewrite, even when a match appears later.
                                    st_CurrentConnectionSecurityAllowsNetworkUsersToReceiveAnyNotification = true;
                                    continue;
                                }

                                AceQualifier st_AceQualifier = st_QualifiedAce.AceQualifier;
                                if (st_AceQualifier != st_NewAceQualifier)
                                {
                                    st_CurrentConnectionSecurityAllowsNetworkUsersToReceiveAnyNotification = true;
                                    continue;
                                }

                                AceFlags st_AceFlags = st_QualifiedAce.AceFlags;
                                if (st_AceFlags == st_NewAceFlags)
                                {
                                    int st_AccessMask = st_QualifiedAce.AccessMask;
                                    // The existing mask must contain every required bit: a mask of
                                    // 0x7 satisfies a required 0x3, since 0x7 AND 0x3 equals 0x3,
                                    // while 0x1 does not.
                                    bool st_AccessMaskSatisfies = (st_AccessMask & st_NewAccessMask) == st_NewAccessMask;
                                    if (st_AccessMaskSatisfies)
                                    {
                                        SecurityIdentifier st_SecurityIdentifier = st_QualifiedAce.SecurityIdentifier;
                                        bool st_SecurityIdentifierSatisfies = (st_SecurityIdentifier != null) && (st_SecurityIdentifier.CompareTo(st_SecurityIdentifierForNetworkUsers) == 0);
                                        if (st_SecurityIdentifierSatisfies)
                                        {
                                            st_CurrentConnectionSecurityAllowsNetworkUsersToReceiveAceMedia = true;
                                            st_CurrentConnectionSecurityIndexOfAceMediaForNetworkUsers = st_NewIndex;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // An ACL holding only a matching Users entry is left as it is. If a deny entry
                    // precedes a matching Users entry, that entry moves to index 0. An ACL with no
                    // Users entry gets a new one at index 0, ahead of the rest.
                    if (st_CurrentConnectionSecurityAllowsNetworkUsersToReceiveAceMedia && (!st_CurrentConnectionSecurityAllowsNetworkUsersToReceiveAnyNotification))
                    {
                        this.logger.Log(TraceLevel.Info, "{0}: new settings are {1}", "ConfiguringSecurity", st_CurrentConnectionSecuritySddl);
                    }
                    else
                    {
                        if (st_CurrentConnectionSecurityAllowsNetworkUsersToReceiveAceMedia)
                        {
                            this.logger.Log(TraceLevel.Info, "{0}: removing ACE at index {1}", "ConfiguringSecurity", st_CurrentConnectionSecurityIndexOfAceMediaForNetworkUsers.ToString());
                            // Removed before the insert, so the stored index still points at the
                            // matching entry.
                            st_NewDiscretionaryAcl.RemoveAce(st_CurrentConnectionSecurityIndexOfAceMediaForNetworkUsers);
                        }

                        this.logger.Log(TraceLevel.Info, "{0}: adding ACE at index 0", "ConfiguringSecurity");
                        CommonAce st_NewCommonAce = new CommonAce(st_NewAceFlags, st_NewAceQualifier, st_NewAccessMask, st_SecurityIdentifierForNetworkUsers, false, null);
                        st_NewDiscretionaryAcl.InsertAce(0, st_NewCommonAce);

                        // GetSddlForm with All writes the owner, the group and both ACLs, so only
                        // the DACL differs from what was read.
                        st_CurrentSecurityDescriptor.DiscretionaryAcl = st_NewDiscretionaryAcl;
                        string st_NewConnectionSecurityDescriptorDefinitionLanguage = st_CurrentSecurityDescriptor.GetSddlForm(AccessControlSections.All);
                        this.logger.Log(TraceLevel.Info, "{0}: new settings ({1}) are being set", "ConfiguringSecurity", st_NewConnectionSecurityDescriptorDefinitionLanguage);
                        
                        // The result is only logged; no retry follows.
                        bool st_NewResult = this.wlanApi.CliWlanSetSecuritySettings(st_NewConnectionSecurityDescriptorDefinitionLanguage);
                        this.logger.Log(TraceLevel.Info, "{0}: the result of setting is {1}", "ConfiguringSecurity", st_NewResult.ToString());
                    }
                }

                BaseConfigurator.ConfigureWlanApi(false);
            }
            catch (Exception exception)
            {
                this.logger.Log(TraceLevel.Error, exception);
            }
        }
        #endregion

        #region Internal Instance Constructors
        /// <summary>
        /// Takes the WLAN API wrapper from the caller; nothing runs until ConfigureSecurity is
        /// called.
        /// </summary>
        internal WlanApiSecurityConfigurator(IWin32WlanapiDll wlanApi)
        { 
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.NtService, "SECURITYCONFIGURATOR");
            this.wlanApi = wlanApi;
        }
        #endregion
    }
}
