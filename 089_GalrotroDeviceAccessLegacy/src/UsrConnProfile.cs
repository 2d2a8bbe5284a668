/*
 * Turns the stored connection preference and dial number into a WAN user connection profile and
 * writes it to the MWan layer. CacheDataStoreValues snapshots both values and reports whether they
 * differ from the last snapshot. IsDirty uses that to say whether a write is needed, and
 * SetFromDataStore performs the write. The write reads the device's current profile, applies
 * either RAS entry settings or plain address fields with a chosen security set, fills the dial
 * number, access point name and credentials, and sends the profile back.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.LegacyWrapper;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.SettingsManager;

namespace Galrotro.DeviceAccess.Legacy
{
	internal class UsrConnProfile
	{
		/// <summary>
		/// Cleared only by a successful SetFromDataStore; once true it stays true without
		/// re-reading the store.
		/// </summary>
		private bool isDirty;

		/// <summary>
		/// Last connection preference read from the store; null until the first read or while the
		/// store has none.
		/// </summary>
		private ConnectionPreference cachedProfile;

		private string cachedDialNumber;

		private static MWan MWan
		{
			get
			{
				return ObraTo.MWan;
			}
		}

		private static Logger LG
		{
			get
			{
				return ObraTo.logger;
			}
		}

		/// <summary>
		/// Two nulls count as identical and a single null as different; otherwise each listed field
		/// must compare equal with ==.
		/// </summary>
		private static bool HaveIdenticalUsrConnProfile(ConnectionPreference pf1, ConnectionPreference pf2)
		{
			bool flag;
			if ((pf1 != null) != (pf2 != null))
			{
				flag = false;
			}
			else if (pf1 == null)
			{
				flag = true;
			}
			else
			{
				flag = (pf1.ApnName != pf2.ApnName ? false : pf1.InteractivePass == pf2.InteractivePass && pf1.InteractiveUser == pf2.InteractiveUser && pf1.IpAddress == pf2.IpAddress && pf1.Pass == pf2.Pass && pf1.PrimaryDNS == pf2.PrimaryDNS && pf1.PrimaryWINS == pf2.PrimaryWINS && pf1.RequestAuthentDetails == pf2.RequestAuthentDetails && pf1.SecondaryDNS == pf2.SecondaryDNS && pf1.SecondaryWINS == pf2.SecondaryWINS && pf1.Security == pf2.Security && pf1.UseAuthentication == pf2.UseAuthentication && pf1.UseManualDNS == pf2.UseManualDNS && pf1.UseManualIpAddress == pf2.UseManualIpAddress && pf1.UseManualWINS == pf2.UseManualWINS && pf1.User == pf2.User);
			}
			return flag;
		}

		private bool CacheDataStoreValues()
		{
			bool changed = false;
			using (Tracer tracer = new Tracer())
			{
				string dialNumber = OpcoSettings.Profile.Misc.DialNumber;
				// A null store value matches a null cache, so a missing dial number does not
				// count as a change.
				if (dialNumber != this.cachedDialNumber)
				{
					changed = true;
					this.cachedDialNumber = (dialNumber != null ? string.Copy(dialNumber) : null);
				}
				ConnectionPreference current = ProfilesData.Current;
				// A null cache always counts as changed, so while the store has no profile every
				// call reports a change: current null and cache null give changed true, and the
				// cache stays null.
				if (this.cachedProfile == null || !UsrConnProfile.HaveIdenticalUsrConnProfile(current, this.cachedProfile))
				{
					changed = true;
					this.cachedProfile = (current != null ? current.ReadCloned() : null);
				}
			}
			LG.Log(TraceLevel.Verbose, "CacheDataStoreValues: returns {0}, cachedProfile={1}", new object[] { changed.ToString(), this.cachedProfile });
			return changed;
		}

		internal Boolean IsDirty
		{
			get
			{
				// Only a clean profile re-reads the store, and the refresh result becomes the new
				// flag.
				if (!this.isDirty)
				{
					this.isDirty = this.CacheDataStoreValues();
				}
				return this.isDirty;
			}
		}
		
		private static IPAddress ParseIpAddress(string ipAddress)
		{
			IPAddress pAddress;
			if (!string.IsNullOrEmpty(ipAddress) && IPAddress.TryParse(ipAddress, out pAddress))
			{
				return pAddress;
			}
			return new IPAddress(0L);
		}

		/// <summary>
		/// Copies the cached preference's addressing and authentication choices into the device's
		/// RAS entry, and returns false if any step throws. The options are built in a local value
		/// and written once near the end. A failure before that point leaves ras.Options as it was
		/// read, while any address fields already assigned keep their new values.
		/// </summary>
		private bool SetRasEntry(MWanRasEntry ras)
		{
			bool flag;
			using (Tracer tracer = new Tracer())
			{
				// Progress marker updated after each step and logged with any exception to show
				// how far the method got.
				int num = 0;
				try
				{
					Security securities = this.cachedProfile.Security;
					num = 1;
					RasEntryOptions options = ras.Options;
					num = 2;
					IPAddress pAddress = new IPAddress(0L);
					num = 7;
					// Fixed for every profile: idle disconnect off, remote default gateway on, and
					// specific name servers cleared until manual DNS or WINS turns them back on.
					ras.IdleDisconnectSeconds = RasEntryIDS.Disabled;
					num = 8;
					options = options | RasEntryOptions.F_RemoteDefaultGateway;
					num = 9;
					options = options & ~RasEntryOptions.F_SpecificNameServers;
					num = 10;
					// Without manual DNS both DNS addresses are zeroed; with it each text address
					// is parsed, and a bad one becomes 0.0.0.0.
					if (!this.cachedProfile.UseManualDNS)
					{
						num = 15;
						ras.IpAddrDns = pAddress;
						num = 16;
						ras.IpAddrDnsAlt = pAddress;
						num = 17;
					}
					else
					{
						num = 11;
						options = options | RasEntryOptions.F_SpecificNameServers;
						num = 12;
						ras.IpAddrDns = UsrConnProfile.ParseIpAddress(this.cachedProfile.PrimaryDNS);
						num = 13;
						ras.IpAddrDnsAlt = UsrConnProfile.ParseIpAddress(this.cachedProfile.SecondaryDNS);
						num = 14;
					}
					if (!this.cachedProfile.UseManualWINS)
					{
						num = 22;
						ras.IpAddrWins = pAddress;
						num = 23;
						ras.IpAddrWinsAlt = pAddress;
						num = 24;
					}
					else
					{
						num = 18;
						options = options | RasEntryOptions.F_SpecificNameServers;
						num = 19;
						ras.IpAddrWins = UsrConnProfile.ParseIpAddress(this.cachedProfile.PrimaryWINS);
						num = 20;
						ras.IpAddrWinsAlt = UsrConnProfile.ParseIpAddress(this.cachedProfile.SecondaryWINS);
						num = 21;
					}
					if (!this.cachedProfile.UseManualIpAddress)
					{
						num = 28;
						options = options & ~RasEntryOptions.F_SpecificIpAddr;
						num = 29;
						ras.IpAddr = pAddress;
						num = 30;
					}
					else
					{
						num = 25;
						options = options | RasEntryOptions.F_SpecificIpAddr;
						num = 26;
						ras.IpAddr = UsrConnProfile.ParseIpAddress(this.cachedProfile.IpAddress);
						num = 27;
					}
					// All credential and authentication-requirement flags are cleared first, so
					// only the cached Security bits decide which ones are set below.
					options = options & ~RasEntryOptions.F_UseLogonCredentials & ~RasEntryOptions.F_RequirePAP & ~RasEntryOptions.F_RequireSPAP & ~RasEntryOptions.F_RequireCHAP & ~RasEntryOptions.F_RequireMsCHAP & ~RasEntryOptions.F_RequireMsCHAP2 & ~RasEntryOptions.F_RequireW95MSCHAP;
					num = 31;
					if ((securities & Security.DisablePrefEncrypt) != Security.NotDefined)
					{
						options = options | RasEntryOptions.F_UseLogonCredentials;
					}
					num = 32;
					if ((securities & Security.PAP) != Security.NotDefined)
					{
						options = options | RasEntryOptions.F_RequirePAP;
					}
					num = 33;
					if ((securities & Security.CHAP) != Security.NotDefined)
					{
						options = options | RasEntryOptions.F_RequireSPAP;
					}
					num = 34;
					if ((securities & Security.MSChap1) != Security.NotDefined)
					{
						options = options | RasEntryOptions.F_RequireCHAP;
					}
					num = 35;
					if ((securities & Security.MSChap2) != Security.NotDefined)
					{
						options = options | RasEntryOptions.F_RequireMsCHAP;
					}
					num = 36;
					if ((securities & Security.Securet) != Security.NotDefined)
					{
						options = options | RasEntryOptions.F_RequireMsCHAP2;
					}
					num = 37;
					if ((securities & Security.RequireEncrypt) != Security.NotDefined)
					{
						options = options | RasEntryOptions.F_RequireW95MSCHAP;
					}
					num = 38;
					options = options & ~RasEntryOptions.F_RequireEncryptedPw & ~RasEntryOptions.F_RequireMsEncryptedPw;
					num = 39;
					// Example: Security holding only MSChap2 sets F_RequireMsCHAP. With no PAP
					// this adds F_RequireEncryptedPw, and with no PAP, SPAP or CHAP it also adds
					// F_RequireMsEncryptedPw.
					if (((options & RasEntryOptions.F_RequirePAP) == 0) && ((options & (RasEntryOptions.F_RequireSPAP | RasEntryOptions.F_RequireCHAP | RasEntryOptions.F_RequireMsCHAP | RasEntryOptions.F_RequireMsCHAP2)) != 0))
					{
						num = 40;
						options = options | RasEntryOptions.F_RequireEncryptedPw;
						num = 41;
					}
					if (((options & (RasEntryOptions.F_RequirePAP | RasEntryOptions.F_RequireSPAP | RasEntryOptions.F_RequireCHAP)) == 0) && ((options & (RasEntryOptions.F_RequireMsCHAP | RasEntryOptions.F_RequireMsCHAP2)) != 0))
					{
						num = 42;
						options = options | RasEntryOptions.F_RequireMsEncryptedPw;
						num = 43;
					}
					// F_RequireW95MSCHAP is kept only alongside F_RequireMsCHAP, and
					// F_UseLogonCredentials only alongside F_RequireMsCHAP or F_RequireMsCHAP2.
					if ((options & RasEntryOptions.F_RequireMsCHAP) == 0)
					{
						options = options & ~RasEntryOptions.F_RequireW95MSCHAP;
					}
					num = 44;
					if ((options & (RasEntryOptions.F_RequireMsCHAP | RasEntryOptions.F_RequireMsCHAP2)) == 0)
					{
						options = options & ~RasEntryOptions.F_UseLogonCredentials;
					}
					num = 45;
					options = options & ~RasEntryOptions.F_IpHeaderCompression & ~RasEntryOptions.F_Custom;
					num = 46;
					ras.Options = options;
					num = 47;
					MWanRasEntry mWanRasEntry = ras;
					// Options2 only gains flags here; bits already set on the entry are kept.
					mWanRasEntry.Options2 = mWanRasEntry.Options2 | RasEntryOptions2.F_DontNegotiateMultilink | RasEntryOptions2.F_DontUseRasCredentials | RasEntryOptions2.F_Internet;
					num = 48;
					ras.DnsSuffix = string.Empty;
					num = 49;
					flag = true;
				}
				catch (Exception exception)
				{
					ObraTo.logger.Log(TraceLevel.Error, exception, "SetRasEntry");
					ObraTo.logger.Log(TraceLevel.Info, "HowFarDidIGet={0}", new object[] { num.ToString() });
					flag = false;
				}
			}
			return flag;
		}

		/// <summary>
		/// Turns the cached Security bits into the method set sent to the device, limited by the
		/// supported mask the device reports.
		/// </summary>
		private WanProfileSecurity DetermineSecurity(WanProfileSecurity supported)
		{
			Security continued = this.cachedProfile.Security;
			WanProfileSecurity newValue = 0;
			// An unknown supported mask is treated as all five methods, and because that mask
			// lacks SingleOnly, the multi-method branch is used.
			if (supported == 0)
			{
				LG.Log(TraceLevel.Warning, "DetermineSecurity: SecuritySupported is Unknown, asume all could be set");
				supported = WanProfileSecurity.PAP | WanProfileSecurity.CHAP | WanProfileSecurity.MSChap1 | WanProfileSecurity.MSChap2 | WanProfileSecurity.EAP;
			}
			// Without SingleOnly each selected method is translated, with Securet mapping to EAP,
			// and the result is then masked by what the device supports.
			if ((supported & WanProfileSecurity.SingleOnly) == 0)
			{
				if ((continued & Security.CHAP) != Security.NotDefined)
				{
					newValue = newValue | WanProfileSecurity.CHAP;
				}
				if ((continued & Security.MSChap1) != Security.NotDefined)
				{
					newValue = newValue | WanProfileSecurity.MSChap1;
				}
				if ((continued & Security.MSChap2) != Security.NotDefined)
				{
					newValue = newValue | WanProfileSecurity.MSChap2;
				}
				if ((continued & Security.PAP) != Security.NotDefined)
				{
					newValue = newValue | WanProfileSecurity.PAP;
				}
				if ((continued & Security.Securet) != Security.NotDefined)
				{
					newValue = newValue | WanProfileSecurity.EAP;
				}
				newValue = newValue & supported;
			}
			else
			{
				// With SingleOnly at most one method is picked, in the order EAP, MSChap2,
				// MSChap1, CHAP, PAP. For example, Security holding MSChap2 and PAP with both
				// supported gives MSChap2, and no match leaves 0.
				if ((continued & Security.Securet) != Security.NotDefined && (supported & WanProfileSecurity.EAP) != 0)
				{
					newValue = WanProfileSecurity.EAP;
				}
				else if ((continued & Security.MSChap2) != Security.NotDefined && (supported & WanProfileSecurity.MSChap2) != 0)
				{
					newValue = WanProfileSecurity.MSChap2;
				}
				else if ((continued & Security.MSChap1) != Security.NotDefined && (supported & WanProfileSecurity.MSChap1) != 0)
				{
					newValue = WanProfileSecurity.MSChap1;
				}
				else if ((continued & Security.CHAP) != Security.NotDefined && (supported & WanProfileSecurity.CHAP) != 0)
				{
					newValue = WanProfileSecurity.CHAP;
				}
				else if ((continued & Security.PAP) != Security.NotDefined && (supported & WanProfileSecurity.PAP) != 0)
				{
					newValue = WanProfileSecurity.PAP;
				}
			}
			return newValue;
		}

		/// <summary>
		/// Returns true only when the profile was written to MWan. It returns false when the store
		/// has no profile, both reads fail, or both writes fail.
		/// </summary>
		internal Boolean SetFromDataStore(ServiceType servType)
		{
			Boolean flag;
			using (Tracer tracer = new Tracer())
			{
				MUsrConnProfile mUsrConnProfile = new MUsrConnProfile();
				WanProfileProperties connectionType = 0;
				// Refreshes the cache so the write uses current store values; the change result is
				// ignored because the write happens anyway.
				this.CacheDataStoreValues();
				if (this.cachedProfile == null)
				{
					LG.Log(TraceLevel.Verbose, "SetFromDataStore: cachedProfile=null, probably OPCO data missing");
					flag = false;
				}
				else
				{
					bool success = true;
					// The read is tried first with the RAS dial-up entry name and then with no
					// name, and the first success stops the loop.
					for (int i = 0; i < 2; i++)
					{
						mUsrConnProfile.DunEntryName = (i == 0 ? CommonStrings.RasDunEntryName : null);
						LG.Log(TraceLevel.Verbose, "SetFromDataStore: get MWan.UsrConnProfile...");
						success = ((MWanImplementation)MWan).GetUsrConnProfile(mUsrConnProfile);
						LG.Log(TraceLevel.Verbose, "SetFromDataStore: get MWan.UsrConnProfile returns {0}", new object[] { success.ToString() });
						if (success)
						{
							break;
						}
					}
					if (!success)
					{
						flag = false;
					}
					else
					{
						WanProfileProperties profileProperty = mUsrConnProfile.ProfileProperties;
						// A profile that claims a RAS entry but carries none, or a zero-sized one,
						// is treated as having no entry.
						if (mUsrConnProfile.RasEntryValid && (mUsrConnProfile.WanRasEntry == null || mUsrConnProfile.WanRasEntry.Size == 0))
						{
							mUsrConnProfile.RasEntryValid = false;
							LG.Log(TraceLevel.Error, "SetFromDataStore: WanRasEntry but no or 0-sized RASENTRY");
						}
						bool rasEntryValid = false;
						// Multi-profile devices need RasEntrySupported for the entry to be used;
						// other devices need RasAvailable.
						if ((profileProperty & WanProfileProperties.MultiRasProfileSupported) == WanProfileProperties.MultiRasProfileSupported)
						{
							connectionType = WanProfileProperties.MultiRasProfileSupported;
							rasEntryValid = mUsrConnProfile.RasEntryValid && (profileProperty & WanProfileProperties.RasEntrySupported) == WanProfileProperties.RasEntrySupported;
						}
						else
						{
							connectionType = WanProfileProperties.MISALIAUsrConnProfile;
							rasEntryValid = mUsrConnProfile.RasEntryValid && (profileProperty & WanProfileProperties.RasAvailable) == WanProfileProperties.RasAvailable;
						}
						mUsrConnProfile.ConnectionType = connectionType;
						// The entry is edited only when it is usable, and RasEntryValid then
						// reflects whether SetRasEntry succeeded.
						mUsrConnProfile.RasEntryValid = (rasEntryValid ? this.SetRasEntry(mUsrConnProfile.WanRasEntry) : false);
						mUsrConnProfile.DialNum = this.cachedDialNumber;
						mUsrConnProfile.NwkOprApn = this.cachedProfile.ApnName;
						// Interactive credentials take precedence. With authentication off both
						// fields are empty; otherwise the stored user and password are used.
						if (this.cachedProfile.RequestAuthentDetails)
						{
							mUsrConnProfile.Password = this.cachedProfile.InteractivePass;
							mUsrConnProfile.Username = this.cachedProfile.InteractiveUser;
						}
						else if (!this.cachedProfile.UseAuthentication)
						{
							mUsrConnProfile.Password = string.Empty;
							mUsrConnProfile.Username = string.Empty;
						}
						else
						{
							mUsrConnProfile.Password = this.cachedProfile.Pass;
							mUsrConnProfile.Username = this.cachedProfile.User;
						}
						// This branch follows the capability check held in rasEntryValid, not the
						// SetRasEntry result. Without a usable entry, the addresses, sharing
						// options and security go directly into the profile fields, with empty
						// text wherever the manual option is off.
						if (!rasEntryValid)
						{
							if (this.cachedProfile.UseManualIpAddress)
							{
								mUsrConnProfile.PdpAddr = this.cachedProfile.IpAddress;
							}
							else
							{
								mUsrConnProfile.PdpAddr = string.Empty;
							}
							if (this.cachedProfile.UseManualDNS)
							{
								mUsrConnProfile.PdpDns1 = this.cachedProfile.PrimaryDNS;
								mUsrConnProfile.PdpDns2 = this.cachedProfile.SecondaryDNS;
							}
							else
							{
								mUsrConnProfile.PdpDns1 = string.Empty;
								mUsrConnProfile.PdpDns2 = string.Empty;
							}
							if (this.cachedProfile.UseManualWINS)
							{
								mUsrConnProfile.PdpWins1 = this.cachedProfile.PrimaryWINS;
								mUsrConnProfile.PdpWins2 = this.cachedProfile.SecondaryWINS;
							}
							else
							{
								mUsrConnProfile.PdpWins1 = string.Empty;
								mUsrConnProfile.PdpWins2 = string.Empty;
							}
							mUsrConnProfile.FilePrintSharingForMS = false;
							mUsrConnProfile.ClientForMS = true;
							mUsrConnProfile.Security = this.DetermineSecurity(mUsrConnProfile.SecuritySupported);
						}
						mUsrConnProfile.ProfileNum = 0;
						mUsrConnProfile.ServiceType = ServiceType.Secondary;
						mUsrConnProfile.Valid = true;
						int num = 2;
						// A missing icon path is sent as an empty string; the branding result is
						// only logged and does not affect the return value.
						string win7IconPath = UsrConnProfile.GetWin7IconPath();
						if (string.IsNullOrEmpty(win7IconPath))
						{
							win7IconPath = string.Empty;
						}
						WanResult wanResult1 = ((MWanImplementation)MWan).SetOperatorBrandingImage(win7IconPath);
						LG.Log(TraceLevel.Verbose, "Icon Path: \"{0}\" returns {1}", new object[] { win7IconPath, wanResult1 });
						// The write is retried the same way as the read, with the dial-up entry
						// name first and then none, and rasEntryValid is reused to hold the write
						// result.
						for (int j = 0; j < num; j++)
						{
							mUsrConnProfile.DunEntryName = (j == 0 ? CommonStrings.RasDunEntryName : null);
							LG.Log(TraceLevel.Verbose, "SetFromDataStore: call MWan.UsrConnProfile...");
							MWan.UsrConnProfile = mUsrConnProfile;
							rasEntryValid = MWan.PropertySetSuccessfully;
							LG.Log(TraceLevel.Verbose, "SetFromDataStore: Returned from MWan.UsrConnProfile: success={0}", new object[] { rasEntryValid.ToString() });
							if (rasEntryValid)
							{
								break;
							}
						}
						// A failed write leaves the profile dirty, so the next IsDirty check still
						// reports that a write is needed.
						this.isDirty = !rasEntryValid;
						flag = rasEntryValid;
					}
				}
			}
			return flag;
		}

		/// <summary>
		/// Uses the setup directory's Corporate icon if the file exists, then the market-segment
		/// file if one is named, and otherwise returns the bin directory path without checking that
		/// the file exists.
		/// </summary>
		private static string GetWin7IconPath()
		{
			string iconPath = EnvironmentData.GetInstance().FileSystem.SetupDirectory + @"Corporate\VAN_Logo.ico";
			if (File.Exists(iconPath))
			{
				return iconPath;
			}

			iconPath = MarketSegments.MarketSegmentSpecificFile("VAN_Logo.ico");
			if (!string.IsNullOrEmpty(iconPath))
			{
				return iconPath;
			}

			return EnvironmentData.GetInstance().FileSystem.BinDirectory + "VAN_Logo.ico";
		}
		
		/// <summary>
		/// Starts dirty with an empty cache, so the first IsDirty read reports a pending write and
		/// the first refresh always reports a change.
		/// </summary>
		internal UsrConnProfile()
		{
			this.cachedDialNumber = null;
			this.cachedProfile = null;
			this.isDirty = true;

		}
	}
}
