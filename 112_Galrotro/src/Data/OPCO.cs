/*
 * Holds one operator profile as a tree of XML-serializable settings objects, and applies a few
 * rules that cut across them. The root constructor creates every section with its defaults, so a
 * new profile is complete before any XML is read into it. The nested classes hold the settings for
 * each area, offer lookups by name, account, bearer or index, and build ToString dumps that the
 * root ToString joins into one trace. AdjustPrograms reads the SMS and USSD switches in Features
 * and turns off the programs, balance, voucher, own-number and special-message entries that need a
 * disabled channel. RemoveSpecialIncomingSMS passes an incoming SMS through a fixed chain of
 * handlers. The anchor-point and subscription checks poll an HTTP server and match the reply
 * against regular expressions to give a three-valued result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Serialization;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.LogEngine;

namespace Galrotro.Data
{
	/// <summary>
	/// Root of the profile. The sections are public read/write properties, so XmlSerializer fills
	/// them from the profile XML. Members that are computed from other data (HasContract,
	/// HasPrepaid, HasWebSession, HasUltraCard, MarketSegmentList, UssdApi) carry XmlIgnore or have
	/// no setter, so they never show up in the serialized form.
	/// </summary>
	[Serializable]
	public class OPCO
	{
		/// <summary>
		/// Used only as the starting value of MiscData.GlobalWiFiUrl; a profile that supplies its
		/// own URL overwrites it after construction.
		/// </summary>
		private const string GlobalWiFiDefaultUrl = "http://hotspotfinder.operator.example?lang=en&amp;platform=misalia&amp;service_id=2";

		#region subitems

		/// <summary>
		/// Switches for the feature areas, plus network-search timeouts, an alerts path and the
		/// SMS/USSD communication modes that AdjustPrograms reads.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class Feature
		{
			/// <summary>
			/// Defaults: every bool switch is on except DialUp and PowerOn. Both search timeouts
			/// start at 360. AlertsPath starts empty rather than null, so ToString and string
			/// callers get a value. Both channels start as Communication.On, the one value that
			/// makes AdjustPrograms leave all SMS and USSD entries alone.
			/// </summary>
			public Feature()
			{
				this.ABC = true;
				this.LAN = true;
				this.WWAN = true;
				this.WLAN = true;
				this.SMS = true;
				this.VPN = true;
				this.DialUp = false;
				this.SavePIN = true;
				this.PowerOn = false;
				this.Ipv6 = true;
				this.NetworkSearchTimeout = 360;
				this.NetworkSearchTimeoutAuto = 360;
				this.AlertsPath = string.Empty;
				this.SmsCommunication = Communication.On;
				this.UssdCommunication = Communication.On;
			}

			public bool ABC { get; set; }
			public bool LAN { get; set; }
			public bool WWAN { get; set; }
			public bool WLAN { get; set; }
			public bool SMS { get; set; }
			public bool VPN { get; set; }
			public bool DialUp { get; set; }
			public bool SavePIN { get; set; }
			public bool PowerOn { get; set; }
			public bool Ipv6 { get; set; }
			public int NetworkSearchTimeout { get; set; }
			public int NetworkSearchTimeoutAuto { get; set; }

			/// <summary>
			/// Computed from three conditions and has no setter, so XmlSerializer does not write
			/// it. All three must hold: WLAN and ABC are both true, and WlanApiHandler reports the
			/// WlanApi variant. If ABC is false, the result is false even when WLAN is on.
			/// </summary>
			[Browsable(false)]
			public bool ShowWiFi
			{
				get
				{
					if (this.WLAN == true
					&& WlanApiHandler.WlanApiVersion == WlanApiType.WlanApi
					&& this.ABC == true)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
			}

			public string AlertsPath { get; set; }

			public Communication SmsCommunication { get; set; }
			public Communication UssdCommunication { get; set; }

			public override string ToString()
			{
				return "Features: " + 
					"ABC|LAN|WWAN|WLAN|Ipv6=" + FormatHandler.TF(this.ABC) + "|" + FormatHandler.TF(this.LAN) + "|" + FormatHandler.TF(this.WWAN) + "|" + FormatHandler.TF(this.WLAN) + "|" + FormatHandler.TF(this.Ipv6) + Environment.NewLine
					+ " SMS|VPN|DialUp|SavePIN|PowerOn=" + FormatHandler.TF(this.SMS) + "|" + FormatHandler.TF(this.VPN) + "|" + FormatHandler.TF(this.DialUp) + "|" + FormatHandler.TF(this.SavePIN) + "|" + FormatHandler.TF(this.PowerOn) + "|" + Environment.NewLine
					+ " NetSearch=" + this.NetworkSearchTimeout + "|" + this.NetworkSearchTimeoutAuto
					+ ";AlertsPath=" + this.AlertsPath
					+ "Sms/Ussd=" + SmsCommunication + "/" + UssdCommunication;
			}
		}


		/// <summary>
		/// Inbuilt APN accounts of the profile. The three indexers are marked XmlIgnore, so only
		/// SwitchMarketSegment, the APN list and the roaming partners are read from or written to
		/// XML.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class Apns
		{
			/// <summary>
			/// Both collections are created here, so the indexers, FindAPN and ToString can
			/// enumerate them on a profile that has no APN or roaming entries.
			/// </summary>
			public Apns()
			{
				this.SwitchMarketSegment = true;
				this.RoamingPartners = new RoamingPartner();
				this.ApnAccounts = new List<WWANProfile>();
			}

			/// <summary>
			/// Returns the first profile whose Name equals op exactly (ordinal, case-sensitive
			/// string equality), or null when none matches; later entries with the same name are
			/// never reached.
			/// </summary>
			[Browsable(false)]
			[XmlIgnore()]
			public WWANProfile this[string op]
			{
				get
				{
					foreach (WWANProfile apn in this.ApnAccounts)
					{
						if (apn.Name == op)
						{
							return apn;
						}
					}
					return null;
				}
			}

			/// <summary>
			/// The range check runs before the list is touched, so a bad index such as -1, or Count
			/// on a two-entry list (2), throws ArgumentOutOfRangeException with the parameter name
			/// "index".
			/// </summary>
			[XmlIgnore()]
			public WWANProfile this[int index]
			{
				get
				{
					if (index < 0 || index >= this.ApnAccounts.Count)
					{
						throw new ArgumentOutOfRangeException("index");
					}
					return this.ApnAccounts[index];
				}
			}

			/// <summary>
			/// Skips profiles whose APN is null or empty. Example: with two Contract entries, the
			/// first with APN "" and the second with APN "x", the second is returned. FindAPN uses
			/// the same test, so HasContract is true exactly when this indexer returns non-null for
			/// Contract.
			/// </summary>
			[Browsable(false)]
			[XmlIgnore()]
			public WWANProfile this[AccountType acc]
			{
				get
				{
					foreach (WWANProfile apn in this.ApnAccounts)
					{
						if (apn.Account == acc && string.IsNullOrEmpty(apn.APN) == false)
						{
							return apn;
						}
					}
					return null;
				}
			}

			[XmlAttribute("SwitchMarketSegment")]
			public bool SwitchMarketSegment { get; set; }

			/// <summary>
			/// Each profile is written as a repeated APN element directly inside the Apns element,
			/// with no extra wrapper element around the list.
			/// </summary>
			[XmlElement("APN", typeof(WWANProfile))]
			public List<WWANProfile> ApnAccounts { get; set; }

			[Browsable(false)]	/// internal values
			public RoamingPartner RoamingPartners { get; set; }

			/// <summary>
			/// Writes the market-segment switch, then one line per APN profile, then the roaming
			/// partners only when the partner list exists and is not empty.
			/// </summary>
			public override string ToString()
			{
				StringBuilder sb = new StringBuilder(200);
				sb.AppendLine(";Switch MS=" + FormatHandler.TF(this.SwitchMarketSegment));
				foreach (WWANProfile wp in this.ApnAccounts)
				{
					sb.AppendLine(wp.ToString());
				}
				if (this.RoamingPartners != null && this.RoamingPartners.Plmn.Count > 0)
				{
					sb.Append("--RoamingPartners: " + this.RoamingPartners.ToString());
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// Maps the three known account types to their Has properties; any other AccountType value
		/// yields false. Each property scans the APN list, so every call walks the list once.
		/// </summary>
		public bool HasInbuiltAPN(AccountType ac)
		{
			switch (ac)
			{
				case AccountType.Contract:
					return (HasContract);

				case AccountType.Prepaid:
					return (HasPrepaid);

				case AccountType.WebSessions:
					return (HasWebSession);
			}
			return (false);
		}

		/// <summary>
		/// All three cases delegate to the AccountType indexer, which returns null when no entry of
		/// that account has a non-empty APN. Any other account type returns null directly.
		/// </summary>
		public WWANProfile GetInbuiltAPN(AccountType ac)
		{
			switch (ac)
			{
				case AccountType.Contract:
					return (this.ApnList[ac]);

				case AccountType.Prepaid:
					return (this.ApnList[ac]);

				case AccountType.WebSessions:
					return (this.ApnList[ac]);
			}
			return (null);
		}

		/// <summary>
		/// Computed on every read from ApnList and never serialized. NumberOfAccounts and
		/// HasAccounts combine the three of them.
		/// </summary>
		[XmlIgnore()]
		[Browsable(false)]
		public bool HasContract
		{
			get
			{
				return (FindAPN(AccountType.Contract));
			}
		}

		[Browsable(false)]
		[XmlIgnore()]
		public bool HasPrepaid
		{
			get
			{
				return (FindAPN(AccountType.Prepaid));
			}
		}

		[Browsable(false)]
		[XmlIgnore()]
		public bool HasWebSession
		{
			get
			{
				return (FindAPN(AccountType.WebSessions));
			}
		}

		/// <summary>
		/// Reads ApnList.ApnAccounts with no null check, so it relies on ApnList being set, which
		/// the constructor does. The rule (matching account and non-empty APN) matches the
		/// AccountType indexer of Apns.
		/// </summary>
		private bool FindAPN(AccountType account)
		{
			foreach (WWANProfile wwan in ApnList.ApnAccounts)
			{
				if (wwan.Account == account && string.IsNullOrEmpty(wwan.APN) == false)
				{
					return (true);
				}
			}
			return (false);
		}

		/// <summary>
		/// Null-safe: a missing UltraCard section counts as not having one. AdjustPrograms uses
		/// this before it disables UltraCard.
		/// </summary>
		[XmlIgnore()]
		[Browsable(false)]
		public bool HasUltraCard
		{
			get
			{
				return (UltraCard != null && UltraCard.Enabled);
			}
		}

		/// <summary>
		/// Miscellaneous GUI settings. The class extends CommonGuiSettings, so the start, exit,
		/// tooltip, ribbon and GlobalWiFi values sit at the same XML level, and ToString appends
		/// the base dump at the end.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class MiscData : CommonGuiSettings
		{
			private AdvancedWindowSettings advancedWindowSettings;
			/// <summary>
			/// The defaults put the message panel in the advanced window, start the program when a
			/// device is plugged in but keep it running when one is unplugged, and create every
			/// nested settings object so ToString never meets a null from a fresh instance.
			/// </summary>
			public MiscData()
			{
				this.MessagePanel = MessagePanelLocation.AdvancedWindow;
				this.SwitchingWindowsSettings = new SwitchingWindowsSettings();
				this.CustomViewSettings = new CustomViewSettings();
				this.StartWhenDevicePluggedIn = true;
				this.ExitWhenDeviceUnplugged = false;
				this.GlobalWiFiUrl = GlobalWiFiDefaultUrl;
				this.AdvancedWindowSettings = new AdvancedWindowSettings();
			}
			[TypeConverter(typeof(FlagsEnumConverter))]
			public MessagePanelLocation MessagePanel { get; set; }

			[XmlElement("SwitchingWindows", typeof(SwitchingWindowsSettings))]
			[Browsable(false)]
			public SwitchingWindowsSettings SwitchingWindowsSettings { get; set; }

			[Browsable(false)]
			[XmlElement("CustomView", typeof(CustomViewSettings))]
			public CustomViewSettings CustomViewSettings
			{
				get;
				set;
			}

			public bool StartWhenDevicePluggedIn { get; set; }

			[Browsable(false)]
			public bool ExitWhenDeviceUnplugged { get; set; }

			public string GlobalWiFiUrl { get; set; }

			/// <summary>
			/// Backed by an explicit field rather than an auto-property; the stored object is
			/// returned as is, with no copy.
			/// </summary>
			[XmlElement("AdvancedWindow", typeof(AdvancedWindowSettings))]
			[Browsable(false)]
			public AdvancedWindowSettings AdvancedWindowSettings
			{
				get { return advancedWindowSettings; }
				set { advancedWindowSettings = value; }
			}

			public override string ToString()
			{
				return "DevIn|Out=" + FormatHandler.TF(this.StartWhenDevicePluggedIn) + "|" + FormatHandler.TF(this.ExitWhenDeviceUnplugged) +
					";MessagePanel=" + this.MessagePanel + Environment.NewLine +
					this.SwitchingWindowsSettings + Environment.NewLine +
					this.CustomViewSettings + Environment.NewLine +
					"GWiFiUrl: " + GlobalWiFiUrl + Environment.NewLine +
					this.AdvancedWindowSettings +
					base.ToString();
			}
		}

		/// <summary>
		/// Always-best-connected settings: browser URLs, national and international roaming
		/// profiles, preferred WLANs, switching rules, auto-VPN, subscription, QoS and WISPr. The
		/// constructor creates every child, and ToString relies on that: it calls Qos.ToString()
		/// and Wispr.ToString() directly.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class AlwaysBestConnectedDef
		{
			public AlwaysBestConnectedDef()
			{
				this.WWanOpenBrowserUrl = string.Empty;
				this.WLanOpenBrowserUrl = string.Empty;
				this.National = new RoamingSpecificDef();
				this.International = new RoamingSpecificDef();
				this.PrefWlans = new PreferredWlans();
				this.SwitchingBehaviour = new SwitchingBehaviourDef();
				this.AutoVpn = new AutoVpnDef();
				this.Subscription = new SubscriptionDef();
				this.Qos = new QosDef();
				this.Wispr = new WisprDef();
			}
			public string WWanOpenBrowserUrl { get; set; }
			public string WLanOpenBrowserUrl { get; set; }
			public PreferredWlans PrefWlans { get; set; }
			public SwitchingBehaviourDef SwitchingBehaviour { get; set; }
			public AutoVpnDef AutoVpn { get; set; }
			public SubscriptionDef Subscription { get; set; }

			public RoamingSpecificDef National { get; set; }
			public RoamingSpecificDef International { get; set; }
			/// <summary>
			/// Stored under the element name QoS rather than the property name.
			/// </summary>
			[XmlElement("QoS")]
			public QosDef Qos { get; set; }

			public WisprDef Wispr { get; set; }

			public override string ToString()
			{
				return "ABC WWan|WlanOpenBrowserUrl=" + this.WWanOpenBrowserUrl + " " + this.WLanOpenBrowserUrl + Environment.NewLine +
					"->National=" + this.National + Environment.NewLine +
					"->International=" + this.International + Environment.NewLine +
					"->PrefWlans=" + this.PrefWlans + Environment.NewLine +
					"->Switching=" + this.SwitchingBehaviour + Environment.NewLine +
					"->AutoVpn=" + this.AutoVpn + Environment.NewLine +
					this.Subscription + Environment.NewLine +
					this.Qos.ToString() + Environment.NewLine +
					this.Wispr.ToString();
			}


			/// <summary>
			/// Takes the bearer order from the national profile when not roaming and from the
			/// international one when roaming. The call goes through ServiceModules.BearerTypes,
			/// which sorts that profile's module list in place, so the stored order changes as a
			/// side effect.
			/// </summary>
			public List<RankModuleType> BearerPrio(bool roaming)
			{
				if (roaming == false)
				{
					return (National.Modules.BearerTypes());
				}
				else
				{
					return (International.Modules.BearerTypes());
				}
			}
		}

		/// <summary>
		/// The constructor sets nothing, so all five switches start false until the profile enables
		/// them.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class AutoVpnDef
		{
			public AutoVpnDef()
			{
			}
			public bool VpnGlobal { get; set; }
			public bool WWAN { get; set; }
			public bool WebSessions { get; set; }
			public bool PreferredWlan { get; set; }
			public bool OtherWlan { get; set; }
			public override string ToString()
			{
				return "AutoVPN:Global|WWAN|WS|PrefWLAN|OtherWLAN=" + FormatHandler.TF(VpnGlobal) + "|" + FormatHandler.TF(WWAN) + "|" + FormatHandler.TF(WebSessions) + "|" + FormatHandler.TF(this.PreferredWlan) + "|" + FormatHandler.TF(OtherWlan);
			}
		}

		/// <summary>
		/// Describes an HTTP probe: the server URL, a latency used both as the request timeout and
		/// as the retry window, and a pattern the response body must match.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public sealed class AnchorPointDef
		{
			/// <summary>
			/// Three outcomes. A reply whose body matches the pattern gives True. A reply that does
			/// not match gives False at once, with no retry. Only exceptions lead to a retry, once
			/// per second, until the window has passed, and then the result is Unknown. A slow
			/// server that throws therefore costs up to about Latency seconds plus one request
			/// timeout.
			/// </summary>
			public TFU CheckAnchorPoint()
			{
				string method = "CheckAnchorPoint()";
				logger.Log(TraceLevel.Verbose, method + "enter =>");
				// The regex is built once per instance and cached; later changes to
				// ResponsePattern do not change the cached regex. With the default empty pattern,
				// the regex matches any response.
				if (this.regex == null)
				{
					this.regex = new Regex(this.ResponsePattern, RegexOptions.Singleline | RegexOptions.CultureInvariant);
				}
				logger.Log(TraceLevel.Verbose, method + "regex = {0}", this.regex);
				long tickCount;
				// Deadline for retries: the current tick count plus 1000 times Latency. With the
				// default Latency of 10, the deadline is 10000 ticks after the call starts.
				tickCount = Galrotro.Base.Contracts.TickProvider.GetTickCount() + (long)(1000 * this.Latency);

				while (true)
				{
					try
					{
						// Latency is also passed as the request timeout, so one attempt and the
						// whole retry window use the same number.
						string urlResponse = HttpHandler.GetUrlResponse(this.Server, null, null, this.Latency);
						if (regex.IsMatch(urlResponse))
						{
							logger.Log(TraceLevel.Info, method + "exit => success; return true");
							return (TFU.True);
						}
						else
						{
							logger.Log(TraceLevel.Warning, method + "exit => warning: Server = " + this.Server
								+ Environment.NewLine + "ResponsePattern = " + this.ResponsePattern
								+ Environment.NewLine + "UrlResponse = " + urlResponse);
							return (TFU.False);
						}
					}
					catch (Exception exception)
					{
						// The deadline is checked only after a failure, so at least one request is
						// always made, and one more may start just before the deadline passes.
						logger.Log(TraceLevel.Warning, exception, method);
						if (Galrotro.Base.Contracts.TickProvider.GetTickCount() > tickCount)
						{
							break;/// no further wait for result !
						}
						System.Threading.Thread.Sleep(1000);
						continue;
					}
				}
				logger.Log(TraceLevel.Info, method + "exit => warning; return unknown");
				return (TFU.Unknown);
			}
			public string Server { get; set; }
			[XmlAttribute("Latency")]
			public int Latency { get; set; }
			[XmlAttribute("ResponsePattern")]
			public string ResponsePattern { get; set; }
			/// <summary>
			/// Chains to the three-argument constructor with latency 10 and an empty server and
			/// pattern, which is also what XmlSerializer starts from before it applies the
			/// attributes.
			/// </summary>
			public AnchorPointDef()
				: this(10, string.Empty, string.Empty)
			{
			}
			public AnchorPointDef(int latency, string server, string responsePattern)
			{
				this.Latency = latency;
				this.Server = server;
				this.ResponsePattern = responsePattern;
			}

			/// <summary>
			/// Static, so all anchor points share one logger.
			/// </summary>
			private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.VERBOSE, "*APD*");
			/// <summary>
			/// Private, so XmlSerializer does not write it; it holds only the compiled form of
			/// ResponsePattern.
			/// </summary>
			private Regex regex;

			public override string ToString()
			{
				return " Server=" + this.Server +
					" Latency=" + this.Latency +
					" ResponsePattern=" + this.ResponsePattern;
			}
		}

		/// <summary>
		/// GUI settings shared through MiscData: start and exit modes, welcome screen, tooltip
		/// placement, ribbon settings and the GlobalWiFi switch, which starts false.
		/// </summary>
		[Serializable]
		public class CommonGuiSettings
		{
			public CommonGuiSettings()
			{
				this.Start = QualaliaStartMode.Minimized;
				this.Exit = QualaliaExitMode.RestoreContextMenu;
				this.ShowWelcomeScreen = false;
				this.ToolTipLocation = ToolTipLocation.Ribbon | ToolTipLocation.Views;
				this.RibbonSettings = new RibbonSettings();
				GlobalWiFi = false;
			}
			[XmlAttribute("Start")]
			public QualaliaStartMode Start { get; set; }
			[XmlAttribute("Exit")]
			public QualaliaExitMode Exit { get; set; }
			public bool ShowWelcomeScreen { get; set; }
			/// <summary>
			/// XmlSerializer leaves the element out when the value equals this DefaultValue; on
			/// reading, the constructor has already set the same combination, so the value survives
			/// a round trip either way.
			/// </summary>
			[TypeConverter(typeof(FlagsEnumConverter))]
			[DefaultValue(ToolTipLocation.Ribbon | ToolTipLocation.Views)]
			public ToolTipLocation ToolTipLocation { get; set; }
			[XmlElement("Ribbon")]
			[Browsable(false)]
			public RibbonSettings RibbonSettings { get; set; }
			[XmlElement("GlobalWiFi")]
			public bool GlobalWiFi { get; set; }

			public override string ToString()
			{
				return " Start|Exit=" + this.Start + "|" + Exit +
					";ShowWelcomeScreen=" + this.ShowWelcomeScreen.TF() +
					";ToolTipLocation=" + ToolTipLocation +
					Environment.NewLine + this.RibbonSettings +
					";GlobalWiFi=" + this.GlobalWiFi.TF();
			}
		}

		/// <summary>
		/// QoS settings. The algorithm starts at None, the two anchor points are created empty, the
		/// file names are empty and the four integers start at zero.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class QosDef
		{
			public QosDef()
			{
				this.Algorithm = QosAlgorithm.None;
				this.MainServer = new AnchorPointDef();
				this.BackupServer = new AnchorPointDef();

				this.MainServerFile = string.Empty;
				this.BackupServerFile = string.Empty;
			}
			[XmlAttribute("Algorithm")]
			public QosAlgorithm Algorithm { get; set; }
			public int Wwan2WlanBandwidth { get; set; }
			public int Wlan2WwanBandwidth { get; set; }
			public int SuccessTimeout { get; set; }
			public int FailureTimeout { get; set; }
			public AnchorPointDef MainServer { get; set; }
			public AnchorPointDef BackupServer { get; set; }

			public string MainServerFile { get; set; }
			public string BackupServerFile { get; set; }

			/// <summary>
			/// The try/catch turns any failure while formatting, for example a MainServer or
			/// BackupServer set to null by the loaded data, into a string holding the exception
			/// text instead of an exception in the caller's trace.
			/// </summary>
			public override string ToString()
			{
				try
				{
					StringBuilder sb = new StringBuilder(240);
					sb.AppendFormat("QoS:Algorithm={0},Wwan2Wlan={1},Wlan2Wwan={2},Success={3},Failure={4}",
						this.Algorithm,
						this.Wwan2WlanBandwidth, this.Wlan2WwanBandwidth, this.SuccessTimeout, this.FailureTimeout);
					sb.AppendLine();
					sb.Append("MainServer=").AppendLine(this.MainServer.ToString());
					sb.Append("BackupServer=").AppendLine(this.BackupServer.ToString());
					sb.Append("MainServerFile=").AppendLine(MainServerFile);
					sb.Append("BackupServerFile=").AppendLine(BackupServerFile);
					return sb.ToString();
				}
				catch (Exception exc)
				{
					return "ToString=" + exc.ToString();
				}

			}
		}


		/// <summary>
		/// Subscription check settings. Check starts at LicenceCheck.Never and Timeout at 30, with
		/// empty server and patterns.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class SubscriptionDef
		{
			public SubscriptionDef()
			{
				this.Server = string.Empty;
				this.ResultPattern = string.Empty;
				this.LicencePattern = string.Empty;
				this.Check = LicenceCheck.Never;
				this.Timeout = 30;
			}

			private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.SUBSCRIPTION_DEBUG, "*SND*");

			/// <summary>
			/// Asks Server and reads the reply in two steps. If ResultPattern does not match, the
			/// answer is Unknown. If it matches, LicencePattern decides between True and False.
			/// Only exceptions are retried, once per second, until Timeout has run out; after that
			/// the answer is Unknown as well.
			/// </summary>
			public TFU CheckLicence()
			{
				string method = "CheckLicence(): ";
				logger.Log(TraceLevel.Info, method + "enter =>");
				// Both regexes are compiled on every call, so changes to the patterns take effect
				// at the next check. An invalid pattern throws here, before the try, and is not
				// caught by the retry loop.
				Regex resultPattern = new Regex(this.ResultPattern, RegexOptions.Singleline | RegexOptions.CultureInvariant);
				Regex licencePattern = new Regex(this.LicencePattern, RegexOptions.Singleline | RegexOptions.CultureInvariant);

				// Example: with the default Timeout of 30, retries stop once the tick count has
				// passed its start value plus 30000.
				long tickCount = Galrotro.Base.Contracts.TickProvider.GetTickCount() + (long)(1000 * this.Timeout);

				logger.Log(TraceLevel.Info, method + this.ToString());
				while (true)
				{
					try
					{
						string urlResponse = HttpHandler.GetUrlResponse(Server, null, null, this.Timeout);
						// Only the log copy is altered: CR and LF become dots and the text is cut
						// to 256 characters, so a 300-character reply logs its first 256. The
						// patterns still run on the full, unaltered response.
						string content = urlResponse.Replace('\r', '.').Replace('\n', '.');
						if (content.Length > 256)
						{
							content = content.Substring(0, 256);
						}
						logger.Log(TraceLevel.Info, method + "HttpResponce => {0}", content);
						if (resultPattern.IsMatch(urlResponse))
						{
							if (licencePattern.IsMatch(urlResponse))
							{
								logger.Log(TraceLevel.Info, method + "exit => Subscribed");
								return (TFU.True);
							}
							else
							{
								logger.Log(TraceLevel.Info, method + "exit => Unsubscribed");
								return (TFU.False);
							}
						}
						else
						{
							logger.Log(TraceLevel.Info, method + "exit => Unknown (no mobile route)");
							return (TFU.Unknown);
						}
					}
					catch (Exception exception)
					{
						// As in CheckAnchorPoint, the deadline is checked only after a failed
						// attempt, so at least one request is always made.
						logger.Log(TraceLevel.Warning, exception, method);
						if (Galrotro.Base.Contracts.TickProvider.GetTickCount() > tickCount)
						{
							break;
						}
						logger.Log(TraceLevel.Info, method + "Still unknown (exception); retrying...");
						System.Threading.Thread.Sleep(1000);
						continue;
					}
				}
				logger.Log(TraceLevel.Info, method + "exit => Unknown (timeout exception)");
				return (TFU.Unknown);
			}

			public string Server { get; set; }
			public string ResultPattern { get; set; }
			public string LicencePattern { get; set; }
			[XmlAttribute("Check")]
			public LicenceCheck Check { get; set; }
			[XmlAttribute("Timeout")]
			public int Timeout { get; set; }

			public override string ToString()
			{
				return "Subscription => " + "Server=" + this.Server + "; ResultPattern=" + this.ResultPattern + "; LicencePattern=" + this.LicencePattern +
					" ;Check=" + Check + "; Timeout=" + Timeout;
			}
		}

		/// <summary>
		/// Server entry with an address, a latency and a pattern, all stored as XML attributes.
		/// Latency defaults to 10; the strings default to empty.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public sealed class ServerDef
		{
			[XmlAttribute("IpAddress")]
			public string IpAddress { get; set; }
			[XmlAttribute("Latency")]
			public int Latency { get; set; }
			[XmlAttribute("Pattern")]
			public string Pattern { get; set; }

			public ServerDef()
			{
				this.Latency = 10;
				this.IpAddress = string.Empty;
				this.Pattern = string.Empty;
			}

			public override string ToString()
			{
				return "IpAddress=" + IpAddress + ";Latency=" + this.Latency + ";Pattern=" + this.Pattern;
			}
		}

		/// <summary>
		/// Settings for one roaming state (national or international): two anchor points and the
		/// ordered bearer modules.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class RoamingSpecificDef
		{
			private AnchorPointDef anchorPoint1;
			private AnchorPointDef anchorPoint2;

			/// <summary>
			/// The first anchor point gets the empty defaults, while the second gets a preset
			/// server and response pattern with latency 10. A profile that has no AnchorPoint2
			/// element keeps that preset.
			/// </summary>
			public RoamingSpecificDef()
			{
				this.anchorPoint1 = new AnchorPointDef();
				this.anchorPoint2 = new AnchorPointDef(10, "http://www.operator.example", "Galrotro Group Plc");
				this.Modules = new ServiceModules();
			}
			[XmlElement("AnchorPoint1", typeof(AnchorPointDef))]
			public AnchorPointDef AnchorPoint1
			{
				get
				{
					return anchorPoint1;
				}
				set
				{
					anchorPoint1 = value;
				}
			}
			[XmlElement("AnchorPoint2", typeof(AnchorPointDef))]
			public AnchorPointDef AnchorPoint2
			{
				get
				{
					return anchorPoint2;
				}
				set
				{
					anchorPoint2 = value;
				}
			}
			[Browsable(false)]
			public ServiceModules Modules { get; set; }


			/// <summary>
			/// Wrapped in try/catch so that a Modules property set to null by loaded data yields an
			/// error string instead of an exception.
			/// </summary>
			public override string ToString()
			{
				StringBuilder sb = new StringBuilder(40);
				try
				{
					sb.AppendLine("AnchorPoints=" + this.anchorPoint1 + " " + this.anchorPoint2);
					sb.AppendLine("Modules=" + this.Modules.ToString());
					return sb.ToString();
				}
				catch (Exception exc)
				{
					return "RoamingSpecificDef:Error=" + exc.ToString();
				}
			}
		}

		/// <summary>
		/// Ordered list of bearer modules. It is read from repeated Module elements and can be
		/// looked up by position, by bearer type or by the bearer's name.
		/// </summary>
		[Serializable()]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public sealed class ServiceModules
		{
			/// <summary>
			/// The field: target puts NonSerialized on the compiler-generated event field, so
			/// runtime serialization does not try to store the subscribers.
			/// </summary>
			[field: NonSerializedAttribute()]
			public event PropertyChangedEventHandler PropertyChanged;

			/// <summary>
			/// Raises PropertyChanged only when there is a subscriber; with no subscriber, the call
			/// does nothing.
			/// </summary>
			public void NotifyPropertyChanged(string info)
			{
				if (this.PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs(info));
				}
			}

			public ServiceModules()
			{
				this.modules = new List<ServiceModule>();
			}

			private List<ServiceModule> modules;

			/// <summary>
			/// Each entry is written as a repeated Module element directly inside this object's
			/// element.
			/// </summary>
			[XmlElement("Module", typeof(ServiceModule))]
			public List<ServiceModule> Modules
			{
				get
				{
					return modules;
				}
				set
				{
					modules = value;
				}
			}

			/// <summary>
			/// A public GetEnumerator is enough for foreach over a ServiceModules instance. The
			/// class does not implement IEnumerable, so LINQ methods do not apply. Changing the
			/// list while enumerating makes List's enumerator throw.
			/// </summary>
			public IEnumerator<ServiceModule> GetEnumerator()
			{
				foreach (ServiceModule smd in this.modules)
				{
					yield return smd;
				}
			}

			public int Count
			{
				get
				{
					return (this.modules.Count);
				}
			}

			public void Clear()
			{
				this.modules.Clear();
			}

			/// <summary>
			/// Range-checked access by position in the current list order, which BearerTypes may
			/// have changed by sorting.
			/// </summary>
			[XmlIgnore()]
			public ServiceModule this[int index]
			{
				get
				{
					if (index < 0 || index >= this.modules.Count)
					{
						throw new ArgumentOutOfRangeException("index");
					}
					return this.modules[index];
				}
			}

			/// <summary>
			/// Indexer
			/// </summary>
			/// <param name="bearer"></param>
			/// <returns>Module with according bearer type or <b>NULL</b> if no such module exists</returns>
			[XmlIgnore()]
			public ServiceModule this[RankModuleType bearer]
			{
				// Linear scan; the first module whose type matches wins. Add keeps types unique,
				// so at most one module can match.
				get
				{
					foreach (ServiceModule sm in this.modules)
					{
						if (sm.ModuleType == bearer)
						{
							return sm;
						}
					}
					return null;
				}
			}
			// To avoid cross module referencing, the bearer can be given as a string.
			[XmlIgnore()]
			public ServiceModule this[string bearer]
			{
				// Matching compares the enum's ToString name exactly, so the caller must pass the
				// enum member name with the same case; otherwise the result is null.
				get
				{
					foreach (ServiceModule sm in this.modules)
					{
						if (sm.ModuleType.ToString() == bearer)
						{
							return sm;
						}
					}
					return null;
				}
			}

			public List<RankModuleType> BearerTypes()
			{
				// Sorts the stored list itself by Index, so the order of the modules persists
				// after the call. Example: modules with Index 3, 1, 2 come back as the types of
				// Index 1, 2, 3. List.Sort is not stable, so modules with equal Index have no
				// guaranteed order.
				this.modules.Sort(delegate(ServiceModule p1, ServiceModule p2)
				{
					return (p1.Index.CompareTo(p2.Index));
				});
				return (this.modules.ConvertAll<RankModuleType>(delegate(ServiceModule p)
				{
					return (p.ModuleType);
				}));
			}

			/// <summary>
			/// Add a ServiceModule with the specified values
			/// </summary>
			/// <param name="bearer"></param>
			/// <param name="enabled"></param>
			/// <param name="visible"></param>
			/// <param name="autoConnect"></param>
			/// <param name="autoDisconnect"></param>
			/// <param name="index"></param>
			/// <returns>The created ServiceModuleDef</returns>
			public ServiceModule Add(RankModuleType bearer, bool enabled, ModuleVisibility visible, bool autoConnect, bool autoDisconnect, int index)
			{
				// Rule: each bearer type appears at most once. A second Add with the same bearer
				// throws InvalidOperationException and leaves the list unchanged.
				foreach (ServiceModule sm in this.modules)
				{
					if (sm.ModuleType == bearer)
					{
						throw new InvalidOperationException("ServiceModules.Add: Bearer=" + bearer + " already in list!");
					}
				}
				ServiceModule smd = new ServiceModule(bearer, enabled, visible, autoConnect, autoDisconnect, index);
				this.modules.Add(smd);
				return smd;
			}

			/// <summary>
			/// Copy constructor; make a deep copy of the ServiceModuleDef
			/// </summary>
			/// <param name="sm"></param>
			/// <returns>The created ServiceModuleDef</returns>
			public ServiceModule Add(ServiceModule sm)
			{
				// Applies the same duplicate-bearer rule as the other Add, checked against the
				// type of the module passed in.
				foreach (ServiceModule smd in this.modules)
				{
					if (smd.ModuleType == sm.ModuleType)
					{
						throw new InvalidOperationException("ServiceModules.Add: Bearer=" + sm.ModuleType + " already in list!");
					}
				}
				// The ServiceModule copy constructor does not take over Index, so it is copied
				// here; without this line the new entry would have Index 0 and sort first in
				// BearerTypes.
				ServiceModule mdef = new ServiceModule(sm);
				mdef.Index = sm.Index;
				modules.Add(mdef);
				return mdef;
			}

			/// <summary>
			/// Writes one line per module; any formatting failure is returned as text instead of
			/// thrown.
			/// </summary>
			public override string ToString()
			{
				StringBuilder sb = new StringBuilder(300);
				try
				{
					foreach (ServiceModule sm in this.modules)
					{
						sb.AppendLine(sm.ToString());
					}
					return sb.ToString();
				}
				catch (Exception ex)
				{
					return "ServiceModules:Print=" + ex.ToString();
				}
			}
		}


		/// <summary>
		/// One bearer module. Bearer type, visibility, enabled flag, index and expanded state go to
		/// XML attributes; AutoConnect and AutoDisconnect are runtime-only.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class ServiceModule : IRankModule, IServiceModuleExtension
		{
			[XmlAttribute("Bearer")]
			public RankModuleType ModuleType { get; set; }
			[XmlAttribute("Visible")]
			public ModuleVisibility Visible { get; set; }
			[XmlAttribute("Enabled")]
			public bool Enabled { get; set; }
			/// <summary>
			/// Not stored in XML, so a module read from a profile always has AutoConnect and
			/// AutoDisconnect set to true by the parameterless constructor.
			/// </summary>
			[XmlIgnore()]
			public bool AutoConnect { get; set; }
			[XmlIgnore()]
			public bool AutoDisconnect { get; set; }
			[XmlAttribute("Index")]
			public int Index { get; set; }
			[XmlAttribute("Expanded")]
			public bool Expanded { get; set; }

			/// <summary>
			/// Used by XmlSerializer. Visible is given a starting value here, and the XML attribute
			/// then replaces it.
			/// </summary>
			public ServiceModule()
			{
				this.AutoConnect = true;
				this.AutoDisconnect = true;
				this.Visible = ModuleVisibility.Visible;	// Not to be used - Just to Intialize something so that the schema generator doesn't fail
			}

			/// <summary>
			/// Internal, so outside this assembly new modules are created through
			/// ServiceModules.Add, which enforces unique bearers.
			/// </summary>
			internal ServiceModule(RankModuleType bearer, bool enabled, ModuleVisibility visible, bool autoConnect, bool autoDisconnect, int index)
			{
				this.ModuleType = bearer;
				this.Enabled = enabled;
				this.Visible = visible;
				this.AutoConnect = autoConnect;
				this.AutoDisconnect = autoDisconnect;
				this.Index = index;
			}

			/// <summary>
			/// Copies the type, the flags and the visibility, but not Index or Expanded;
			/// ServiceModules.Add(ServiceModule) sets Index on the copy itself.
			/// </summary>
			public ServiceModule(ServiceModule sm)
			{
				this.ModuleType = sm.ModuleType;
				this.Enabled = sm.Enabled;
				this.AutoConnect = sm.AutoConnect;
				this.AutoDisconnect = sm.AutoDisconnect;
				this.Visible = sm.Visible;
			}

			/// <summary>
			/// Updates an existing instance in place, Index included; Expanded is left as it was.
			/// </summary>
			public void CopyPropertiesFromModule(ServiceModule source)
			{
				this.ModuleType = source.ModuleType;
				this.Enabled = source.Enabled;
				this.AutoConnect = source.AutoConnect;
				this.AutoDisconnect = source.AutoDisconnect;
				this.Visible = source.Visible;
				this.Index = source.Index;
			}

			/// <summary>
			/// Treats a missing module and a disabled module the same, so callers can test an
			/// indexer result in one step.
			/// </summary>
			public static bool IsNullOrDisabled(ServiceModule module)
			{
				if (module == null || !module.Enabled)
				{
					return true;
				}
				else
				{
					return false;
				}
			}

			/// <summary>
			/// The bearer name is padded to 14 characters so the columns line up in logs; a name
			/// longer than 14 characters is not cut.
			/// </summary>
			public override string ToString()
			{
				return string.Format("{0}:B={1};Enabled={2};Connect={3};Discon={4};Vis={5}",
					Index,
					ModuleType.ToString().PadRight(14),
					FormatHandler.TF(Enabled), FormatHandler.TF(AutoConnect),
					FormatHandler.TF(AutoDisconnect), Visible.ToString());
			}
		}

		/// <summary>
		/// Switching rules. Persisted members say when to prevent or prompt before a switch and
		/// which modes and timeouts to use; the three XmlIgnore members are runtime flags.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class SwitchingBehaviourDef
		{
			public bool PreventWhenRoaming { get; set; }
			public bool PreventWhenWebSessions { get; set; }
			public bool PreventWhenVpn { get; set; }
			public bool PreventWhenBusy { get; set; }
			public PreventMode PreventWhenIpv4 { get; set; }
			public int PreventWhenNew { get; set; }
			public int GlobalWiFiConnectTimeout { get; set; }
			public SwitchingBehaviourMode SwitchingMode { get; set; }
			public SwitchingBehaviourMode OnButtonSwitchingMode { get; set; }
			public bool RememberOnButtonMode { get; set; }
			public AbcSuspendMethod SuspendMethod { get; set; }
			public int StepDownPeriod { get; set; }
			public bool AutoDisconnectManual { get; set; }

			public bool HasSpecialModeChange { get; set; }

			[XmlIgnore()]
			[Browsable(false)]
			public bool RestrictToNewWwan { get; set; }

			[XmlIgnore()]
			[Browsable(false)]
			public bool ConnectionSpecific { get; set; }
			public bool PromptWhenRoaming { get; set; }
			public bool PromptWhenWebSessions { get; set; }
			public bool PromptWhenVpn { get; set; }
			public bool PromptWhenBusy { get; set; }

			[XmlIgnore()]
			[Browsable(false)]
			public bool RequestDecisionInManualMode { get; set; }

			/// <summary>
			/// Defaults: no prevention, a prompt in each case, IPv4 handled by prompt, automatic
			/// switching and suspend, a step-down period of 120 and a GlobalWiFi connect timeout of
			/// 60.
			/// </summary>
			public SwitchingBehaviourDef()
			{
				this.PreventWhenRoaming = false; ;
				this.PreventWhenWebSessions = false;
				this.PreventWhenVpn = false;
				this.PreventWhenBusy = false;
				this.PreventWhenIpv4 = PreventMode.Prompt;
				this.PreventWhenNew = 0;
				this.GlobalWiFiConnectTimeout = 60;

				this.SwitchingMode = SwitchingBehaviourMode.Automatic;
				this.OnButtonSwitchingMode = SwitchingBehaviourMode.Automatic;

				this.RememberOnButtonMode = false;

				this.SuspendMethod = AbcSuspendMethod.Automatic;
				this.StepDownPeriod = 120;
				this.HasSpecialModeChange = false;
				this.AutoDisconnectManual=false;

				this.PromptWhenRoaming = true;
				this.PromptWhenWebSessions = true;
				this.PromptWhenVpn = true;
				this.PromptWhenBusy = true;
			}

			/// <summary>
			/// Copies every persisted setting from sv. The runtime-only flags RestrictToNewWwan,
			/// ConnectionSpecific and RequestDecisionInManualMode keep this instance's values.
			/// Passing null throws NullReferenceException.
			/// </summary>
			public void Initialize(SwitchingBehaviourDef sv)
			{
				this.PreventWhenBusy = sv.PreventWhenBusy;
				this.PreventWhenIpv4 = sv.PreventWhenIpv4;
				this.PreventWhenNew = sv.PreventWhenNew;
				this.GlobalWiFiConnectTimeout = sv.GlobalWiFiConnectTimeout;
				this.PreventWhenRoaming = sv.PreventWhenRoaming;
				this.PreventWhenWebSessions = sv.PreventWhenWebSessions;
				this.PreventWhenVpn = sv.PreventWhenVpn;
				this.PromptWhenBusy = sv.PromptWhenBusy;
				this.PromptWhenRoaming = sv.PromptWhenRoaming;
				this.PromptWhenWebSessions = sv.PromptWhenWebSessions;
				this.PromptWhenVpn = sv.PromptWhenVpn;

				this.SwitchingMode = sv.SwitchingMode;
				this.OnButtonSwitchingMode = sv.OnButtonSwitchingMode;
				this.RememberOnButtonMode = sv.RememberOnButtonMode;
				this.SuspendMethod = sv.SuspendMethod;
				this.StepDownPeriod = sv.StepDownPeriod;
				this.HasSpecialModeChange = sv.HasSpecialModeChange;
				this.AutoDisconnectManual=sv.AutoDisconnectManual ;
			}

			public override string ToString()
			{
				return "PreventWhen:Roaming|WebSessions|VPN|Busy=" + FormatHandler.TF(this.PreventWhenRoaming) + "|" + FormatHandler.TF(this.PreventWhenWebSessions) + "|" + FormatHandler.TF(this.PreventWhenVpn) + "|" + FormatHandler.TF(this.PreventWhenBusy)
					+ ";PreventWhenIpv4=" + this.PreventWhenIpv4
					+ ";New=" + this.PreventWhenNew
					+ ";GlobalWiFiConnectTimeout=" + this.GlobalWiFiConnectTimeout
					+ ";SwitchingMode=" + this.SwitchingMode
					+ ";SuspendMethod=" + this.SuspendMethod
					+ ";StepDownPeriod=" + this.StepDownPeriod
					+ ";HasSpecialModeChange=" + FormatHandler.TF(this.HasSpecialModeChange)
					+ ";AutoDisconnectManual=" + FormatHandler.TF(this.AutoDisconnectManual)
					+ ";ConnectionSpecific=" + FormatHandler.TF(this.ConnectionSpecific)
					+ ";PromptWhen:Roaming|WebSessions|VPN|Buy=" + FormatHandler.TF(this.PromptWhenRoaming) + "|" + FormatHandler.TF(this.PromptWhenWebSessions) + "|" + FormatHandler.TF(this.PromptWhenVpn) + "|" + FormatHandler.TF(this.PromptWhenBusy)
					+ ";ReqDecMan=" + FormatHandler.TF(this.RequestDecisionInManualMode);
			}
		}

		/// <summary>
		/// TCP tuning values. Optimize starts true, both window sizes start at 262144, Tcp1323Opts
		/// at 3 and the retransmission count at 5.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class TcpSettings
		{
			public bool Optimize { get; set; }
			public int TcpWindowSize { get; set; }
			public int GlobalMaxTcpWindowSize { get; set; }
			public int Tcp1323Opts { get; set; }
			public int TcpMaxConnectRetransmissions { get; set; }

			public TcpSettings()
			{
				this.Optimize = true;
				this.TcpWindowSize = 262144;
				this.GlobalMaxTcpWindowSize = 262144;
				this.Tcp1323Opts = 3;
				this.TcpMaxConnectRetransmissions = 5;
			}

			/// <summary>
			/// Writes only when both conditions hold: the current account is an admin account and
			/// Optimize is set. Otherwise the call does nothing and reports nothing.
			/// </summary>
			public void Write()
			{
				if (AccountHandler.IsAdminAccount() && this.Optimize)
				{
					RegistryData.WriteTCPIPSettings(this.TcpWindowSize, this.GlobalMaxTcpWindowSize, this.Tcp1323Opts, this.TcpMaxConnectRetransmissions);
				}
			}

			public override string ToString()
			{
				return "TCP: Opt=" + this.Optimize.TF() + ";Size= " + this.TcpWindowSize + ";MaxTcpSize: " + this.GlobalMaxTcpWindowSize + ";Opts=" + this.Tcp1323Opts + ";MaxConnRetr= " + this.TcpMaxConnectRetransmissions;
			}
		}

		/// <summary>
		/// Setup-time prompts and defaults. The desktop-shortcut settings are strings set to "yes"
		/// and "no", not booleans. ToString reports only AskMarketSegment.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class SetupSettings
		{
			public bool AskEULA { get; set; }
			[Browsable(false)]
			public bool AskReports { get; set; }
			public bool ReportingEnabled { get; set; }
			public bool AskMarketSegment { get; set; }
			[Browsable(false)]
			public bool AskTcpSettings { get; set; }
			[Browsable(false)]
			public bool AskInstallationPath { get; set; }
			[Browsable(false)]
			public string InstallationPath { get; set; }
			public string DesktopShortcutForMISALIA { get; set; }
			public string DesktopShortcutForSMS { get; set; }

			public SetupSettings()
			{
				this.AskReports = true;
				this.ReportingEnabled = true;
				this.AskMarketSegment = true;
				this.AskTcpSettings = true;
				this.AskInstallationPath = true;
				this.InstallationPath = string.Empty;
				this.AskEULA = true;
				this.DesktopShortcutForMISALIA = "yes";
				this.DesktopShortcutForSMS = "no";
			}

			public override string ToString()
			{
				return "AskMarketSegment=" + this.AskMarketSegment.TF();
			}
		}

		/// <summary>
		/// Reporting switches, stored as XML attributes; only APN starts true, the rest start
		/// false.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class Reporting
		{
			[XmlAttribute("PrivacyDenied")]
			public bool PrivacyDenied { get; set; }
			[XmlAttribute("LAC")]
			public bool LAC { get; set; }
			[XmlAttribute("Cell")]
			public bool Cell { get; set; }
			[XmlAttribute("APN")]
			public bool APN { get; set; }

			public Reporting()
			{
				this.APN = true;
			}

			public override string ToString()
			{
				return "Reporting PrivacyDenied=" + FormatHandler.TF(this.PrivacyDenied) + ";LAC=" + FormatHandler.TF(this.LAC) + ";Cell=" + FormatHandler.TF(this.Cell) + ";APN=" + FormatHandler.TF(this.APN);
			}
		}

		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class SMS
		{
			/// <summary>
			/// Starting values for MaximumMessageValidity and NotificationTime, applied by the
			/// constructor.
			/// </summary>
			public const int MAXIMUM_MESSAGE_VALIDITY = 168;
			public const int NOTIFICATION_TIME = 7;

			[XmlAttribute("NotificationTime")]
			public int NotificationTime { get; set; }
			[XmlAttribute("MessageValidity")]
			public int MaximumMessageValidity { get; set; }
			[XmlAttribute("LeaveCopyOnSIM")]
			public bool LeaveCopyOnSIM { get; set; }
			[XmlAttribute("UseLeaveCopyOnSIM")]
			public UseLeaveCopyOnSIMOption UseLeaveCopyOnSIM { get; set; }

			public SMS()
			{
				this.MaximumMessageValidity = MAXIMUM_MESSAGE_VALIDITY;
				this.NotificationTime = NOTIFICATION_TIME;
				this.UseLeaveCopyOnSIM = UseLeaveCopyOnSIMOption.Yes;
			}

			public override string ToString()
			{
				return "SMS Val=" + this.MaximumMessageValidity + ";NotTime=" + this.NotificationTime +
					";LeaveCopyOnSIM=" + this.LeaveCopyOnSIM + ";UseLeaveCopyOnSIM=" + this.UseLeaveCopyOnSIM;
			}
		}

		/// <summary>
		/// Dial-up settings: a default login suffix and a list of named connections. The
		/// constructor creates both, so ToString can call DialUpConns directly.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class DialUpDef
		{
			private string defaultLoginSuffix;
			private DialUpConnections dialUpConnections;

			[XmlAttribute("DefaultLoginSuffix")]
			public string DefaultLoginSuffix
			{
				get { return defaultLoginSuffix; }
				set { defaultLoginSuffix = value; }
			}

			[XmlElement("DialUpConnections", typeof(DialUpConnections))]
			public DialUpConnections DialUpConns
			{
				get { return dialUpConnections; }
				set { dialUpConnections = value; }
			}

			public DialUpDef()
			{
				this.DefaultLoginSuffix = string.Empty;
				dialUpConnections = new DialUpConnections();
			}

			public override string ToString()
			{
				try
				{
					return "DialUpSettings DefaultLoginSuffix=" + this.DefaultLoginSuffix + Environment.NewLine +
						dialUpConnections.ToString() + Environment.NewLine;
				}
				catch (Exception ex)
				{
					return "ToString=" + ex.ToString();
				}
			}
		}

		/// <summary>
		/// Wraps the dial-up connection list so it is written as repeated DialUpConnection
		/// elements; foreach works through the public GetEnumerator.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class DialUpConnections
		{
			private List<DialUpConnection> dialUpConnections;

			[XmlElement("DialUpConnection", typeof(DialUpConnection))]
			public List<DialUpConnection> DialUpConns
			{
				get { return dialUpConnections; }
				set { dialUpConnections = value; }
			}
			public DialUpConnections()
			{
				this.dialUpConnections = new List<DialUpConnection>();
			}

			public IEnumerator<DialUpConnection> GetEnumerator()
			{
				foreach (DialUpConnection dc in this.dialUpConnections)
				{
					yield return dc;
				}
			}

			[Browsable(false)]
			[XmlIgnore()]
			public DialUpConnection this[string connectionName]
			{
				get
				{
					// Exact, case-sensitive match on Name; the first match wins, and null means no
					// connection of that name.
					foreach (DialUpConnection dc in this.dialUpConnections)
					{
						if (dc.Name == connectionName)
						{
							return dc;
						}
					}
					return null;
				}
			}

			public override string ToString()
			{
				StringBuilder sb;
				try
				{
					sb = new StringBuilder(100);
					foreach (DialUpConnection dc in this.dialUpConnections)
					{
						sb.AppendLine(dc.ToString());
					}
					return (sb.ToString());
				}
				catch (Exception exc)
				{
					return "ToString=" + exc.ToString();
				}
			}
		}
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class DialUpConnection
		{
			private string name;
			private string login;

			[XmlAttribute("Name")]
			public string Name
			{
				get { return name; }
				set { name = value; }
			}
			[XmlAttribute("Login")]
			public string Login
			{
				get { return login; }
				set { login = value; }
			}

			public DialUpConnection()
			{
				this.name = string.Empty;
				this.login = string.Empty;
			}

			/// <summary>
			/// Stores the given values unchanged, so null arguments stay null, unlike the
			/// parameterless constructor, which uses empty strings.
			/// </summary>
			public DialUpConnection(string connectionName, string login)
			{
				this.name = connectionName;
				this.login = login;
			}

			public override string ToString()
			{
				return ("DialUpConnection: Name= " + this.name + "|Login=" + this.login);
			}
		}

		/// <summary>
		/// WISPr settings: algorithm, two anchor points, timeouts, hotspot and logoff URL lists,
		/// user agent and redirect switch. The constructor creates the anchor points and both lists
		/// so ToString can enumerate them.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class WisprDef
		{
			public WisprDef()
			{
				this.Algorithm = WisprAlgorithm.None;
				this.Arbitrary = new AnchorPointDef();
				this.KeepAlive = new AnchorPointDef();
				this.HotspotUrl = new List<string>();
				this.LogoffUrl = new List<string>();
			}
			[XmlAttribute("Algorithm")]
			public WisprAlgorithm Algorithm { get; set; }
			public AnchorPointDef Arbitrary { get; set; }
			public AnchorPointDef KeepAlive { get; set; }
			public int CredentialsTimeout { get; set; }
			public int PollingTimeout { get; set; }
			public int LogoffTimeout { get; set; }
			public int FailureTimeout { get; set; }
			[XmlElement("HotspotUrl")]
			public List<string> HotspotUrl { get; set; }
			[XmlElement("LogoffUrl")]
			public List<string> LogoffUrl { get; set; }

			public string UserAgent { get; set; }
			[XmlAttribute("AllowAutoRedirect")]
			public bool AllowAutoRedirect { get; set; }

			/// <summary>
			/// Writes one line per hotspot and per logoff URL after the scalar values; any failure,
			/// for example a list set to null, is returned as text.
			/// </summary>
			public override string ToString()
			{
				StringBuilder sb;
				try
				{
					sb = new StringBuilder(400);
					sb.AppendFormat("Wispr:Algorithm={0},Credentials={1},Polling={2},Logoff={3},Failure={4}",
						this.Algorithm,
						this.CredentialsTimeout, this.PollingTimeout, this.LogoffTimeout, this.FailureTimeout);
					sb.AppendLine();
					sb.Append("Arbitrary=").AppendLine(this.Arbitrary.ToString());
					sb.Append("KeepAlive=").AppendLine(this.KeepAlive.ToString());
					sb.Append("AllowAutoRedirect=").AppendLine(this.AllowAutoRedirect.ToString());
					foreach (string url in this.HotspotUrl)
					{
						sb.Append("HotspotUrl=").AppendLine(url);
					}
					foreach (string url in this.LogoffUrl)
					{
						sb.Append("LogoffUrl=").AppendLine(url);
					}
					return sb.ToString();
				}
				catch (Exception ex)
				{
					return "ToString=" + ex.ToString();
				}
			}
		}

		/// <summary>
		/// Display strings for the UI. Each getter returns the raw stored value until
		/// InitNetworkString has been called; after that, the getters resolve values through
		/// resources and localisations. Bearer names also go through Nods.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class DisplayName
		{
			private string abc;
			private string homeZone;
			// Generation
			private string g3;
			private string gprs;
			private string gsm;
			// Service
			private string hsdpa;
			private string hsupa;
			private string hspaplus;
			private string edge;
			private string lte;
			private string lteOrG3;
			private string lan;
			private string wlan;
			private string wwan;
			private string webSessionsName;
			private string dialUp;

			private string applicationName;
			private string applicationShortName;

			private string contract;
			private string prepay;

			private string customViewName;
			private string customViewGroupName1;
			private string customViewGroupName2;
			private string customViewGroupName3;

			private string service;
			private string marketSegment;
			private string marketSegmentSelection;

			private string onlineBill;
			private string hspa;
			private string accountMenuName;

			private string globalWiFiProductName;

			/// <summary>
			/// Starts false and is only ever set to true, by InitNetworkString; it decides whether
			/// Text and Nods change their input.
			/// </summary>
			private bool localize;

			/// <summary>
			/// Starts from the shared default strings. Several entries are resource keys with a
			/// %RESX: prefix, which Text passes to Utilities.ReadResource once localisation is on.
			/// OnlineBill and the third group name start empty.
			/// </summary>
			public DisplayName()
			{
				this.localize = false;
				this.Locs = new Localisations();
				this.abc = CommonStrings.DefaultDisplayNameAbc;
				this.homeZone = CommonStrings.DefaultDisplayNameHomeZone;
				this.g3 = CommonStrings.DefaultDisplayName3g;
				this.gsm = CommonStrings.DefaultDisplayNameGsm;
				this.gprs = CommonStrings.DefaultDisplayNameGprs;
				this.hsdpa = CommonStrings.DefaultDisplayNameHsdpa;
				this.hsupa = CommonStrings.DefaultDisplayNameHsupa;
				this.hspaplus = CommonStrings.DefaultDisplayNameHspaplus;
				this.edge = CommonStrings.DefaultDisplayNameEdge;
				this.lte = CommonStrings.DefaultDisplayNameLTE;
				this.lteOrG3 = CommonStrings.DefaultDisplayNameLTEOr3g;
				this.hspa = CommonStrings.DefaultDisplayNameHspa;
				this.lan = CommonStrings.DefaultDisplayNameLan;
				this.wlan = CommonStrings.DefaultDisplayNameWlan;
				this.wwan = CommonStrings.DefaultDisplayNameWwan;
				this.webSessionsName = CommonStrings.DefaultDisplayNameWebSessions;
				this.dialUp = CommonStrings.DefaultDisplayNameDialUp;
				this.NetworkName = new GenericProperties();
				this.Roaming = new GenericProperties();
				this.applicationName = CommonStrings.DefaultDisplayNameMainApplication;
				this.applicationShortName = CommonStrings.DefaultShortDisplayNameMainApplication;
				this.contract = CommonStrings.DefaultDisplayNameContract;
				this.prepay = CommonStrings.DefaultDisplayNamePrepay;
				this.service = CommonStrings.DefaultDisplayNameService;
				this.marketSegment = CommonStrings.DefaultDisplayNameMarketSegment;
				this.marketSegmentSelection = "%RESX:ChooseAccountTypeLabel";
				this.accountMenuName = "%RESX:MyAccount";
				this.customViewName = "%RESX:StrPrepayTabName";
				this.globalWiFiProductName = "Galrotro Global Wi-Fi";
				this.onlineBill = string.Empty;
				this.customViewGroupName1 = "%RESX:StrAccountGroup";
				this.customViewGroupName2 = "%RESX:StrTopupGroup";
				this.customViewGroupName3 = string.Empty;
			}

			public string GlobalWiFiProductName
			{
				get
				{
					// Uses the same Text lookup as the others; the key "GlobalWiFiProductName" is
					// the id used in the localisations.
					return this.Text("GlobalWiFiProductName", this.globalWiFiProductName); ;
				}
				set
				{
					this.globalWiFiProductName = value;
				}
			}
			public string Abc
			{
				get
				{
					return this.Text("Abc", this.abc);
				}
				set
				{
					this.abc = value;
				}
			}
			public string HomeZone
			{
				get
				{
					return this.Text("HomeZone", this.homeZone);
				}
				set
				{
					this.homeZone = value;
				}
			}
			public string GPRS
			{
				get
				{
					// Bearer names such as this one are localised first and then passed through
					// Nods, which may prefix a character depending on the UI culture.
					return this.Nods(Text("GPRS", this.gprs));
				}
				set
				{
					this.gprs = value;
				}
			}
			public string G3
			{
				get
				{
					return this.Nods(Text("G3", this.g3));
				}
				set
				{
					this.g3 = value;
				}
			}
			public string GSM
			{
				get
				{
					return this.Nods(Text("GSM", this.gsm));
				}
				set
				{
					this.gsm = value;
				}
			}
			public string HSDPA
			{
				get
				{
					return this.Nods(Text("HSDPA", this.hsdpa));
				}
				set
				{
					this.hsdpa = value;
				}
			}
			public string EDGE
			{
				get
				{
					return this.Nods(Text("EDGE", this.edge));
				}
				set
				{
					this.edge = value;
				}
			}
			public string LTE
			{
				get
				{
					return this.Nods(Text("LTE", this.lte));
				}
				set
				{
					this.lte = value;
				}
			}
			public string LTEOrG3
			{
				get
				{
					// The localisation id here is "LTE/G3", not the property name; a translation
					// entry must use that id.
					return this.Nods(Text("LTE/G3", this.lteOrG3));
				}
				set
				{
					this.lteOrG3 = value;
				}
			}
			public string HSPA
			{
				get
				{
					return this.Nods(Text("HSPA", this.hspa));
				}
				set
				{
					this.hspa = value;
				}
			}
			public string WebSessionsName
			{
				get
				{
					return this.Text("WebSessionsName", this.webSessionsName);
				}
				set
				{
					this.webSessionsName = value;
				}
			}
			public string HSUPA
			{
				get
				{
					return this.Nods(this.Text("HSUPA", this.hsupa));
				}
				set
				{
					this.hsupa = value;
				}
			}
			public string HSPAPLUS
			{
				get
				{
					return this.Nods(this.Text("HSPAPLUS", this.hspaplus));
				}
				set
				{
					this.hspaplus = value;
				}
			}
			public string LAN
			{
				get
				{
					return this.Text("LAN", this.lan);
				}
				set
				{
					this.lan = value;
				}
			}
			public string WLAN
			{
				get
				{
					return this.Text("WLAN", this.wlan);
				}
				set
				{
					this.wlan = value;
				}
			}
			public string WWAN
			{
				get
				{
					return this.Text("WWAN", this.wwan);
				}
				set
				{
					this.wwan = value;
				}
			}
			public string DialUp
			{
				get
				{
					return this.Text("DialUp", this.dialUp);
				}
				set
				{
					this.dialUp = value;
				}
			}
			public string Contract
			{
				get
				{
					return this.Text("Contract", this.contract);
				}
				set
				{
					this.contract = value;
				}
			}
			public string Prepay
			{
				get
				{
					return this.Text("Prepay", this.prepay);
				}
				set
				{
					this.prepay = value;
				}
			}
			public string Service
			{
				get
				{
					return this.Text("Service", this.service);
				}
				set
				{
					this.service = value;
				}
			}
			public string MarketSegment
			{
				get
				{
					return this.Text("MarketSegment", this.marketSegment);
				}
				set
				{
					this.marketSegment = value;
				}
			}
			public string MarketSegmentSelection
			{
				get
				{
					return this.Text("MarketSegmentSelection", this.marketSegmentSelection);
				}
				set
				{
					this.marketSegmentSelection = value;
				}
			}
			public string OnlineBill
			{
				get
				{
					return this.Text("OnlineBill", this.onlineBill);
				}
				set
				{
					this.onlineBill = value;
				}
			}
			public string AccountMenuName
			{
				get
				{
					return this.Text("AccountMenuName", this.accountMenuName);
				}
				set
				{
					this.accountMenuName = value;
				}
			}
			public string CustomViewName
			{
				get
				{
					return this.Text("CustomViewName", this.customViewName);
				}
				set
				{
					this.customViewName = value;
				}
			}
			public string CustomViewGroupName1
			{
				get
				{
					return this.Text("CustomViewGroupName1", this.customViewGroupName1);
				}
				set
				{
					this.customViewGroupName1 = value;
				}
			}
			public string CustomViewGroupName2
			{
				get
				{
					return this.Text("CustomViewGroupName2", this.customViewGroupName2);
				}
				set
				{
					this.customViewGroupName2 = value;
				}
			}
			public string CustomViewGroupName3
			{
				get
				{
					return this.Text("CustomViewGroupName3", this.customViewGroupName3);
				}
				set
				{
					this.customViewGroupName3 = value;
				}
			}
			public string ApplicationName
			{
				get
				{
					return this.Text("ApplicationName", this.applicationName);
				}
				set
				{
					this.applicationName = value;
				}
			}
			public string ApplicationShortName
			{
				get
				{
					return this.Text("ApplicationShortName", this.applicationShortName);
				}
				set
				{
					this.applicationShortName = value;
				}
			}

			[Browsable(false)]
			public Localisations Locs { get; set; }


			public override string ToString()
			{
				// Reads the backing fields directly, so the dump shows the stored values whether
				// localisation is on or off. It leaves out several names, such as HSPA, LTE/G3 and
				// the contract and prepay names.
				return "Display:" + abc + "," + homeZone
					+ Environment.NewLine + " " + g3 + "," + gprs + "," + hsdpa + "," + edge + "," + hsupa + "," + hspaplus + "," + lte + "," + gsm
					+ Environment.NewLine + " " + webSessionsName + "," + dialUp
					+ Environment.NewLine + " " + lan + "|" + wlan + "|" + wwan + "*"
					+ Environment.NewLine + this.NetworkName
					+ this.Roaming
					+ Environment.NewLine
					+ " AppName=" + this.applicationName;
			}

			public GenericProperties NetworkName { get; set; }
			public GenericProperties Roaming { get; set; }

			/// Once the Program main window was opened, we can trigger loading the translation file
			/// and remember the settings for dynamic applications, so that all following texts
			/// because translated. 
			/// 
			public void InitNetworkString()
			{
				// Nothing in this class sets the flag back to false, so after this call every
				// later read of a Text- or Nods-based property is localised.
				this.localize = true;
			}

			/// <summary>
			/// Roaming may be overruled by business logic
			/// </summary>
			/// <param name="serviceData"></param>

			public bool SetRoaming(ConnectionData serviceData)
			{
				// Starts from the reported roaming flag. When a Roaming entry exists for the
				// carrier id as a decimal string (id 42 is looked up as "42"), its value and the
				// reported flag are passed to Tools.TrueFalse. Without such an entry, or without a
				// Roaming table, the reported flag is returned as is.
				bool roaming = serviceData.Roaming;
				if (this.Roaming != null)
				{
					int id = serviceData.CarrierID;
					GenericProperty cfg = this.Roaming[id.ToString()];
					if (cfg != null)
					{
						return Tools.TrueFalse(cfg.Val, roaming);
					}
				}
				return roaming;
			}

			/// <summary>
			/// When localisation is off, returns text unchanged. When it is on, text is first
			/// resolved through Utilities.ReadResource to a default, and that default is passed
			/// with id to Locs.ReadLocalizedText.
			/// </summary>
			private string Text(string id, string text)
			{
				if (this.localize)
				{
					string def = Utilities.ReadResource(text);
					return this.Locs.ReadLocalizedText(id, def);
				}
				else
				{
					return text;
				}
			}

			private string Nods(string text)
			{
				// Leaves text unchanged when localisation is off, when the UI culture is neutral,
				// or when the culture's digit substitution is anything other than None. Only in
				// the remaining case is one fixed character placed in front of the text.
				if (this.localize)
				{
					System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentUICulture;
					if (ci.IsNeutralCulture || ci.NumberFormat.DigitSubstitution != System.Globalization.DigitShapes.None)
					{
						return text;
					}
					else
					{
						return String.Format("\u206F{0}", text); ;
					}
				}
				else
				{
					return text;
				}
			}
		}

		/// <summary>
		/// Contact details for SIM activation (phone, URL, email); each starts as an empty string.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class SimActivationCheck
		{
			public string Phone { get; set; }
			public string Url { get; set; }
			public string Email { get; set; }

			public override string ToString()
			{
				return "SimActivation Phone=" + this.Phone + ";Url=" + this.Url + ";Email=" + this.Email;
			}

			public SimActivationCheck()
			{
				this.Phone = string.Empty;
				this.Url = string.Empty;
				this.Email = string.Empty;
			}
		}

		/// <summary>
		/// Usage view settings: the view type, a session/monthly selection, a WLAN switch, a
		/// source, an online-bill string and usage limits.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class UsageViewDef
		{
			[field: NonSerializedAttribute()]
			public event PropertyChangedEventHandler PropertyChanged;

			/// <summary>
			/// Private, so only the View setter raises the event.
			/// </summary>
			private void NotifyPropertyChanged(string info)
			{
				if (this.PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs(info));
				}
			}
			private ViewType view;
			/// <summary>
			/// View is assigned through its setter. No handler can be attached yet, so no event
			/// reaches anyone during construction.
			/// </summary>
			public UsageViewDef()
			{
				this.View = ViewType.Default;
				this.SessionAndMonthlySelection = ViewType.None;
				this.Source = string.Empty;
				this.ShowWlan = false;
				this.OnlineBill = string.Empty;
				this.UsageLimits = new Limits();
			}

			public override string ToString()
			{
				return "UsageView=" + this.View + " ShowWlan=" + FormatHandler.TF(this.ShowWlan)
					+ " Source=" + this.Source
					+ " OnlineBill=" + this.OnlineBill + Environment.NewLine
					+ this.UsageLimits.ToString();
			}
			[XmlAttribute("View")]
			public ViewType View
			{
				get
				{
					return view;
				}
				// Setting View to its current value returns early and raises nothing. A real
				// change raises PropertyChanged with the name "ViewType", not "View", and
				// listeners must match on that name.
				set
				{
					if (this.view == value)
					{
						return;
					}
					this.view = value;
					this.NotifyPropertyChanged("ViewType");
				}
			}
			[XmlAttribute("SessionAndMonthlySelection")]
			public ViewType SessionAndMonthlySelection { get; set; }
			[XmlAttribute("ShowWlan")]
			public bool ShowWlan { get; set; }
			public string Source { get; set; }
			public string OnlineBill { get; set; }
			[XmlElement("Limits")]
			public Limits UsageLimits { get; set; }
		}

		/// <summary>
		/// One network entry: the operator code, stored in the Op attribute, and a WebSessions
		/// switch that starts true in the parameterless constructor.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class PLMN
		{
			private string plmn;
			private bool webSessions;

			public PLMN()
			{
				this.plmn = string.Empty;
				this.webSessions = true;
			}

			[XmlAttribute("Op")]
			public string Plmn
			{
				get
				{
					return plmn;
				}
				set
				{
					plmn = value;
				}
			}

			[XmlAttribute("WebSessions")]
			public bool WebSessions
			{
				get
				{
					return webSessions;
				}
				set
				{
					webSessions = value;
				}
			}

			/// <summary>
			/// Sets only the code; webSessions keeps the bool default of false.
			/// </summary>
			public PLMN(string plmn)
			{
				this.plmn = plmn;
			}
			/// <summary>
			/// Joins the code and the flag with no separator, for example "XWS=True" for code X.
			/// </summary>
			public override string ToString()
			{
				return this.plmn + "WS=" + this.webSessions.ToString();
			}
		}

		/// <summary>
		/// List of roaming-partner networks, read from repeated Plmn elements.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class RoamingPartner
		{
			public RoamingPartner()
			{
				this.plmn = new List<PLMN>();
			}
			private List<PLMN> plmn;

			[XmlElement("Plmn", typeof(PLMN))]
			public List<PLMN> Plmn
			{
				get { return plmn; }
				set { plmn = value; }
			}

			[Browsable(false)]	/// internal values
			[XmlIgnore()]
			public string this[string op]
			{
				// Returns the matching stored code, which equals op itself, or null; in effect, a
				// membership test that returns a string.
				get
				{
					foreach (PLMN pl in this.plmn)
					{
						if (pl.Plmn == op)
						{
							return pl.Plmn;
						}
					}
					return null;
				}
			}

			/// <summary>
			/// A null argument throws ArgumentNullException. A missing or empty list gives false.
			/// Otherwise the result is true only when some entry's code equals plmn exactly.
			/// </summary>
			public bool IsRoamingPartner(string plmn)
			{
				if (plmn == null)
				{
					throw new ArgumentNullException("plmn");
				}
				if (this.plmn == null)
				{
					return false;
				}
				if (this.plmn.Count < 1)
				{
					return false;
				}
				foreach (PLMN pl in this.plmn)
				{
					if (pl.Plmn == plmn)
					{
						return true;
					}
				}
				return false;
			}

			public override string ToString()
			{
				StringBuilder sb;
				try
				{
					sb = new StringBuilder(100);
					foreach (PLMN pl in this.plmn)
					{
						sb.Append(" PLMN=").Append(pl.Plmn);
					}
					return (sb.ToString());
				}
				catch (Exception exc)
				{
					return ("Roaming=" + exc.ToString());
				}
			}
		}

		#endregion

		/// <summary>
		/// Applies the communication switches to the dependent sections in two tiers per channel.
		/// Any value other than On turns off the channel's programs, its balance type and its
		/// voucher. Only Off or NotSupported also turns off own-number and all special messages.
		/// Any exception is traced and swallowed, so earlier changes stay in place, and the tracer
		/// is disposed in finally.
		/// </summary>
		public void AdjustPrograms()
		{
			Tracer tracer = new Tracer();
			try
			{
				tracer.WriteTraceLine("Features.SmsCommunication={0}", this.Features.SmsCommunication);
				if (Features != null && Features.SmsCommunication != Communication.On)
				{
					// Disable all the default SMS menu items
					foreach (QualaliaProgram vp in this.OpcoButtons.ProgramList)
					{
						// A program counts as SMS-related if its channel is SMS or its program
						// type is the SMS application; such programs are neither created nor
						// started.
						if (vp.Channel == Galrotro.Base.Contracts.ChannelType.SMS ||
						vp.ProgramType == Galrotro.Data.ApplicationType.SmsApplication)
						{
							tracer.WriteTraceLine("Disabled SMS related program '{0}-{1}'",
								vp.Name, vp.Text);
							vp.CreateIn = Destination.None;
							vp.Mode = StartModus.Never;
						}
					}

					// Check Balance
					if (this.Balance != null && this.Balance.Type == ChannelType.SMS)
					{
						tracer.WriteTraceLine("Disabled SMS Balance");
						this.Balance.Type = ChannelType.None;
					}

					// Check HomeZone
					if (this.HomeZone != null && this.HomeZone.Enabled)
					{
						// In the SMS tier, any enabled HomeZone is turned off without checking its
						// channel. The voucher is turned off only when its outgoing SMS is
						// enabled.
						tracer.WriteTraceLine("Disabled SMS HomeZone");
						this.HomeZone.Enabled = false;
					}

					// Check Voucher
					if (this.Voucher != null && this.Voucher.Enabled &&
					this.Voucher.OutSMS != null && this.Voucher.OutSMS.Enabled)
					{
						tracer.WriteTraceLine("Disabled SMS Voucher");
						this.Voucher.Enabled = false;
					}
				}

				// This stricter tier runs only for Off or NotSupported, so any other value that is
				// not On gets only the changes above. OwnNumber is matched by the literal type
				// string "SMS".
				if (this.Features != null &&
				(this.Features.SmsCommunication == Communication.NotSupported ||
				this.Features.SmsCommunication == Communication.Off))
				{
					// Check Own Number
					if (this.OwnNumber != null && this.OwnNumber.Enabled &&
					this.OwnNumber.Type == "SMS")
					{
						tracer.WriteTraceLine("Disabled SMS OwnNumber");
						this.OwnNumber.Enabled = false;
					}

					// Disable all the outgoing special SMS
					if (this.SpecialSMS != null &&
					this.SpecialSMS.Outgoing != null)
					{
						foreach (OutSMSDef defn in this.SpecialSMS.Outgoing)
						{
							tracer.WriteTraceLine("Disabled SMS {0}:{1}",
								defn.Number, defn.Msg);
							defn.Enabled = false;
						}
					}

					// Disable all the incoming special SMS
					if (this.SpecialSMS != null &&
					this.SpecialSMS.Incoming != null)
						foreach (InSMSDef defn in this.SpecialSMS.Incoming)
						{
							tracer.WriteTraceLine("Disabled SMS {0}:{1}",
								defn.Number, defn.OKPattern);
							defn.Enabled = false;
						}
				}

				tracer.WriteTraceLine("Features.UssdCommunication={0}",
					Features.UssdCommunication);
				// The USSD tiers mirror the SMS ones. Programs match only on the USSD channel, and
				// UltraCard is disabled through the null-safe HasUltraCard check.
				if (Features != null &&
				Features.UssdCommunication != Communication.On)
				{
					// Disable all the default USSD menu items
					foreach (QualaliaProgram vp in this.OpcoButtons.ProgramList)
					{
						if (vp.Channel == ChannelType.USSD)
						{
							tracer.WriteTraceLine("Disabled Ussd related program '{0}-{1}'",
								vp.Name, vp.Text);
							vp.CreateIn = Destination.None;
							vp.Mode = StartModus.Never;
						}
					}

					// Check Balance
					if (this.Balance != null && this.Balance.Type == ChannelType.USSD)
					{
						tracer.WriteTraceLine("Disabled USSD Balance");
						this.Balance.Type = ChannelType.None;
					}

					// Check UltraCard
					if (HasUltraCard)
					{
						tracer.WriteTraceLine("Disabled USSD UltraCard");
						this.UltraCard.Enabled = false;
					}

					// Check Voucher
					if (this.Voucher != null && this.Voucher.Enabled &&
					this.Voucher.OutUssd != null && this.Voucher.OutUssd.Enabled)
					{
						tracer.WriteTraceLine("Disabled USSD Voucher");
						this.Voucher.Enabled = false;
					}
				}

				// As for SMS, own-number, matched by type "USSD", and the special USSD messages
				// are disabled only for Off or NotSupported.
				if (this.Features != null &&
				(this.Features.UssdCommunication == Communication.NotSupported ||
				this.Features.UssdCommunication == Communication.Off))
				{
					// Check Own Number
					if (this.OwnNumber != null && this.OwnNumber.Enabled &&
					this.OwnNumber.Type == "USSD")
					{
						tracer.WriteTraceLine("Disabled USSD OwnNumber");
						this.OwnNumber.Enabled = false;
					}

					// Disable all the outgoing special USSD
					if (this.SpecialUssd != null &&
					this.SpecialUssd.Outgoing != null)
						foreach (OutUssdDef defn in this.SpecialUssd.Outgoing)
						{
							tracer.WriteTraceLine("Disabled USSD {0}:{1}",
								defn.Number, defn.Msg);
							defn.Enabled = false;
						}

					// Disable all the incoming special USSD
					if (this.SpecialUssd != null &&
					this.SpecialUssd.Incoming != null)
						foreach (InUssdDef defn in this.SpecialUssd.Incoming)
						{
							tracer.WriteTraceLine("Disabled USSD {0}",
								defn.OKPattern);
							defn.Enabled = false;
						}
				}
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
		/// Returns true when one handler in the chain claims the message and it is not marked for
		/// the inbox. It returns false with info set to the notification text when the match is
		/// marked InBox, and false with empty info when nothing matches. Exceptions are traced and
		/// rethrown, and the tracer is disposed either way.
		/// </summary>
		public bool RemoveSpecialIncomingSMS(string phone, string message,
		DateTime timeSent, MobileConnectProfile mcp, MessageClass isClass,
		out string info)
		{
			Tracer _trace = new Tracer(isClass);
			_trace.WriteTraceLine("Voucher.Busy =" + Voucher.Busy +
				" OwnNumber.Busy=" + OwnNumber.Busy + " Balance.Busy=" + Balance.Busy);
			try
			{
				info = string.Empty;

				InSMSDef sms = null;

				/// first chance: OwnNumber works only once!
				///
				if (OwnNumber != null && OwnNumber.Enabled
				&& OwnNumber.Busy == false
				&& OwnNumber.TypeCurrent == ChannelType.SMS)
				{
					// An own-number check that is not busy catches unsolicited number messages
					// first; a match is only traced and ends the chain.
					sms = OwnNumber.IsMSISDN(phone, message, mcp, OpcoData.SmscPhonePrefix, OpcoData.SmscTrunkPrefix, isClass);
					if (sms != null)
					{
						_trace.WriteTraceLine("Unsolicited MSISDN received, is not stored, no further actions");
					}
				}
				// The voucher, the busy own-number check and the balance are asked only while they
				// are busy and on the SMS channel. HomeZone is asked whenever it is enabled. The
				// order of these checks decides which section claims a message that fits several.
				if (sms == null && Voucher != null && Voucher.Enabled
				&& Voucher.Busy == true && Voucher.Type == ChannelType.SMS)
				{
					sms = Voucher.IsResponse(phone, message, mcp, isClass);
				}
				if (sms == null && HomeZone != null && HomeZone.Enabled)
				{
					sms = HomeZone.IsHomeZoneSMS(phone, message, mcp, isClass);
				}
				if (sms == null && OwnNumber != null && OwnNumber.Enabled
				&& OwnNumber.Busy == true && OwnNumber.TypeCurrent == ChannelType.SMS)
				{
					sms = OwnNumber.IsMSISDN(phone, message, mcp, OpcoData.SmscPhonePrefix, OpcoData.SmscTrunkPrefix, isClass);
					if (sms != null)
					{
						// Clears the busy flag on a match, so a requested number reply is consumed
						// only once.
						OwnNumber.Busy = false;
					}
				}
				if (sms == null && this.Balance != null
				&& this.Balance.Type != ChannelType.None 
				&& this.Balance.Busy == true
					&& this.Balance.Type == ChannelType.SMS)
				{
					sms = this.Balance.IsResponse(phone, message, mcp, isClass);
				}
				if (sms == null)
				{
					// When no earlier handler matches, the special SMS definitions are tried and
					// then the update definitions, as the final step; only these two receive
					// timeSent.
					sms = this.SpecialSMS.IncomingSms(phone, message, timeSent, mcp, isClass);
				}
				if (sms == null)
				{	/// this is the last chance
					///
					sms = this.SpecialUpdates.IncomingSms(phone, message, timeSent, mcp, isClass);
				}
				if (sms == null)
				{
					return (false);
				}
				else
				{
					// A matched message marked InBox is reported as not removed, and its
					// notification text goes to the caller through info.
					if (sms.InBox)
					{
						info = sms.Notification.ToString();
						return (false);
					}
					return (true);
				}
			}
			catch (Exception exception)
			{
				_trace.WriteErrorLine(exception);
				throw;
			}
			finally
			{
				_trace.Dispose();
			}

		}

		#region attributes

		/// <summary>
		/// Build Version details
		/// </summary>
		/// 
		public BuildVersion BuildVersionInfo
		{
			get;
			set;
		}

		/// <summary>
		/// Alt. Account Display & Installation Path
		/// </summary>
		/// 
		public OpcoEntry OpcoData
		{
			get;
			set;
		}

		/// <summary>
		/// configuration of available features
		/// </summary>
		public Feature Features
		{
			get;
			set;
		}

		/// <summary>
		/// configuration settings for the use of inbuilt accounts APN
		/// </summary>
		[XmlElement("APNs")]
		public Apns ApnList
		{
			get;
			set;
		}

		/// <summary>
		/// configuration settings corresponding to menu elements
		/// </summary>
		public DisplayName DisplayNames
		{
			get;
			set;
		}

		/// <summary>
		/// configuration settings for the UI
		/// </summary>
		public UsageViewDef UsageView
		{
			get;
			set;
		}

		/// <summary>
		/// Balance
		/// </summary>
		public Balance Balance
		{
			get;
			set;
		}

		/// <summary>
		/// Miscellaneous settings
		/// </summary>
		public MiscData Misc
		{
			get;
			set;
		}

		/// <summary>
		/// TCP settings
		/// </summary>
		public TcpSettings Tcp
		{
			get;
			set;
		}

		/// <summary>
		/// Setup Settings
		/// </summary>
		public SetupSettings Setup
		{
			get;
			set;
		}

		/// <summary>
		/// OPCO specific buttons as QUALALIA programs
		/// </summary>
		public QualaliaPrograms OpcoButtons
		{
			get;
			set;
		}

		/// <summary>
		/// OPCO specific QUALALIA plugins
		/// </summary>
		public QualaliaPlugins OpcoPlugins
		{
			get;
			set;
		}

		/// <summary>
		/// Sim activation
		/// </summary>
		public SimActivationCheck SimActivation
		{
			get;
			set;
		}

		/// <summary>
		/// Reporting
		/// </summary>
		public Reporting ReportingData
		{
			get;
			set;
		}

		/// <summary>
		/// sms settings
		/// </summary>
		public SMS SmsData
		{
			get;
			set;
		}

		/// <summary>
		/// Home Zone
		/// </summary>
		public HomeZoneSettings HomeZone
		{
			get;
			set;
		}

		/// <summary>
		/// Always Best Connected
		/// </summary>
		public AlwaysBestConnectedDef AlwaysBestConnected
		{
			get;
			set;
		}

		/// <summary>
		/// Voucher
		/// </summary>
		public VoucherDef Voucher
		{
			get;
			set;
		}

		/// <summary>
		/// UltraCard
		/// </summary>
		/// 
		public UltraCardDef UltraCard
		{
			get;
			set;
		}

		/// <summary>
		/// DialUp Connections
		/// </summary>
		public DialUpDef DialUpSettings
		{
			get;
			set;
		}

		/// <summary>
		/// OwnNumber
		/// </summary>
		/// 
		public OwnNumberDef OwnNumber
		{
			get;
			set;
		}

		/// <summary>
		/// SpecialSMS
		/// </summary>
		public SpecialSMSDef SpecialSMS
		{
			get;
			set;
		}

		/// <summary>
		/// SpecialUssd
		/// </summary>
		/// 
		public SpecialUssdDef SpecialUssd
		{
			get;
			set;
		}

		/// <summary>
		/// Registration
		/// </summary>
		/// 
		public CommonRegistrationDef Registration
		{
			get;
			set;
		}

        /// <summary>
        /// Current market segment to check account type.
        /// </summary>
        /// 
        [Browsable(false)]
        [XmlIgnore()]
        public MarketSegments MarketSegmentList
        {
            get
            {
                // Returns a new MarketSegments on every read, so changes made to the returned
                // object are lost on the next read.
                return new MarketSegments();
            }
        }

		/// <summary>
		/// L0-ConflictManager
		/// </summary>
		/// 
		public L0ConflictManagerType ConflictManagerType
		{
			get;
			set;
		}

		/// <summary>
		/// XmlDataUpdate
		/// </summary>
		public UpdatesDef SpecialUpdates
		{
			get;
			set;
		}

		/// <summary>
		/// UssdViaApi
		/// </summary>
		[XmlIgnore()]
		[Browsable(false)]
		public UssdViaApi UssdApi
		{
			get;
			set;
		}

		/// <summary>
		/// Creates every section, so a fresh profile has complete defaults and the null checks in
		/// ToString pass for all sections; the conflict manager type starts at None.
		/// </summary>
		public OPCO()
		{
			this.BuildVersionInfo = new BuildVersion();

			this.Features = new Feature();
			this.ApnList = new Apns();
			this.DisplayNames = new DisplayName();
			this.OpcoData = new OpcoEntry();
			this.UsageView = new UsageViewDef();
			this.OpcoButtons = new QualaliaPrograms();
			this.OpcoPlugins = new QualaliaPlugins();
			this.Misc = new MiscData();
			this.Tcp = new TcpSettings();
			this.Setup = new SetupSettings();
			this.SimActivation = new SimActivationCheck();
			this.ReportingData = new Reporting();
			this.SmsData = new SMS();
			this.HomeZone = new HomeZoneSettings();
			this.AlwaysBestConnected = new AlwaysBestConnectedDef();
			this.Voucher = new VoucherDef();
			this.UltraCard = new UltraCardDef();
			this.OwnNumber = new OwnNumberDef();
			this.SpecialSMS = new SpecialSMSDef();
			this.SpecialUssd = new SpecialUssdDef();
			this.DialUpSettings = new DialUpDef();
			this.Registration = new CommonRegistrationDef();
			this.Balance = new Balance();
			this.UssdApi = new UssdViaApi();
			this.ConflictManagerType = L0ConflictManagerType.None;
			this.SpecialUpdates = new UpdatesDef();
		}

		/// <summary>
		/// Counts the inbuilt account kinds that have a non-empty APN, so the result is 0 to 3;
		/// each Has property scans the APN list again.
		/// </summary>
		public int NumberOfAccounts
		{
			get
			{
				int count = 0;
				if (HasContract)
				{
					count++;
				}
				if (HasPrepaid)
				{
					count++;
				}
				if (HasWebSession)
				{
					count++;
				}
				return (count);
			}
		}

		/// <summary>
		/// True only when a contract account exists together with a prepaid or web-session account.
		/// Contract plus prepaid gives true; prepaid plus web-session without contract gives false.
		/// </summary>
		public bool HasAccounts()
		{
			if (HasContract)
			{
				if (HasPrepaid || HasWebSession)
				{
					return true;
				}
			}
			return false;
		}

		#endregion

		/// <summary>
		/// Joins the non-null sections in a fixed order, each with a "--" prefix. Program and
		/// plugin entries are added with Append rather than AppendLine, so they share a line unless
		/// their own text ends with a line break.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder(4000);

			if (this.BuildVersionInfo != null)
			{
				sb.AppendLine("--" + this.BuildVersionInfo.ToString());
			}
			if (this.OpcoData != null)
			{
				sb.AppendLine("--" + this.OpcoData.ToString());
			}
			if (this.ApnList != null)
			{
				sb.AppendLine("--" + this.ApnList.ToString());
			}
			if (this.Features != null)
			{
				sb.AppendLine("--" + this.Features.ToString());
			}
			if (this.DisplayNames != null)
			{
				sb.AppendLine("--" + this.DisplayNames.ToString());
			}
			if (this.UsageView != null)
			{
				sb.AppendLine("--" + this.UsageView.ToString());
			}
			if (this.OpcoButtons != null)
			{
				foreach (QualaliaProgram vp in this.OpcoButtons.ProgramList)
				{
					sb.Append("--" + vp.ToString());
				}
			}
			if (this.OpcoPlugins != null)
			{
				foreach (QualaliaPlugin vp in this.OpcoPlugins.PluginList)
				{
					sb.Append("--" + vp.ToString());
				}
			}
			if (this.Balance != null)
			{
				sb.AppendLine("--" + this.Balance.ToString());
			}
			if (this.Misc != null)
			{
				sb.AppendLine("--" + this.Misc.ToString());
			}
			if (this.Tcp != null)
			{
				sb.AppendLine("--" + this.Tcp.ToString());
			}
			if (this.Setup != null)
			{
				sb.AppendLine("--" + this.Setup.ToString());
			}
			if (this.ReportingData != null)
			{
				sb.AppendLine("--" + this.ReportingData.ToString());
			}
			if (this.SmsData != null)
			{
				sb.AppendLine("--" + this.SmsData.ToString());
			}
			if (this.HomeZone != null)
			{
				sb.AppendLine("--" + this.HomeZone.ToString());
			}
			if (this.AlwaysBestConnected != null)
			{
				sb.AppendLine("--" + this.AlwaysBestConnected.ToString());
			}
			if (this.Voucher != null)
			{
				sb.AppendLine("--" + this.Voucher.ToString());
			}
			if (this.UltraCard != null)
			{
				sb.AppendLine("--" + this.UltraCard.ToString());
			}
			if (this.OwnNumber != null)
			{
				sb.AppendLine("--" + this.OwnNumber.ToString());
			}
			if (this.SpecialSMS != null)
			{
				sb.AppendLine("--" + this.SpecialSMS.ToString());
			}
			if (this.SpecialUssd != null)
			{
				sb.AppendLine("--" + this.SpecialUssd.ToString());
			}
			if (this.DialUpSettings != null)
			{
				sb.AppendLine("--" + this.DialUpSettings.ToString());
			}
			if (this.Registration != null)
			{
				sb.AppendLine("--" + this.Registration.ToString());
			}
			if (this.UssdApi != null)
			{
				sb.AppendLine("--" + this.UssdApi.ToString());
			}
			return sb.ToString();
		}
	}
}
