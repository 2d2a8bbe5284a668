/*
 * Manages the user's connection profiles and the operator market segment on top of the static
 * OpcoSettings and MisaliaSettings profiles. LoadBaseProfiles, CustomizeBase, SaveBaseProfiles and
 * CloseBase cover startup, customization, saving and shutdown. The market segment methods check
 * the segment against its folders and the MarketSegments list, then switch the account and reload
 * dependent settings. Connection preferences are resolved in a fixed order: a stored user
 * preference with SortOrder 0 first, otherwise the operator's inbuilt APN. A preference equal to
 * the operator default is removed rather than stored, so only deviations are kept.
 * Diagnostic.Logger receives all trace output.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using Galrotro.Base;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.Common;
using Galrotro.LogEngine;
using Galrotro.Platform;
using AccountType = Galrotro.Data.AccountType;

namespace Galrotro.DataAccessor
{
	public static class ProfilesData
	{
		#region Profile methods

		/// <summary>
		/// Init and load base settings, after this method it should be allowed to save the data.
		/// </summary>
		public static void LoadBaseProfiles()
		{
			// init opcos, settings are read in OpcoSettings.Profile
			_ = Opcos.List;
			// Reading OpcoSettings.Profile loads the operator settings; the display-name strings
			// are then prepared from them.
			OPCO profileOpco = OpcoSettings.Profile;
			profileOpco.DisplayNames.InitNetworkString();

			MobileConnectProfile profile = MisaliaSettings.Profile;
			// The flag is set to true only when the property already exists, so no new property is
			// created.
			if (profile.Notification.Properties.Exists("AskBeforeStartingApnChecker"))
			{
				profile.Notification.WriteProperty("AskBeforeStartingApnChecker", true);
			}
		}

		public static void SaveBaseProfiles(QualaliaStatus qualaliaStatus)
		{
			// Passwords of preferences that should not be remembered are cleared before saving, so
			// they are not persisted.
			foreach (ConnectionPreference cp in MisaliaSettings.Profile.ConnectionData)
			{
				if (!cp.RememberPassword)
				{
					cp.InteractivePass = String.Empty;
				}
			}
			// The termination event, carrying the exit mode, is published before the settings are
			// saved.
			Customization.Publisher.Publish(L0Hotspot.MBBModuleTerminated, qualaliaStatus.ExitMode.ToString(), null);
			MisaliaSettings.Save();
		}

		public static void CloseBase()
		{
			using (Tracer tracer = new Tracer())
			{
				// The order matters: the extensibility components are closed first, then the
				// verbose report and the error summary are written. Any exception is only traced
				// and never reaches the caller.
				try
				{
					// Close the Extensibility components
					Customization.Publisher.Close(tracer);

					// Write some logging
					Diagnostic.Log();
					// Write a shortened LogFile
					LoggerProvider.WriteErrorSummaryToDefaultLogFile();
				}
				catch (Exception e)
				{
					tracer.WriteErrorLine(e);
				}
			}
		}

		/// <summary>
		/// Returns true when initializing the market segments or the customization layer changed
		/// the host's market segment. In that case the segment is applied, operator programs are
		/// removed and the settings are saved, and the caller is expected to reload.
		/// </summary>
		public static bool CustomizeBase()
		{
			IOpcoData host = EnvironmentData.GetInstance().Opco;
			string oldMarketSegment = host.MarketSegment;

			MarketSegments.Init(EnvironmentData.GetInstance().Opco.OpcoRootDirectory);
			Customization.Publisher.BaseServicesInitialized(OpcoSettings.Profile.OpcoData.PLMN);
			string newMarketSegment = host.MarketSegment;
			if (oldMarketSegment != host.MarketSegment)
			{
				ChangeMarketSegment(newMarketSegment);
				MisaliaSettings.RemoveOpcoPrograms();
				MisaliaSettings.Save();
				return true;
			}
			return false; //no reload necessary
		}

		/// <summary>
		/// Reads the market segment from the setup or, if the product was not started by a normal setup,
		/// from the OPCO entry, checks its folders and writes it back to the OPCO entry.
		/// </summary>
		/// <param name="plmn">the PLMN of the operator</param>
		/// <param name="country">the country of the operator</param>
		/// <returns>the value of the market segment</returns>
		internal static string InitializeMarketSegments(string plmn, string country)
		{
			IOpcoData host = EnvironmentData.GetInstance().Opco;
			string marketSegment = host.SetupMarketSegment(plmn);
			string logEntry = string.Format("InitializeMarketSegments OpCo={0}|{1} Setup='{2}'", plmn, country, marketSegment);
			// In a normal setup the value from the setup is kept. Any other start reads the value
			// stored in the OPCO entry.
			if (EnvironmentData.GetInstance().Product.Started != SetupType.Normal)
			{
				marketSegment = host.ReadMarketSegment(plmn);
			}
			if (!string.IsNullOrEmpty(marketSegment))
			{
				string root = EnvironmentData.GetInstance().Opco.GetOpcoRootDirectory(plmn, country);
				string[] tokens = marketSegment.Split(new char[] {Path.DirectorySeparatorChar},
				                                      StringSplitOptions.RemoveEmptyEntries);

				int ttl = tokens.Length;
				string setupMarketSegment = String.Empty;
				string comp = root;
				// Walks the segment path one folder at a time below the operator root. For
				// example, with "A\B\C" where root+"A" exists but root+"A\B" does not, the warning
				// is logged, the loop stops and the result is "A".
				for (int i = 0; i < ttl; i++)
				{
					comp += tokens[i];
					if (!Directory.Exists(comp))
					{
						Diagnostic.Logger.Log(TraceLevel.Warning,
						                      "CheckMarketSegmentFolders MS={0}: directory {1} is missing!",
						                      marketSegment, comp);
						break;
					}
					setupMarketSegment += tokens[i] + OsSpecific.DirectorySeparatorString;
					comp += OsSpecific.DirectorySeparatorString;
				}
				ttl--;
				marketSegment = setupMarketSegment.TrimEnd(new char[] {Path.DirectorySeparatorChar});
			}
			// The segment is written back cut before its first missing folder, empty when its first
			// folder is missing.
			host.WriteMarketSegment(plmn, marketSegment);
			Diagnostic.Logger.Log(TraceLevel.Info,
			                      logEntry + string.Format(" Current='{0}' Caller={1}", marketSegment,
			                                               StackHandler.GetCaller()));
			return marketSegment;
		}

		#region Market segments

		/// <summary>
		/// Reads the List of MarketSegments and internally sets the MarketSegment value in OpcoData to 
		/// "marketSegment".
		/// Throws ArgumentNullException for null argument
		/// Throws InvalidOperationException if marketSegment is not found.
		/// </summary>
		/// <param name="marketSegment">the market segment to change to</param>
		public static void ChangeMarketSegment(string marketSegment)
		{
			if (marketSegment == null)
			{
				throw new ArgumentNullException("marketSegment");
			}
			using (Tracer tracer = new Tracer
				(String.Format("{0} sets '{1}'", StackHandler.GetCaller(), marketSegment)))
			{
				IOpcoData opcoData = EnvironmentData.GetInstance().Opco;
				// An unchanged segment is only traced. Nothing is reloaded or published.
				if (opcoData.MarketSegment == marketSegment)
				{
					tracer.WriteTraceLine
						("OpCo={0} {1}: Market segment already set to '{2}'!", opcoData.VF_PLMN, opcoData.VF_COUNTRY, marketSegment);
				}
				else
				{
					ChangeMarketSegment(tracer, marketSegment, opcoData);
				}
			}
		}

		public static void ChangeMarketSegment(Tracer tracer, string marketSegment, IOpcoData opcd)
		{
			if (tracer == null)
			{
				throw new ArgumentNullException("tracer");
			}
			if (marketSegment == null)
			{
				throw new ArgumentNullException("marketSegment");
			}
			if (opcd == null)
			{
				throw new ArgumentNullException("opcd");
			}

			// The list is reread and the first entry whose MS equals the requested segment is
			// used. The steps run in this order: write the segment, set the account in the GUI and
			// on the host, drop that account's preferences for the PLMN, reload OPCO settings,
			// reinitialize service modules, publish the change.
			MarketSegments.Read();
			foreach (MarketSegmentDef item in MarketSegments.List)
			{
				if (item.MS == marketSegment)
				{
					tracer.WriteTraceLine(item.Print());
					opcd.WriteMarketSegment(opcd.VF_PLMN, marketSegment);
					MisaliaSettings.Profile.Gui.CurrentAccount = (AccountType)item.Account;
					opcd.UserAccount = item.Account;

					MisaliaSettings.Profile.ConnectionData.RemoveConnectionPreferences(opcd.VF_PLMN, (AccountType)item.Account);
					OpcoSettings.Reload();
					MisaliaSettings.InitializeServiceModules(true);

					tracer.WriteTraceLine("CurrentAccount={0} UserAccount={1}", MisaliaSettings.Profile.Gui.CurrentAccount,
					                      opcd.UserAccount);
					tracer.WriteTraceLine("Profiles={0}", MisaliaSettings.Profile.ConnectionData.Print());
					Customization.Publisher.Publish(L0Hotspot.MarketSegmentChanged, marketSegment, item.Account.ToString());
					return;
				}
			}
			// Reached only when no entry matched. By then nothing has been changed.
			throw new InvalidOperationException(marketSegment + " not found!");
		}
		#endregion Market segments

		public static List<ConnectionPreference> GetCustomProfiles(AccountType account, OPCO opco)
		{
			if (opco == null)
			{
				throw new ArgumentNullException("opco");
			}
			try
			{
				// The account is mapped before filtering: WWanAndSession becomes FallbackSession
				// and every other value becomes WWan.
				if (account == AccountType.WWanAndSession)
				{
					account = AccountType.FallbackSession;
				}
				else
				{
					account = AccountType.WWan;
				}
				List<ConnectionPreference> managedProfileList = new List<ConnectionPreference>();
				// Read the profiles again
				ReadOnlyCollection<ConnectionPreference> profileList = MisaliaSettings.Profile.ConnectionData.Read();
				foreach (ConnectionPreference cp in profileList)
				{
					// Null entries are skipped. Only the mapped account for this operator's PLMN
					// is returned.
					if (cp != null && cp.Account == account && cp.HomeOpId == opco.OpcoData.PLMN)
					{
						Diagnostic.Logger.Log(TraceLevel.Verbose, cp);
						managedProfileList.Add(cp);
					}
				}
				return managedProfileList;
			}
			catch (Exception e)
			{
				Diagnostic.Logger.Log(TraceLevel.Error, e, "GetCustomProfiles");
				// The error is logged and then rethrown unchanged.
				throw;
			}
		}

		public static void SetConnectionPreference(ConnectionPreference cp)
		{
			OPCO opco = OpcoSettings.ReadOpCo(cp.HomeOpId);
			SetConnectionPreference(cp, opco);
		}

		internal static void SetConnectionPreference(ConnectionPreference cp, OPCO opco)
		{
			if (cp == null)
			{
				throw new ArgumentNullException("cp");
			}
			if (opco == null)
			{
				throw new ArgumentNullException("opco");
			}
			// Preferences for another operator are ignored without error. This also means the
			// range check in IsStandardOpcoConnectionPreference is not reached from here.
			if (cp.HomeOpId != opco.OpcoData.PLMN)
			{
				return;
			}
			if (MisaliaSettings.Profile.Notification.Properties.Exists("AskBeforeStartingApnChecker"))
			{
				MisaliaSettings.Profile.Notification.WriteProperty("AskBeforeStartingApnChecker", true);
			}
			// A preference equal to the operator default is removed rather than stored, so the
			// stored list holds only user changes.
			if (!IsStandardOpcoConnectionPreference(cp, opco))
			{
				Diagnostic.Logger.Log(TraceLevel.Verbose, "SetConnectionPreference set" + cp);
				MisaliaSettings.Profile.ConnectionData.SetConnectionPreference(cp);
			}
			else //remove standard cp
			{
				Diagnostic.Logger.Log(TraceLevel.Verbose, "SetConnectionPreference remove" + cp);
				MisaliaSettings.Profile.ConnectionData.RemoveConnectionPreference(cp);
			}
		}

		/// <summary>
		/// Gets the current connection preference and returns it.
		/// </summary>
		public static ConnectionPreference Current
		{
			get { return GetConnectionPreference(MisaliaSettings.Profile.Gui.CurrentAccount); }
		}

		#region Internal methods

		/// <summary>
		/// first look in the galrotro.Data.ConnectionPreference, then check if opco is default, then give the opco-data
		/// </summary>
		public static ConnectionPreference GetConnectionPreference(AccountType account)
		{
			string homeOpId = OpcoSettings.Profile.OpcoData.PLMN;
			string leader = "CP: CustAcc=" + account + " HomeOpId=" + homeOpId;
			// A stored preference is used only when its SortOrder is 0. Otherwise it is logged and
			// the operator default is used instead.
			ConnectionPreference cp = MisaliaSettings.Profile.ConnectionData.GetConnectionPreference(homeOpId, account);
			if (cp != null)
			{
				if (cp.SortOrder == 0)
				{
					Diagnostic.Logger.Log(TraceLevel.Verbose, leader + " Use MisaliaProfile: " + cp.Print2());
					return cp;
				}
				else
				{
					Diagnostic.Logger.Log(TraceLevel.Verbose, leader + " I > 0! " + cp.Print2());
				}
			}
			//Get the default APN infos
			cp = GetOpcoDefaultConnectionPreference(account, OpcoSettings.Profile);
			if (cp != null)
			{
				Diagnostic.Logger.Log(TraceLevel.Verbose, leader + " Use current OPCO APN:" + cp.Print2());
			}
			else
			{
				Diagnostic.Logger.Log(TraceLevel.Warning, leader + " Current OPCO APN is null");
			}
			// May return null when the operator has no inbuilt APN for the account.
			return cp;
		}

		public static ConnectionPreference GetOpcoDefaultConnectionPreference(AccountType ac, OPCO opco)
		{
			if (opco == null)
			{
				throw new ArgumentNullException("opco");
			}
			ConnectionPreference result = null;
			// Returns null when the operator defines no inbuilt APN for this account. Otherwise
			// the manual DNS flags are copied from the APN.
			WWANProfile p = opco.GetInbuiltAPN(ac);
			if (p != null)
			{
				result = MisaliaSettings.CreateConnectionPreference(ac, p);
				result.UseManualDNS = p.ManualDNS;
				result.UseManualDNSv6 = p.ManualDNSv6;
				return result;
			}
			return null;
		}

		/// <summary>
		/// Returns true only when every checked field equals the operator default. Any address,
		/// WINS server, credential, APN, DNS or session difference makes it false.
		/// </summary>
		private static bool IsStandardOpcoConnectionPreference(ConnectionPreference toCheck, OPCO opco)
		{
			if (toCheck == null)
			{
				throw new ArgumentNullException("toCheck");
			}
			if (opco == null)
			{
				throw new ArgumentNullException("opco");
			}
			if (toCheck.HomeOpId != opco.OpcoData.PLMN)
			{
				throw new ArgumentOutOfRangeException("homeOpId");
			}
			if (!toCheck.HasDefaultValues())
			{
				return false;
			}
			AccountType ac = toCheck.Account;
			ConnectionPreference cpOpco = GetOpcoDefaultConnectionPreference(ac, opco);

			if (cpOpco == null)
			{
				return false;
			}
			if (!string.IsNullOrEmpty(toCheck.IpAddress))
			{
				return false;
			}
			if (!string.IsNullOrEmpty(toCheck.Ipv6Address))
			{
				return false;
			}
			if (!string.IsNullOrEmpty(toCheck.PrimaryWINS))
			{
				return false;
			}
			if (!string.IsNullOrEmpty(toCheck.SecondaryWINS))
			{
				return false;
			}
			if (toCheck.User != cpOpco.User)
			{
				return false;
			}
			if (toCheck.Pass != cpOpco.Pass)
			{
				return false;
			}
			if (toCheck.ApnName != cpOpco.ApnName)
			{
				return false;
			}
			if (toCheck.UseManualDNS != cpOpco.UseManualDNS)
			{
				return false;
			}
			if (toCheck.UseManualDNSv6 != cpOpco.UseManualDNSv6)
			{
				return false;
			}
			if (toCheck.PrimaryDNS != cpOpco.PrimaryDNS)
			{
				return false;
			}
			if (toCheck.SecondaryDNS != cpOpco.SecondaryDNS)
			{
				return false;
			} // v6
			if (toCheck.PrimaryDNSv6 != cpOpco.PrimaryDNSv6)
			{
				return false;
			}
			if (toCheck.SecondaryDNSv6 != cpOpco.SecondaryDNSv6)
			{
				return false;
			}
			if (toCheck.UseWebSession != cpOpco.UseWebSession)
			{
				return false;
			}
			// The expected auto-VPN value depends on the account: the web-sessions setting for
			// WWanAndSession and the WWAN setting for all others.
			if (ac == AccountType.WWanAndSession)
			{
				if (toCheck.AutoConnectToVPN != opco.AlwaysBestConnected.AutoVpn.WebSessions)
				{
					return false;
				}
			}
			if (ac != AccountType.WWanAndSession)
			{
				if (toCheck.AutoConnectToVPN != opco.AlwaysBestConnected.AutoVpn.WWAN)
				{
					return false;
				}
			}
			return true;
		}
		#endregion Internal methods

		#endregion Profile methods

		public static string GetNetworkName(int carrierId)
		{
			// Lookup order: a display name keyed by the id as a decimal string, then the default
			// display name, then the partner name from the operator list. For example, carrier
			// 26202 is looked up under the key "26202".
			string result = carrierId.ToString();
			string log = "GetNetworkName for " + result;
			if (OpcoSettings.Profile.DisplayNames.NetworkName.Exists(result))
			{
				result = OpcoSettings.Profile.DisplayNames.NetworkName[result].Val;
				log += " via Key=";
			}
			else if (!string.IsNullOrEmpty(OpcoSettings.Profile.DisplayNames.NetworkName.Default))
			{
				result = OpcoSettings.Profile.DisplayNames.NetworkName.Default;
				log += " via Default=";
			}
			else //fallback
			{
				result = Opcos.List.GetPartnerName(carrierId);
				log += " via Opcos=";
			}
			Diagnostic.Logger.Log(TraceLevel.Verbose, log + result + " Caller=" + StackHandler.GetCaller());
			return result;
		}
	}
}
