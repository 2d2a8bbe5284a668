/*
 * Applies configured values to properties reached by reflection, and loads and switches the
 * operator (OPCO) configuration. SetDef.SetData records the first value it sees for each Query#Key
 * in Customization.History, so a later "%BeforeFirstWritten%" can restore it. OpcoSettings holds
 * one shared OPCO object, built on first use and guarded by a single lock that Reload, ReadOpCo,
 * ReadFromXmlFile and Change also take. Loading merges fragment files into a base XML document,
 * writes the result to a temp file named after the fragment hash, and caches the object under that
 * hash. PreferredLocation reads and updates named window positions held in a WindowsSettings
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Galrotro.Base.Contracts;
using Galrotro.Base.CppInternals;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Serializer.OPCO;

namespace Galrotro.DataAccessor
{
	/// <summary>
	/// One "SET" instruction that targets a property by Query and Key; only the four XmlAttribute
	/// properties are serialized, and Modified, Old and New exist only at run time.
	/// </summary>
	[Serializable]
	public class SetDef
	{
		/// <summary>
		/// XmlSerializer needs this public parameterless constructor; by default SpecialVar is
		/// true, so placeholder replacement runs unless the XML turns it off.
		/// </summary>
		public SetDef()
		{
			Query = string.Empty;
			Key = string.Empty;
			Value = string.Empty;
			SpecialVar = true;
			Old = string.Empty;
			New = string.Empty;
		}

		/// <summary>
		/// Unlike the public constructor, this one leaves Old and New null until SetData runs;
		/// string concatenation in ToString renders them as empty.
		/// </summary>
		internal SetDef(string query, string key, string value, bool specialVar)
		{
			Query = query;
			Key = key;
			Value = value;
			SpecialVar = specialVar;
		}

		/// <summary>
		/// For example, Query "A", Key "B", Value "1", Old "0" and New "1" gives " | SET
		/// A:B=1;0-&gt;1"; the prefix becomes " |*" when Modified is set.
		/// </summary>
		public override string ToString()
		{
			if (Modified)
			{
				return " |*" + "SET " + Query + ":" + Key + "=" + Value + ";" + Old + "->" + New;
			}
			return " | " + "SET " + Query + ":" + Key + "=" + Value + ";" + Old + "->" + New;
		}

		[XmlAttribute("Query")]
		public string Query { get; set; }
		[XmlAttribute("Key")]
		public string Key { get; set; }
		[XmlAttribute("Value")]
		public string Value { get; set; }
		[XmlAttribute("SpecialVar")]
		public bool SpecialVar { get; set; }

		[XmlIgnore]
		internal bool Modified { get; set; }

		/// <summary>
		/// Filled by SetData with the value read before writing and the value it tried to write.
		/// </summary>
		[XmlIgnore]
		internal string Old { get; set; }
		[XmlIgnore]
		internal string New { get; set; }

		/// <summary>
		/// Returns true only when a differing value was written; false covers a missing current
		/// value, a missing history entry and an equal value.
		/// </summary>
		internal bool SetData(Tracer tracer)
		{
			// Cleared first so that a skipped or failed run does not show the previous run's
			// values in ToString.
			Old = string.Empty;
			New = string.Empty;
			object o = null;
			bool applied = false;

			// GetData also returns the owning object through o, and the write below needs that
			// object.
			object old = Reflections.GetData(tracer, Query, Key, out o);
			if (old != null)
			{
				Old = old.ToString();
				string newVal = Value;
				// newVal is both input and ref output here, so any folder substitution replaces it
				// in place.
				EnvironmentData.GetInstance().FileSystem.SpecialFolder(newVal, ref newVal);
				if (SpecialVar)
				{
					newVal = Utilities.ReplaceSpecialVars(newVal, MisaliaSettings.Profile);
				}

				// For example, Query "Net" and Key "Mode" give "Net#Mode"; only the first old
				// value is stored, and later calls never overwrite it.
				string historyKey = Query + "#" + Key;
				if (!Customization.History.Exists(historyKey))
				{
					Customization.History.Add(historyKey, Old);
					Diagnostic.Logger.Log(TraceLevel.Verbose, "SetData ... Add  History: '{0}'", Old);
				}
				// The marker is replaced by the stored first value; on the very first call that is
				// the value just recorded, so the comparison below skips the write.
				if (newVal == "%BeforeFirstWritten%")
				{
					if (Customization.History.Exists(historyKey))
					{
						GenericProperty gp = Customization.History[historyKey];
						if (gp != null)
						{
							newVal = gp.Val;
							Diagnostic.Logger.Log(TraceLevel.Verbose, "SetData ... Read History: '{0}'", newVal);
						}
					}
					else
					{
						Diagnostic.Logger.Log(TraceLevel.Verbose, "SetData ... No History: '{0}'", Old);
						return false;
					}
				}
				New = newVal;
				// Skipping equal values avoids a redundant reflective write and keeps applied
				// false.
				if (newVal == Old)
				{
					Diagnostic.Logger.Log(TraceLevel.Verbose, "SetData === Skip: '{0}' (is equal)", newVal);
				}
				else
				{
					applied = Reflections.SetData(tracer, o, Key, old, newVal);
				}
			}
			return applied;
		}
	}

	/// <summary>
	/// The static OPCO state shared by the process; every path that replaces or reads OPCO files
	/// runs under singletonLock.
	/// </summary>
	public static class OpcoSettings
	{
		#region Private definitions

		private static OPCO singletonCurrentOpco;
		private static readonly object singletonLock = new object();

		/// <summary>
		/// These are captured once at type initialization, so they keep the EnvironmentData objects
		/// that existed at that time.
		/// </summary>
		private static Logger lg = Diagnostic.Logger;
		private static IOpcoData od = EnvironmentData.GetInstance().Opco;
		private static IFileSystemData fd = EnvironmentData.GetInstance().FileSystem;

		#endregion

		/// <summary>
		/// Double-checked locking: the first access initializes market segments for the current
		/// PLMN and country, then loads; later reads return the same object until Reload or Change
		/// replaces it.
		/// </summary>
		public static OPCO Profile
		{
			get
			{
				if (singletonCurrentOpco == null)
				{
					lock (singletonLock)
					{
						if (singletonCurrentOpco == null)
						{
							ProfilesData.InitializeMarketSegments(od.VF_PLMN, od.VF_COUNTRY);
							singletonCurrentOpco = ReadFromXmlFile(Opcos.OpcoFileName, od.OpcoRootDirectory);
						}
					}
				}
				return singletonCurrentOpco;
			}
		}

		/// <summary>
		/// The in-memory cache is reset before reading, otherwise ReadOpcoFile would hand back the
		/// old object for an unchanged hash; a temp file with that hash is still reused.
		/// </summary>
		public static void Reload()
		{
			lock (singletonLock)
			{
				singletonCurrentOpco = null;
				Cache.Reset();
				singletonCurrentOpco = ReadFromXmlFile(Opcos.OpcoFileName, od.OpcoRootDirectory);
			}
		}

		/// <summary>
		/// Loads another operator's configuration from its own root directory and market segment
		/// without touching the singleton; an id not in Opcos.List yields null, and non-numeric
		/// text makes Convert.ToInt32 throw.
		/// </summary>
		public static OPCO ReadOpCo(string opcoID)
		{
			if (String.IsNullOrEmpty(opcoID))
				throw new ArgumentNullException("opcoID");

			OpcoEntry opco = Opcos.List.ReadOpcoEntry(Convert.ToInt32(opcoID));
			if (opco == null)
				return null;

			lock (singletonLock)
			{
				OPCO  _opco = null;
				string root= EnvironmentData.GetInstance().Opco.GetOpcoRootDirectory(opco.PLMN, opco.Country);
				_opco = ReadOpcoFile(Opcos.GetOpcoFileName(opco.PLMN, opco.Country), root, od.ReadMarketSegment(opco.PLMN));
				return _opco;
			}
		}

		/// <summary>
		/// Uses the current market segment and returns the object without storing it; callers
		/// decide whether it becomes the singleton.
		/// </summary>
		public static OPCO ReadFromXmlFile(string xmlOpcoFileName, string opcoRootDirectory)
		{
			if (xmlOpcoFileName == null)
				throw new ArgumentNullException("xmlOpcoFilename");

			if (opcoRootDirectory == null)
				throw new ArgumentNullException("opcoRootDirectory");

			lock (singletonLock)
			{
				return ReadOpcoFile(xmlOpcoFileName, opcoRootDirectory, od.MarketSegment);
			}
		}

		#region OPCO file Support
		/// <summary>
		/// Writes the current Profile to the same "O-&lt;hash&gt;.xml" that ReadOpcoFile checks
		/// first, so the next load with this fragment set reads this copy; errors are only traced,
		/// and the tracer is disposed here, so callers must not reuse it.
		/// </summary>
		public static void Save(Tracer tracer)
		{
			try
			{
				OpcoFragments ofs = Opcos.ReadOpcoFragments(Opcos.OpcoFileName, od.OpcoRootDirectory);
				string cf = Path.Combine(fd.TempDirectory, "O-" + ofs.Hash + ".xml");
				tracer.WriteTraceLine(String.Format("Save OPCO into {0}. Called from {1}", cf, StackHandler.GetCaller()));
				OPCOSerializer serializer = new OPCOSerializer();
				Tools.Serialize(cf, serializer, Profile, true);
			}
			catch (Exception ex)
			{
				tracer.WriteErrorLine(ex);
			}
			finally
			{
				tracer.Dispose();
			}
		}

		/// <summary>
		/// Looks up the configuration in three places: the in-memory cache by fragment hash, then
		/// the temp file "O-&lt;hash&gt;.xml", then a full merge of the base file with its
		/// fragments.
		/// </summary>
		private static OPCO ReadOpcoFile(string xmlOpcoFileName, string opcoRootDirectory, string marketSegment)
		{
			Tracer tracer = new Tracer("MS=" + marketSegment + " " + xmlOpcoFileName + ";Caller=" + StackHandler.GetCaller() + ";Root=" + opcoRootDirectory);
			try
			{
				OpcoFragments ofs = Opcos.ReadOpcoFragments(xmlOpcoFileName, opcoRootDirectory);
				OPCO loco = (OPCO)Cache.Get(ofs.Hash);
				if (loco == null)
				{
					loco = new OPCO();
					OPCOSerializer serializer = new OPCOSerializer();

					string cf = Path.Combine(fd.TempDirectory, "O-" + ofs.Hash + ".xml");
					if (File.Exists(cf))
					{
						tracer.WriteTraceLine("Cached file: " + cf + Environment.NewLine + ofs);
						loco = (OPCO)Tools.Deserialize(cf, serializer, loco, true);
					}
					else
					{
						XmlDocument originalOPCO = new XmlDocument();
						originalOPCO.LoadXml(Tools.LoadXmlDocument(xmlOpcoFileName));

						tracer.WriteTraceLine(ofs);
						// The last fragment entry is not inserted. With three entries, index 1 is
						// applied first and then index 0, so index 0's replacements win.
						if (ofs.Fragments.Count > 1)
						{
							for (int i = ofs.Fragments.Count - 2; i >= 0; i--)
							{
								InsertFragment(tracer, ofs, originalOPCO, i);
							}
						}
						// A text listing of the fragments is stored beside the XML for tracing.
						File.WriteAllText(Path.Combine(fd.TempDirectory, "O-" + ofs.Hash + ".txt"), ofs.ToString());
						Tools.EncryptAndSaveXmlDocument(originalOPCO, cf);
						loco = (OPCO)Tools.Deserialize(cf, serializer, loco, true);
						
						// The start mode is copied to the registry only when the object is built
						// from a merge, not on a file or cache hit.
						bool startMode= loco.Misc.StartWhenDevicePluggedIn;
						tracer.WriteTraceLine("SaveStartMode=" + startMode.ToString() + " Model=" + RegistryData.ReadLastRecentlyUsed("Model", false));
						RegistryData.WriteLastRecentlyUsedStartWhenDevicePluggedIn(startMode);

						// Empty module lists get defaults, and the object is serialized again so
						// the temp file already holds them.
						InitServiceModules(loco.AlwaysBestConnected.National.Modules);
						InitServiceModules(loco.AlwaysBestConnected.International.Modules);

						Tools.Serialize(cf, serializer, loco, true);
						
						tracer.WriteTraceLine(loco);
					}

					// This runs on both the file path and the merge path. An APN without HomeOP
					// inherits the operator's PLMN.
					loco.ApnList.ApnAccounts.ForEach(delegate(WWANProfile apn)
					{
						if (string.IsNullOrEmpty(apn.HomeOP))
							apn.HomeOP = loco.OpcoData.PLMN;
					});

					Cache.Add(ofs.Hash, loco);
				}
				else
				{
					tracer.WriteTraceLine("Cached object: " + ofs.Hash);
				}

				return loco;
			}
			catch (Exception ex)
			{
				// Any failure is rethrown as ApplicationException with the file name and message;
				// the full exception appears only in the trace.
				tracer.WriteErrorLine(ex);
				throw new ApplicationException("ReadOpcoFile from " + xmlOpcoFileName + Environment.NewLine + ex.Message);
			}
			finally
			{
				tracer.Dispose();
			}
		}

		/// <summary>
		/// Isolates each fragment: a missing or empty file is traced and marked "Not Found!", and
		/// any exception is traced and skipped, so one bad fragment does not abort the merge.
		/// </summary>
		private static void InsertFragment(Tracer tracer, OpcoFragments ofs, XmlDocument originalOPCO, int i)
		{
			OpcoFragment of = ofs.Fragments[i];
			try
			{
				if (!Tools.IsEmptyFile(of.PathName))
				{
					tracer.WriteTraceLine(">>>>>" + i + ": " + of);
					InsertFragment(tracer, originalOPCO, of);
				}
				else
				{
					tracer.WriteErrorLine(of.PathName + " not found or empty!");
					of.LogInfo = "Not Found!";
				}
			}
			catch (Exception ex)
			{
				tracer.WriteErrorLine("Ignore " + of.PathName + Environment.NewLine + ex.ToString());
			}
		}

		/// <summary>
		/// The fragment's root element name picks the target path. Under a root named "OPCO", each
		/// child replaces or adds a same-named /OPCO child. Otherwise a missing target is created,
		/// listed sections get children appended, and any other section is replaced whole.
		/// </summary>
		public static void InsertFragment(Tracer tracer, XmlDocument originalOPCO, OpcoFragment of)
		{
			string logInfo = string.Empty;
			XmlNodeList nodeList = null;

			XmlDocument currentFragment = new XmlDocument();
			currentFragment.LoadXml(Tools.LoadXmlDocument(of.PathName));
			XmlNode fragmentRoot = currentFragment.FirstChild;
			// Skips the XML declaration, comments and whitespace so the loop stops at the first
			// element.
			while (fragmentRoot.NodeType != XmlNodeType.Element)
				fragmentRoot = fragmentRoot.NextSibling;
			string fragmentRootName = fragmentRoot.Name;

			// For example, root "Misc" targets "/OPCO/Misc"; the two names below live deeper in
			// the tree.
			string originalNodePath = "/OPCO/" + fragmentRootName;

			if (fragmentRootName == "PrefWlans")
				originalNodePath = "/OPCO/AlwaysBestConnected/PrefWlans";

			if (fragmentRootName == "DialUpConnections")
				originalNodePath = "/OPCO/DialUpSettings/DialUpConnections";

			nodeList = originalOPCO.SelectNodes(originalNodePath);

			if (nodeList.Count >= 0 && fragmentRoot.NodeType == XmlNodeType.Element)
			{
				// The XmlNodeList indexer yields null when nothing matched, which the branches
				// below test.
				XmlNode originalOPCONode = nodeList[0];

				if (fragmentRootName == "OPCO")
				{
					for (int i = 0; i < fragmentRoot.ChildNodes.Count; i++)
					{
						XmlNode xmlNodeFragment = fragmentRoot.ChildNodes[i];
						XmlNode nodeImported = originalOPCO.ImportNode(xmlNodeFragment, true);

						// Only element children are merged; text and comments are imported but
						// never attached.
						if (nodeImported.NodeType == XmlNodeType.Element)
						{
							originalNodePath = "/OPCO/" + nodeImported.Name;
							nodeList = originalOPCO.SelectNodes(originalNodePath);

							if (nodeList.Count >= 0)
							{
								XmlNode origNodeList = nodeList[0];

								if (origNodeList == null)
								{
									logInfo += i.ToString() + ": OPCO new " + nodeImported.OuterXml + Environment.NewLine;
									originalOPCO.DocumentElement.AppendChild(nodeImported);
								}
								else
								{
									logInfo += i.ToString() + ": OPCO replace " + origNodeList.OuterXml + Environment.NewLine +
										" with " + nodeImported.OuterXml + Environment.NewLine;
									origNodeList.ParentNode.ReplaceChild(nodeImported, origNodeList);
								}
							}
						}
					}
				}
				else
				{
					if (originalOPCONode == null)
					{
						XmlNode insertNode = originalOPCO.ImportNode(fragmentRoot, true);

						// For example, "/OPCO/AlwaysBestConnected/PrefWlans" splits into three
						// parts; the loop creates only the middle parts that are missing, and the
						// fragment itself is appended as the last part.
						string[] prefixes = originalNodePath.Substring(1).Split('/');

						string foundPath = prefixes[0];
						XmlElement parent = (XmlElement)originalOPCO.SelectNodes(foundPath)[0];
						//Avoid adding "OPCO" node
						// Create the new network nodes if they don't exist
						for (int i = 1; i < prefixes.Length - 1; i++)
						{
							foundPath = foundPath + "/" + prefixes[i];
							if (originalOPCO.SelectNodes(foundPath).Count == 0)
							{
								XmlElement newElement = originalOPCO.CreateElement(prefixes[i]);
								parent.AppendChild(newElement);
							}

							parent = (XmlElement)originalOPCO.SelectNodes(foundPath)[0];
						}

						logInfo = "Add new " + insertNode.OuterXml;
						parent.AppendChild(insertNode);
					}
					else if (fragmentRootName == "APNs" || fragmentRootName == "OpcoButtons" || fragmentRootName == "OpcoPlugins"
						|| fragmentRootName=="PrefWlans" || fragmentRootName == "SpecialSMS" || fragmentRootName== "SpecialUssd" || fragmentRootName=="SpecialUpdates" || fragmentRootName=="DialUpConnections")
					{
						// Children are appended after existing entries without matching by key, so
						// entries repeated across fragments accumulate.
						for (int i = 0; i < fragmentRoot.ChildNodes.Count; i++)
						{
							XmlNode xmlNodeFragment = fragmentRoot.ChildNodes[i];
							XmlNode importedNode = originalOPCO.ImportNode(xmlNodeFragment, true);
							logInfo += i.ToString() + "-Add " + importedNode.OuterXml + Environment.NewLine;
							originalOPCONode.AppendChild(importedNode);
						}
					}
					else
					{
						//Only one node to replace
						XmlNode oldNode = nodeList[0];
						XmlNode insertNode = originalOPCO.ImportNode(fragmentRoot, true);

						logInfo = "Replace " + oldNode.OuterXml + Environment.NewLine +
							" with " + insertNode.OuterXml;
						oldNode.ParentNode.ReplaceChild(insertNode, oldNode);
					}
				}
			}
			// logInfo is accumulated in the "OPCO" and list cases and replaced in the others.
			of.LogInfo = logInfo;

		}
		#endregion
		#region MoveToOpCos, ChangeOpCos
		/// <summary>
		/// Strips trailing digits until an id is known: 262021 tries 262021, then 26202, then stops
		/// because 2620 is at most 11111. With no match the out values hold 26202, but the log
		/// shows 2620. Zero throws, and a roaming check loads Profile.
		/// </summary>
		public static OpcoIdState NormalizeOpcoId(int operatorId, out int plmnInt, out string plmnString)
		{
			if (operatorId == 0)
				throw new ArgumentNullException("opId");
			OpcoIdState returnCode = OpcoIdState.Unknown;
			plmnString = operatorId.ToString();
			plmnInt = operatorId;
			for (; operatorId > 11111; operatorId = operatorId / 10)
			{
				plmnString = operatorId.ToString();
				plmnInt = operatorId;
				if (plmnString == od.VF_PLMN)
				{
					returnCode = OpcoIdState.Home;
					break;
				}
				OpcoEntry opco = Opcos.List.ReadOpcoEntry(operatorId);
				if (opco != null)
				{
					returnCode = OpcoIdState.Known;
					break;
				}
				if (Profile.ApnList.RoamingPartners.IsRoamingPartner(plmnString))
				{
					returnCode = OpcoIdState.RoamingPartner;
					break;
				}
			}
			lg.Log(TraceLevel.Info, "NormalizeOpcoId called from {0} operatorId={1} Rc={2}", StackHandler.GetCaller(), operatorId.ToString(), returnCode);
			return returnCode;
		}

		/// <summary>
		/// The order matters: the profile is saved before the switch, the new OPCO is stored, the
		/// environment is set, the publisher is closed before settings are rechecked and limits
		/// copied, and the change is published before a final save. Shortcuts are removed even if
		/// the lookup fails.
		/// </summary>
		public static ChangeOpcoResults Change(string ccmnc)
		{
			lock (singletonLock)
			{
				ChangeOpcoResults returnCode = ChangeOpcoResults.OK;
				if (ccmnc == null) 
					throw new ArgumentNullException("ccMnc");
				Tracer tracer = new Tracer(String.Format("Old OpCO={0} {1}: change to {2}", od.VF_PLMN, od.VF_COUNTRY, ccmnc));
				try
				{
					MobileConnectProfile profile = MisaliaSettings.Profile;
					int opcoId = Convert.ToInt32(ccmnc);
					profile.UserButtons.DeInstallShortcuts();
					OpcoEntry opco = Opcos.List.ReadOpcoEntry(opcoId);
					if (opco != null)
					{
						string ms = ProfilesData.InitializeMarketSegments(ccmnc, opco.Country);
						tracer.WriteTraceLine("Current OPCO" + Environment.NewLine + Profile.ToString() + Environment.NewLine + "New OPCO" + Environment.NewLine + opco.ToString());
						string opcopath = Opcos.GetOpcoFileName(ccmnc, opco.Country, ms);
						if (System.IO.File.Exists(opcopath))
						{
							tracer.WriteTraceLine("Current MobileConnectProfile" + Environment.NewLine + MisaliaSettings.Profile.ToString());
							MisaliaSettings.Save(tracer, profile);
							string opcoFiletePath = EnvironmentData.GetInstance().Opco.GetOpcoRootDirectory(ccmnc, opco.Country);
							// Assigned directly, under the lock already held, so every later
							// Profile use in this method sees the new operator.
							singletonCurrentOpco = ReadFromXmlFile(opcopath, opcoFiletePath);
							tracer.WriteTraceLine("New OPCO" + Environment.NewLine + Profile.ToString());

							od.SetOPCO(ccmnc, opco.Country, opco.SmscPhonePrefix, opco.SmscTrunkPrefix, opco.DisplayLocalNumber);

							Customization.Publisher.Close(tracer);

							MisaliaSettings.CheckAgainstOpCo(tracer, true, false);
							tracer.WriteTraceLine("New MobileBroadbandProfile" + Environment.NewLine + profile.ToString());

							profile.UsageData.WWAN.SetLimits(Profile.UsageView.UsageLimits.WWAN);
							profile.UsageData.WLAN.SetLimits(Profile.UsageView.UsageLimits.WLAN);

							Profile.DisplayNames.InitNetworkString();

							// Exceptions from Publish should be fatal....
							Customization.Publisher.Publish(L0Hotspot.ChangeOpco, ccmnc, Profile);

							tracer.WriteTraceLine("Save MobileBroadbandProfile" + Environment.NewLine + profile.ToString());
							MisaliaSettings.Save(tracer, profile);
						}
						else
						{
							tracer.WriteErrorLine("OPCO.XML not found!");
							// This return bypasses returnCode, but the finally block still logs
							// environment data and disposes the tracer.
							return ChangeOpcoResults.OpcoFileNotFound;
						}
					}
					else
					{
						tracer.WriteErrorLine("OPCO not found in Opcos!");
						returnCode = ChangeOpcoResults.OpcoNotDefined;
					}
				}
				finally
				{
					Diagnostic.WriteEnvironmentData();
					tracer.Dispose();
				}
				return returnCode;
			}
		}

		/// <summary>
		/// Defaults are added only to an empty list, with ranks 0 to 4; MVNOConnect gets false
		/// where the other four pass true.
		/// </summary>
		private static void InitServiceModules(OPCO.ServiceModules sms)
		{
			if (sms.Modules.Count == 0)
			{
				sms.Modules.Clear();
				sms.Add(RankModuleType.MVNOConnect, false, L0ModuleVisibility.visibleToUser, false, false, 0);
				sms.Add(RankModuleType.WLANScan, true, L0ModuleVisibility.visibleToUser, true, true, 1);
				sms.Add(RankModuleType.HotspotHandler, true, L0ModuleVisibility.visibleToUser, true, true, 2);
				sms.Add(RankModuleType.BitmapHandler, true, L0ModuleVisibility.visibleToUser, true, true, 3);
				sms.Add(RankModuleType.BestWLANEntries, true, L0ModuleVisibility.visibleToUser, true, true, 4);
			}
		}

		#endregion
		
	}

	/// <summary>
	/// Named window positions backed by WindowsSettings; filename appears only in the exception
	/// raised on error.
	/// </summary>
	public class PreferredLocation
	{
		private WindowsSettings windowsSettings;
		private Logger lg;
		private string filename;

		public PreferredLocation(string filename, WindowsSettings windowsSettings)
		{
			this.lg = Diagnostic.Logger;
			this.filename = filename;
			this.windowsSettings = windowsSettings;
		} 

		/// <summary>
		/// An unknown name is added with loc's coordinates. An invalid stored position falls back
		/// to loc without being saved. A new Location is returned, so caller edits leave the stored
		/// entry unchanged.
		/// </summary>
		public Location Read(Location loc)
		{
			if (loc == null) return null;
			try
			{
				if (!windowsSettings.Exist(loc))
				{
					windowsSettings.Add(loc.Name, loc.X, loc.Y);
					lg.Log(TraceLevel.Verbose, "GetPreferredLocation: NEW " + loc);
				}
				Location current = windowsSettings[loc.Name];
				if (!windowsSettings.IsLocationValid(current))
				{
					current = new Location(loc.Name, loc.X, loc.Y);
				}
				lg.Log(TraceLevel.Verbose, "GetPreferredLocation: " + current);
				Location newLoc = new Location(current.Name, current.X, current.Y);
				return newLoc;
			}
			catch (Exception ex)
			{
				lg.Log(TraceLevel.Error, ex, "GetPreferredLocation");
				throw new OneParamException("GetPreferredLocation", MessageID.XmlFileError, filename);
			}
		}

		/// <summary>
		/// Copies loc's name and coordinates into the entry returned by the indexer, adding the
		/// entry first if absent; nothing is written to a file here.
		/// </summary>
		public void Save(Location loc)
		{
			if (loc == null) return;
			try
			{
				if (!windowsSettings.Exist(loc))
				{
					windowsSettings.Add(loc.Name, loc.X, loc.Y);
					lg.Log(TraceLevel.Verbose, "SavePreferredLocation: NEW " + loc);
				}
				Location current = windowsSettings[loc.Name];
				current.Name = loc.Name;
				current.X = loc.X;
				current.Y = loc.Y;
				lg.Log(TraceLevel.Verbose, "SavePreferredLocation: " + current);
			}
			catch (Exception ex)
			{
				lg.Log(TraceLevel.Error, ex, "SavePreferredLocation");
				throw new OneParamException("SavePreferredLocation", MessageID.XmlFileError, filename);
			}
		}

		/// <summary>
		/// Read and Save use whichever instance is set here at call time.
		/// </summary>
		public WindowsSettings WindowsSettings
		{
			get { return windowsSettings; }
			set { windowsSettings = value; }
		}
	}
}
