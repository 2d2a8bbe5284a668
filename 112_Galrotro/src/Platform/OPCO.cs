namespace Galrotro.Platform
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Globalization;
	using System.Xml.Serialization;
	using System.Text;
	using System.Collections;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Threading;
	using System.Text.RegularExpressions;

	using Galrotro.Base.Contracts;
	using Galrotro.Common;
	using Galrotro.Data;
	using Galrotro.LogEngine;
	using AccountType = Galrotro.Data.AccountType;

	/// <summary>
	/// Opco feature and descriptions
	/// a) OpcoData: description of opco and model name
	/// b) OpcoOptions: opco feature set, can be complete or partial and configured with bahavior differing slightly
	/// c) APNs: apn settings for the account types
	/// d) InbuiltParams: backup for application configuration for offline mode
	/// e) Display: display strings and attributes
	/// f) Usage: items to be displayed in the usage page 
	/// g) Buttons: opco specific buttons to be displayed
	/// h) Balance: balance topup settings
	/// i) Misc: anchorpoints, switching behaviour
	/// </summary>
	[Serializable]
	public class OPCO
	{
		#region Opco Feature



		/// <summary>
		/// Switches off the parts of this configuration that send or receive over SMS or USSD,
		/// according to Features.SmsCommunication and Features.UssdCommunication. It changes this
		/// object in place and removes nothing, so ToString and serialization still show the
		/// switched-off entries. Any exception is logged and swallowed, so changes made before the
		/// failure stay in effect.
		/// </summary>
		public void AdjustPrograms()
		{
			using (var tracer = new Tracer())
			{
				try
				{
					// Features is read here before the null tests further down.
					tracer.WriteTraceLine("Features.SmsCommunication={0}", Features.SmsCommunication);

					// The block below runs for every SmsCommunication value other than Disabled.
					if (Features == null ||
						Features.SmsCommunication == L0Communication.Disabled)
					{
						// currently disabled, we can just return
					}
					else
					{
						// Programs are kept in the list and neutralised by clearing CreateIn and
						// Mode, so their names and positions do not change.
						foreach (QualaliaProgram i in this.OpcoButtons.ProgramList)
						{
							// A program counts as SMS-related if either its channel or its program
							// type is SMS.
							if (i.Channel == ChannelType.SMS || i.ProgramType == L0ApplicationType.SMS)
							{
								tracer.WriteTraceLine("Disabled SMS related program '{0}-{1}'", i.Name, i.Text);
								i.CreateIn = L0Destination.None;
								i.Mode = L0StartModus.None;
							}
						}

						// Only a balance that goes over SMS is cleared; a balance using another
						// channel is left alone.
						if (this.Balance != null && this.Balance.Type == ChannelType.SMS)
						{
							tracer.WriteTraceLine("Disabled SMS Balance");
							this.Balance.Type = ChannelType.None;
						}

						// HomeZone is switched off whenever it is enabled, whatever channel it
						// uses.
						if (this.HomeZone != null && this.HomeZone.Enabled == true)
						{
							tracer.WriteTraceLine("Disabled SMS HomeZone");
							this.HomeZone.Enabled = false;
						}

						// The whole voucher feature is switched off, not just its outgoing SMS,
						// when that outgoing SMS is enabled.
						if (this.Voucher != null && this.Voucher.Enabled == true && this.Voucher.OutSMS != null && this.Voucher.OutSMS.Enabled == true)
						{
							tracer.WriteTraceLine("Disabled SMS Voucher");
							this.Voucher.Enabled = false;
						}
					}

					// The SMS own-number request and the special SMS definitions are handled
					// separately here, under the Restricted and SIM values.
					if (Features != null && 
						Features.SmsCommunication == L0Communication.Restricted ||
						Features.SmsCommunication == L0Communication.SIM)
					{
						// The match against "SMS" is exact and case-sensitive.
						if (this.OwnNumber != null && this.OwnNumber.Enabled == true && this.OwnNumber.Type == "SMS")
						{
							tracer.WriteTraceLine("Disabled SMS OwnNumber");
							this.OwnNumber.Enabled = false;
						}

						// Every outgoing special SMS is disabled, whatever its number or text.
						if (this.SpecialSMS != null && this.SpecialSMS.Outgoing != null)
						{
							foreach (OutSMSDef k in this.SpecialSMS.Outgoing)
							{
								tracer.WriteTraceLine("Disabled SMS {0}:{1}", k.Number, k.Msg);
								k.Enabled = false;
							}
						}

						if(this.SpecialSMS != null && this.SpecialSMS.Incoming != null)
						{
							foreach (InSMSDef k in this.SpecialSMS.Incoming)
							{
								tracer.WriteTraceLine("Disabled SMS {0}:{1}", k.Number, k.OKPattern);
								k.Enabled = false;
							}
						}
					}

					// The USSD pass mirrors the SMS pass above. It runs after it, so a voucher
					// already switched off there stays off.
					tracer.WriteTraceLine("Features.UssdCommunication={0}", Features.UssdCommunication);

					if (Features == null ||
						Features.UssdCommunication == L0Communication.Disabled)
					{
						// currently disabled, we can just return
					}
					else
					{
						foreach (QualaliaProgram i in this.OpcoButtons.ProgramList)
						{
							// Only the channel is checked here; unlike the SMS pass, the program
							// type is not.
							if (i.Channel == ChannelType.USSD)
							{
								tracer.WriteTraceLine("Disabled Ussd related program '{0}-{1}'", i.Name, i.Text);
								i.CreateIn = L0Destination.None;
								i.Mode = L0StartModus.None;
							}
						}

						if (this.Balance != null && this.Balance.Type == ChannelType.USSD)
						{
							tracer.WriteTraceLine("Disabled USSD Balance");
							this.Balance.Type = ChannelType.None;
						}

						// HasUltraCard already checks for null and Enabled.
						if (this.HasUltraCard)
						{
							tracer.WriteTraceLine("Disabled USSD UltraCard");
							this.UltraCard.Enabled = false;
						}

						// As with SMS, the whole voucher is switched off when its outgoing USSD is
						// enabled.
						if (this.Voucher != null && this.Voucher.Enabled == true && this.Voucher.OutUssd != null && this.Voucher.OutUssd.Enabled == true)
						{
							tracer.WriteTraceLine("Disabled USSD Voucher");
							this.Voucher.Enabled = false;
						}
					}

					if (Features != null && 
						Features.UssdCommunication == L0Communication.Restricted ||
						Features.UssdCommunication == L0Communication.SIM)
					{
						// The match against "USSD" is exact and case-sensitive.
						if (this.OwnNumber != null && this.OwnNumber.Enabled == true && this.OwnNumber.Type == "USSD")
						{
							tracer.WriteTraceLine("Disabled USSD OwnNumber");
							this.OwnNumber.Enabled = false;
						}
						if (this.SpecialUssd != null && this.SpecialUssd.Outgoing != null)
						{
							foreach (OutUssdDef k in this.SpecialUssd.Outgoing)
							{
								tracer.WriteTraceLine("Disabled USSD {0}:{1}", k.Number, k.Msg);
								k.Enabled = false;
							}
						}
						if (this.SpecialUssd != null && this.SpecialUssd.Incoming != null)
						{
							foreach (InUssdDef k in this.SpecialUssd.Incoming)
							{
								tracer.WriteTraceLine("Disabled USSD {0}", k.OKPattern);
								k.Enabled = false;
							}
						}
					}
				}
				catch (Exception e)
				{
					// Errors are only logged; callers get no sign that the adjustment stopped
					// partway.
					tracer.WriteErrorLine(e);
				}
			}
		}


		/// <summary>
		/// Not serialized, so after loading it holds only the instance created by the constructor.
		/// </summary>
		[Browsable(false), XmlIgnore()]
		public UssdViaApi UssdApi { get; set; }
		public BuildVersion BuildVersionInfo { get; set; }
		public OpcoEntry OpcoData { get; set; }		
		public Galrotro.Platform.OPCO.Feature Features { get; set; }

		/// <summary>
		/// Serialized under the element name "APNs" rather than the property name.
		/// </summary>
		[XmlElement("APNs")]
		public Galrotro.Platform.OPCO.Apns ApnList { get; set; }

		public Galrotro.Platform.OPCO.DisplayName DisplayNames { get; set; }
		public Galrotro.Platform.OPCO.UsageViewDef UsageView { get; set; }
		public Galrotro.Platform.Balance Balance { get; set; }
		public Galrotro.Platform.OPCO.MiscData Misc { get; set; }
		public Galrotro.Platform.OPCO.SetupSettings Setup { get; set; }
		public QualaliaPrograms OpcoButtons { get; set; }
		public QualaliaPlugins OpcoPlugins { get; set; }
		public Galrotro.Platform.OPCO.SimActivationCheck SimActivation { get; set; }
		public Galrotro.Platform.OPCO.Reporting ReportingData { get; set; }
		public Galrotro.Platform.OPCO.SMS SmsData { get; set; }
		public Galrotro.Platform.HomeZoneSettings HomeZone { get; set; }
		public Galrotro.Platform.OPCO.AlwaysBestConnectedDef AlwaysBestConnected { get; set; }
		public Galrotro.Platform.VoucherDef Voucher { get; set; }
		public Galrotro.Platform.UltraCardDef UltraCard { get; set; }
		public Galrotro.Platform.OPCO.DialUpDef DialUpSettings { get; set; }
		public Galrotro.Platform.OwnNumberDef OwnNumber { get; set; }
		public Galrotro.Platform.SpecialSMSDef SpecialSMS { get; set; }
		public Galrotro.Platform.SpecialUssdDef SpecialUssd { get; set; }
		public Galrotro.Platform.CommonRegistrationDef Registration { get; set; }
		public L0ConflictManagerType ConflictManagerType { get; set; }
		public Galrotro.Platform.UpdatesDef SpecialUpdates { get; set; }







		/// <summary>
		/// Every part is created here so that a freshly built object, or one loaded from XML that
		/// leaves out some elements, has no null parts. XmlSerializer calls this constructor first
		/// and then replaces only the elements present in the document.
		/// </summary>
		public OPCO()
		{
			this.BuildVersionInfo = new BuildVersion();
			this.Features = new Galrotro.Platform.OPCO.Feature();
			this.ApnList = new Galrotro.Platform.OPCO.Apns();
			this.DisplayNames = new Galrotro.Platform.OPCO.DisplayName();
			this.OpcoData = new OpcoEntry();
			
			this.UsageView = new Galrotro.Platform.OPCO.UsageViewDef();
			this.OpcoButtons = new QualaliaPrograms();
			this.OpcoPlugins = new QualaliaPlugins();
			this.Misc = new Galrotro.Platform.OPCO.MiscData();
			this.Setup = new Galrotro.Platform.OPCO.SetupSettings();
			this.SimActivation = new Galrotro.Platform.OPCO.SimActivationCheck();
			this.ReportingData = new Galrotro.Platform.OPCO.Reporting();
			this.SmsData = new Galrotro.Platform.OPCO.SMS();
			this.HomeZone = new Galrotro.Platform.HomeZoneSettings();
			this.AlwaysBestConnected = new Galrotro.Platform.OPCO.AlwaysBestConnectedDef();
			this.Voucher = new Galrotro.Platform.VoucherDef();
			this.UltraCard = new Galrotro.Platform.UltraCardDef();
			this.OwnNumber = new Galrotro.Platform.OwnNumberDef();
			this.SpecialSMS = new Galrotro.Platform.SpecialSMSDef();
			this.SpecialUssd = new Galrotro.Platform.SpecialUssdDef();
			this.DialUpSettings = new Galrotro.Platform.OPCO.DialUpDef();
			this.Registration = new Galrotro.Platform.CommonRegistrationDef();
			this.Balance = new Galrotro.Platform.Balance();
			this.UssdApi = new UssdViaApi();
			// Defaults to no conflict manager unless the configuration sets one.
			this.ConflictManagerType = L0ConflictManagerType.None;
			this.SpecialUpdates = new Galrotro.Platform.UpdatesDef();
		}
		#endregion

		#region Accounts
		/// <summary>
		/// gets the number of supported accounts
		/// </summary>
		public int NumberOfAccounts
		{
			// Counts the account types that have a non-empty APN, giving a value from 0 to 3. For
			// example, contract and prepay APNs with no web-session APN give 2.
			get
			{
				int n = 0;

				if (HasContract)
					n++;
				if (HasPrepaid)
					n++;
				if (HasWebSession)
					n++;

				return n;
			}
		}

		/// <summary>
		/// True only when a contract APN exists together with a prepay or web-session APN. A prepay
		/// APN on its own, or prepay together with web sessions, gives false.
		/// </summary>
		public bool HasAccounts()
		{
			if (HasContract)
				if (HasPrepaid || HasWebSession)
					return true;
			return false;
		}

		/// <summary>
		/// Accepts only Contract, Prepay and WebSessions; any other account type gives false.
		/// </summary>
		public bool HasInbuiltAPN(AccountType ac)
		{
			switch (ac)
			{
				case AccountType.Contract:
					return this.HasContract;

				case AccountType.Prepay:
					return this.HasPrepaid;

				case AccountType.WebSessions:
					return this.HasWebSession;

				default:
					return false;
			}
		}

		/// <summary>
		/// Returns null for unsupported account types and for accounts with no non-empty APN,
		/// because the ApnList indexer skips entries with an empty APN.
		/// </summary>
		public WWANProfile GetInbuiltAPN(AccountType ac)
		{
			switch (ac)
			{
				case AccountType.Contract:
					return this.ApnList[ac];

				case AccountType.Prepay:
					return this.ApnList[ac];

				case AccountType.WebSessions:
					return this.ApnList[ac];

				default:
					return null;
			}

		}
		#region Cached
		/// <summary>
		/// gets a value that indicates whether this opco has a APN for contract accounts
		/// </summary>
		[XmlIgnore(), Browsable(false)]
		public bool HasContract
		{
			get
			{
				return FindAPN(AccountType.Contract);
			}
		}

		/// <summary>
		/// gets a value that indicates whether this opco has a APN for prepay accounts
		/// </summary>
		[XmlIgnore(), Browsable(false)]
		public bool HasPrepaid
		{
			get
			{
				return FindAPN(AccountType.Prepay);
			}
		}

		/// <summary>
		/// gets a value that indicates whether this opco has a APN for websessions
		/// </summary>
		[Browsable(false), XmlIgnore()]
		public bool HasWebSession
		{
			get
			{
				return FindAPN(AccountType.WebSessions);
			}
		}

		/// <summary>
		/// An entry with a matching account but a null or empty APN does not count. This keeps the
		/// Has* properties in line with the ApnList account indexer.
		/// </summary>
		private bool FindAPN(AccountType account)
		{
			// ApnList and its ApnAccounts list must not be null here; a configuration that sets
			// either to null makes this throw.
			foreach (WWANProfile apn in this.ApnList.ApnAccounts)
			{
				if ((apn.Account == account) &&
					(!string.IsNullOrEmpty(apn.APN)))
				{
					return true;
				}
			}
			return false;
		}
		#endregion

		#endregion

		#region Ultracard

		/// <summary>
		/// gets a value indicating whether this product has an UltraCard (i.e. defined with enabled)
		/// </summary>
		[Browsable(false), XmlIgnore()]
		public bool HasUltraCard
		{
			// A null UltraCard counts as not present.
			get
			{
				return this.UltraCard != null && this.UltraCard.Enabled;
			}
		}
		#endregion

		#region Market Segment

		/// <summary>
		/// not used => deprecated
		/// </summary>
		[Browsable(false), XmlIgnore()]
		public MarketSegments MarketSegmentList
		{
			// A new empty instance on every call; nothing stored here is kept.
			get
			{
				return new MarketSegments();
			}
		}
		#endregion

		public override string ToString()
		{
			// The capacity of 4000 is only a starting size; the builder grows if the text is
			// longer.
			StringBuilder sb = new StringBuilder(4000);

			// Each part is printed only if it is non-null, so a partly filled configuration can
			// still be printed.
			if (this.BuildVersionInfo != null)
				sb.Append("--").AppendLine(this.BuildVersionInfo.ToString());

			if (this.OpcoData != null)
				sb.Append("--").AppendLine(this.OpcoData.ToString());

			if (this.ApnList != null)
				sb.Append("--").AppendLine(this.ApnList.ToString());

			if (this.Features != null)
				sb.Append("--").AppendLine(this.Features.ToString());

			if (this.DisplayNames != null)
				sb.Append("--").AppendLine(this.DisplayNames.ToString());
	
			if (this.UsageView != null)
				sb.Append("--").AppendLine(this.UsageView.ToString());

			if (this.OpcoButtons != null)
			{
				foreach (QualaliaProgram p in this.OpcoButtons.ProgramList)
				{
					// Program entries use Append, not AppendLine, so consecutive programs run
					// together unless their own ToString ends with a line break.
					sb.Append("--").Append(p.ToString());
				}
			}

			if (OpcoPlugins != null)
				foreach (QualaliaPlugin p in this.OpcoPlugins.PluginList)
					sb.Append("--").AppendLine(p.ToString());

			if (this.Balance != null)
				sb.Append("--").AppendLine(this.Balance.ToString());

			if (this.Misc != null)
				sb.Append("--").AppendLine(this.Misc.ToString());

			if (this.Setup != null)
				sb.Append("--").AppendLine(this.Setup.ToString());
			if (this.ReportingData != null)
				sb.Append("--").AppendLine(this.ReportingData.ToString());
	
			if (this.SmsData != null)
				sb.Append("--").AppendLine(this.SmsData.ToString());
			if (this.HomeZone != null)
				sb.Append("--").AppendLine(this.HomeZone.ToString());
	
			if (this.AlwaysBestConnected != null)
				sb.Append("--").AppendLine(this.AlwaysBestConnected.ToString());

			if (this.Voucher != null)
				sb.Append("--").AppendLine(this.Voucher.ToString());

			if (this.UltraCard != null)
				sb.Append("--").AppendLine(this.UltraCard.ToString());

			if (this.OwnNumber != null)
				sb.Append("--").AppendLine(this.OwnNumber.ToString());

			if (this.SpecialSMS != null)
				sb.Append("--").AppendLine(this.SpecialSMS.ToString());

			if (this.SpecialUssd != null)
				sb.Append("--").AppendLine(this.SpecialUssd.ToString());

			if (this.DialUpSettings != null)
				sb.Append("--").AppendLine(this.DialUpSettings.ToString());

			if (this.Registration != null)
				sb.Append("--").AppendLine(this.Registration.ToString());
			if (this.UssdApi != null)
				sb.Append("--").AppendLine(this.UssdApi.ToString());
			return sb.ToString();
		}

		#region AlwaysBestConnectedDef
		/// <summary>
		/// service and switching behaviour settings for ABC
		/// </summary>
		[TypeConverterAttribute(typeof(ExpandableObjectConverter)), Serializable()]
		public class AlwaysBestConnectedDef
		{
			#region Constructors
			public AlwaysBestConnectedDef()
			{
				this.WWanOpenBrowserUrl = string.Empty;
				this.WLanOpenBrowserUrl = string.Empty;

				this.National = new Galrotro.Platform.OPCO.RoamingSpecificDef();
				this.International = new Galrotro.Platform.OPCO.RoamingSpecificDef();

				this.PrefWlans = new PreferredWlans();
				this.SwitchingBehaviour = new Galrotro.Platform.OPCO.SwitchingBehaviourDef();
				this.AutoVpn = new Galrotro.Platform.OPCO.AutoVpnDef();
				this.Qos = new Galrotro.Platform.OPCO.QosDef();
				this.Wispr = new Galrotro.Platform.OPCO.WisprDef();
			}
			#endregion

			#region Properties
			public string WWanOpenBrowserUrl { get; set; }
			public string WLanOpenBrowserUrl { get; set; }

			public PreferredWlans PrefWlans { get; set; }

			/// <summary>
			/// Switching behaviour
			/// </summary>
			public Galrotro.Platform.OPCO.SwitchingBehaviourDef SwitchingBehaviour { get; set; }

			public Galrotro.Platform.OPCO.AutoVpnDef AutoVpn { get; set; }

			/// <summary>
			/// roaming settings
			/// </summary>
			public Galrotro.Platform.OPCO.RoamingSpecificDef National { get; set; }
			public Galrotro.Platform.OPCO.RoamingSpecificDef International { get; set; }


			/// <summary>
			/// QoS 
			/// </summary>
			[XmlElement("QoS")]
			public Galrotro.Platform.OPCO.QosDef Qos { get; set; }

			/// <summary>
			/// Wispr
			/// </summary>
			public Galrotro.Platform.OPCO.WisprDef Wispr { get; set; }
			#endregion

			public override string ToString()
			{
			// National, International, PrefWlans, SwitchingBehaviour, AutoVpn, Qos and Wispr are
			// all created in the constructor. Qos, Wispr and PrefWlans are dereferenced here, so
			// setting any of them to null makes printing throw.
			return 
				"ABC WWan|WlanOpenBrowserUrl=" + this.WWanOpenBrowserUrl + " " + this.WLanOpenBrowserUrl + Environment.NewLine +
				"->National=" + this.National + Environment.NewLine +
				"->International=" + this.International + Environment.NewLine +
				"->PrefWlans=" + this.PrefWlans.ToString() + Environment.NewLine +
				"->Switching=" + this.SwitchingBehaviour + Environment.NewLine +
				"->AutoVpn=" + this.AutoVpn + Environment.NewLine +
				this.Qos.ToString()+Environment.NewLine +
						this.Wispr.ToString();
			}
			/// <summary>
			/// interprets the roaming (national / international) and returns the bearer order
			/// 
			/// roaming ==  false =>this.National;
			/// roaming == true =>this.International;
			/// </summary>
			/// <returns></returns>
			public List<RankModuleType> BearerPrio(bool roaming)
			{
				// The bearer order comes from National when not roaming and from International
				// when roaming. BearerTypes also re-sorts that module list in place.
				if (roaming == false)
				{
					return this.National.Modules.BearerTypes();
				}
				else
				{
					return this.International.Modules.BearerTypes();
				}
			}
		}
		#endregion

		#region AnchorPointDef
		/// <summary>
		/// anchorpoint settings
		/// </summary>
		[Serializable()]
		[TypeConverterAttribute(typeof(ExpandableObjectConverter))]
		public sealed class AnchorPointDef
		{
			/// <summary>
			/// One logger shared by all anchor points.
			/// </summary>
			private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Tool, "*APD*");
			/// <summary>
			/// Built on first use and then cached. A later change to ResponsePattern does not take
			/// effect for this instance.
			/// </summary>
			private Regex regex;
			/// <summary>
			/// check the anchor point using the name of the server
			/// and the pattern.
			/// </summary>
			/// <returns>True if the validation has been successful, False if the response did not match, Unknown on timeout</returns>
			public TFU CheckAnchorPoint()
			{
				// Requests the Server URL and matches the response against ResponsePattern. A
				// response that does not match returns False at once with no retry. Only
				// exceptions cause a retry, once a second, until Latency seconds have passed, and
				// then the result is Unknown.
				logger.Log(TraceLevel.Verbose, "CheckAnchorPoint()enter =>");
				if (this.regex == null)
				{
					// Singleline lets "." match line breaks in multi-line pages. CultureInvariant
					// keeps matching independent of the UI culture. An empty pattern matches any
					// response.
					this.regex = new Regex(ResponsePattern, RegexOptions.Singleline | RegexOptions.CultureInvariant);
				}
				logger.Log(TraceLevel.Verbose, "CheckAnchorPoint()regex = {0}", this.regex);
				// retry to check anchor point until timeout
				long TimeoutForCheckAnchorPoint = TickProvider.GetTickCount() + (1000 * this.Latency);

				while (true)
				{
					try
					{
						// Latency is also passed as the timeout of each single request. One slow
						// request can therefore use up most of the overall deadline.
						string urlResponse = HttpHandler.GetUrlResponse(this.Server, null, null, this.Latency);
						if (regex.IsMatch(urlResponse))
						{
							logger.Log(TraceLevel.Info, "CheckAnchorPoint()exit => success; return true");
							return TFU.True;
						}
						else
						{
							logger.Log(TraceLevel.Warning, "CheckAnchorPoint()exit => warning: Server = " + this.Server + Environment.NewLine + "ResponsePattern = " + this.ResponsePattern + Environment.NewLine + "UrlResponse = " + urlResponse);
							return TFU.False;
						}
					}
					catch (Exception e)
					{
						logger.Log(TraceLevel.Warning, e, "CheckAnchorPoint()");
					}
					// The deadline is checked only after a failed attempt. With Latency 10 the
					// deadline is 10000 ms after the start, so the last attempt may begin shortly
					// before it and finish later.
					if (TimeoutForCheckAnchorPoint < TickProvider.GetTickCount())
						break;
					// Fixed one-second pause between attempts. For example, requests that fail at
					// once with Latency 10 give roughly ten attempts.
					System.Threading.Thread.Sleep(1 * 1000);
				}

				logger.Log(TraceLevel.Info, "CheckAnchorPoint()exit => warning; return unknown");
				return TFU.Unknown;
				}
			/// <summary>
			/// get/set name of server
			/// </summary>
			public string Server { get; set; }
			/// <summary>
			/// get/set latency of server
			/// </summary>
			[XmlAttribute("Latency")]
			public int Latency { get; set; }
			/// <summary>
			/// get/set pattern of server
			/// </summary>
			[XmlAttribute("ResponsePattern")]
			public string ResponsePattern { get; set; }
			/// <summary>
			/// ctor
			/// </summary>
			public AnchorPointDef()
				: this(10, string.Empty, string.Empty)
			{
			}
			/// <summary>
			/// ctor
			/// </summary>
			/// <param name="latency"></param>
			/// <param name="server"></param>
			/// <param name="responsePattern"></param>
			public AnchorPointDef(int latency, string server, string responsePattern)
			{
				// No range check: Latency 0 or less means the deadline has already passed after
				// the first failed attempt.
				this.Latency = latency;
				this.Server = server;
				this.ResponsePattern = responsePattern;
			}

			public override string ToString()
			{
				return " Server=" + this.Server + " Latency=" + this.Latency + " ResponsePattern=" + this.ResponsePattern;
			}
		}
		#endregion



		#region APNS
		/// <summary>
		/// APNs for this product
		/// </summary>
		[TypeConverterAttribute(typeof(ExpandableObjectConverter)), Serializable()]
		public class Apns
		{
			/// <summary>
			/// ctor
			/// </summary>
			public Apns()
			{
				// Market segment switching is allowed by default.
				this.SwitchMarketSegment = true; ;
				this.RoamingPartners = new Galrotro.Platform.OPCO.RoamingPartner();
				// Starts empty: with no APN entries, every Has* check on OPCO gives false.
				this.ApnAccounts = new List<WWANProfile>();
			}

			#region Properties
			/// <summary>
			/// indexer for accesst to WWANProfile by its opco type id
			/// </summary>
			[Browsable(false), XmlIgnore()]
			public WWANProfile this[string op]
			{
				// Matches the profile Name exactly and returns the first match, or null.
				get
				{
					foreach (WWANProfile entry in this.ApnAccounts)
					{
						if (entry.Name == op)
						{
							return entry;
						}
					}
					return null;
				}
			}

			/// <summary>
			/// indexer for access to WWANProfile by its index
			/// </summary>
			[XmlIgnore()]
			public WWANProfile this[int index]
			{
				get
				{
					// Throws rather than returning null, unlike the name and account indexers.
					if (index < 0 || index >= this.ApnAccounts.Count)
						throw new ArgumentOutOfRangeException("index");

					return this.ApnAccounts[index];
				}
			}

			/// <summary>
			/// indexer to access the APN by Account type
			/// </summary>
			[Browsable(false), XmlIgnore()]
			public WWANProfile this[AccountType acc]
			{
				get
				{
					// Returns the first entry for the account that has a non-empty APN; entries
					// with an empty APN are skipped even when they come first.
					foreach (WWANProfile entry in this.ApnAccounts)
					{
						if (entry.Account == acc && !string.IsNullOrEmpty(entry.APN))
						{
							return entry;
						}
					}
					return null;
				}
			}
			/// <summary>
			/// switch market segment
			/// </summary>
			[XmlAttribute("SwitchMarketSegment")]
			public bool SwitchMarketSegment { get; set; }

			/// <summary>
			/// GPRS and EDGE APNs for bearer
			/// If neither contract, prepay or websessions is
			/// defined, it will be only possible to use the URLs
			/// </summary>
			[XmlElement("APN", typeof(WWANProfile))]
			public List<WWANProfile> ApnAccounts { get; set; }

			/// <summary>
			/// Gets the roaming partners.
			/// </summary>
			/// <value></value>
			[Browsable(false)]
			public Galrotro.Platform.OPCO.RoamingPartner RoamingPartners { get; set; }

			#endregion

			/// <summary>
			/// debug print
			/// </summary>
			/// <returns></returns>
			public override string ToString()
			{
				StringBuilder head = new StringBuilder(200);
				head.Append(";Switch MS=").AppendLine(FormatHandler.TF(this.SwitchMarketSegment));

				foreach (WWANProfile wp in ApnAccounts)
				{
					head.AppendLine(wp.ToString());
				}

				// Roaming partners are printed only when the list has entries.
				if (this.RoamingPartners != null && this.RoamingPartners.Plmn.Count > 0)
				{
					head.Append("--RoamingPartners: ").Append(this.RoamingPartners.ToString());
				}

				return head.ToString();
			}
		}
		#endregion

		#region AutoVpnDef
		/// <summary>
		/// opco settings for automatic VPN connection
		/// </summary>
		[Serializable(), TypeConverterAttribute(typeof(ExpandableObjectConverter))]
		public class AutoVpnDef
		{			
			#region Constructors
			public AutoVpnDef()
			{

			}

			#endregion

			#region Serializable
			public bool VpnGlobal { get; set; }
			public bool WWAN { get; set; }
			public bool WebSessions { get; set; }
			public bool PreferredWlan { get; set; }
			public bool OtherWlan { get; set; }

			#endregion

			#region String
			/// <summary>
			/// pretty print...
			/// </summary>
			/// <returns></returns>
			public override string ToString()
			{
				return
					"AutoVPN:Global|WWAN|WS|PrefWLAN|OtherWLAN=" +
					FormatHandler.TF(this.VpnGlobal) + "|" +
					FormatHandler.TF(this.WWAN) + "|" +
					FormatHandler.TF(this.WebSessions) + "|" +
					FormatHandler.TF(this.PreferredWlan) + "|" +
					FormatHandler.TF(this.OtherWlan);
			}
			#endregion
		}

		#endregion

		#region CommonGuiSettings

		/// <summary>
		/// gui settings which are common for all applications
		/// i.e AutoStart and AutoClose etc for
		/// Calypso Qualalia, Calypso Vas, Modification of Findus etc..
		/// </summary>
		[Serializable()]
		public class CommonGuiSettings
		{
			#region Constructors
			public CommonGuiSettings()
			{
				// Defaults: start for all bearers, never exit, no welcome screen, tooltip in the
				// caption bar only.
				this.Start = L0QualaliaStartMode.AllBearers;
				this.Exit = QualaliaExitMode.Never;
				this.ShowWelcomeScreen = false;
				this.ToolTipLocation = L0ToolTipLocation.ShowInCaptionBarOnly;
				this.RibbonSettings = new RibbonSettings();
			}
			#endregion

			#region Serializable Properties
			/// <summary>
			/// start mode
			/// </summary>
			[XmlAttribute("Start")]
			public L0QualaliaStartMode Start { get; set; }
			/// <summary>
			/// exit mode
			/// </summary>
			[XmlAttribute("Exit")]
			public QualaliaExitMode Exit { get; set; }
			/// <summary>
			/// get/set display welcome screen
			/// </summary>
			public bool ShowWelcomeScreen { get; set; }
			/// <summary>
			/// gets/sets the tool bar location
			/// </summary>
			[DefaultValue(L0ToolTipLocation.ShowInCaptionBarOnly)]
            [TypeConverterAttribute(typeof(FlagsEnumConverter))]
			public L0ToolTipLocation ToolTipLocation { get; set; }

			/// <summary>
			/// explore bar or ribbon
			/// </summary>
			[Browsable(false)]
			[XmlElement("Ribbon")]
			public RibbonSettings RibbonSettings { get; set; }

			/// <summary>
			/// Global WiFi offered by the opco (off by default)
			/// </summary>
			[XmlElement("GlobalWiFi")]
			public bool GlobalWiFi { get; set; }

			#endregion

			#region Helper
			/// <summary>
			/// pretty printing
			/// </summary>
			/// <returns></returns>
			public override string ToString()
			{
				// RibbonSettings is added through string concatenation, so a null value adds
				// nothing instead of throwing.
				return	" Start|Exit="+this.Start+"|"+this.Exit + ";ShowWelcomeScreen=" + FormatHandler.TF(ShowWelcomeScreen)+";ToolTipLocation="+this.ToolTipLocation+Environment.NewLine+this.RibbonSettings;
			}
			#endregion
		}
		#endregion

		#region DialUpDef
		/// <summary>
		/// dial up settings of the opco
		/// </summary>
		[TypeConverterAttribute(typeof(ExpandableObjectConverter)), Serializable()]
		public class DialUpDef
		{
			private string defaultLoginSuffix;
			private Galrotro.Platform.OPCO.DialUpConnections dialUpConnections;

			/// <summary>
			/// suffix appended to the login by default
			/// </summary>
			[XmlAttribute("DefaultLoginSuffix")]
			public string DefaultLoginSuffix
			{
				get { return defaultLoginSuffix; }
				set { defaultLoginSuffix = value; }
			}

			/// <summary>
			/// the dial up connections
			/// </summary>
			[XmlElement("DialUpConnections", typeof(Galrotro.Platform.OPCO.DialUpConnections))]
			public Galrotro.Platform.OPCO.DialUpConnections DialUpConns
			{
				get { return dialUpConnections; }
				set { dialUpConnections = value; }
			}

			public DialUpDef()
			{
				this.DefaultLoginSuffix = string.Empty;
				// Created here so that ToString and lookups work when the XML has no
				// DialUpConnections element.
				this.dialUpConnections = new Galrotro.Platform.OPCO.DialUpConnections();
			}

			/// <summary>
			/// debug print
			/// </summary>
			/// <returns></returns>
			public override string ToString()
			{
				// Printing catches errors and returns the exception text instead of throwing.
				try
				{
					return "DialUpSettings DefaultLoginSuffix=" + this.DefaultLoginSuffix + Environment.NewLine + this.dialUpConnections.ToString() + Environment.NewLine;
				}
				catch (Exception ex)
				{
					return "ToString=" + ex.ToString();
				}
			}
		}
		#endregion

		#region DialUpConnections
		/// <summary>
		/// wrapper for serialization of dial up connections
		/// </summary>
		[TypeConverterAttribute(typeof(ExpandableObjectConverter)), Serializable()]
		public class DialUpConnections
		{
			private List<OPCO.DialUpConnection> dialUpConnections;

			/// <summary>
			/// the list of dial up connections
			/// </summary>
			[XmlElement("DialUpConnection", typeof(OPCO.DialUpConnection))]
			public List<OPCO.DialUpConnection> DialUpConns
			{
				get { return dialUpConnections; }
				set { dialUpConnections = value; }
			}

			public DialUpConnections()
			{
				dialUpConnections = new List<OPCO.DialUpConnection>();
			}

			public IEnumerator<OPCO.DialUpConnection> GetEnumerator()
			{
				// Allows foreach over the wrapper itself; the list must not be changed while
				// iterating.
				foreach (OPCO.DialUpConnection dc in this.dialUpConnections)
					yield return dc;
			}

			/// <summary>
			/// access a dial up connection by its name
			/// </summary>
			[Browsable(false), XmlIgnore()]
			public OPCO.DialUpConnection this[string connectionName]
			{
				get
				{
					foreach (OPCO.DialUpConnection entry in this.dialUpConnections)
					{
						// Exact, case-sensitive name match; the first match wins and null means
						// not found.
						if (entry.Name == connectionName)
						{
							return entry;
						}
					}
					return null;
				}
			}

			/// <summary>
			/// debug print
			/// </summary>
			/// <returns></returns>
			public override string ToString()
			{
				try
				{
					StringBuilder sb = new StringBuilder(100);

					foreach (OPCO.DialUpConnection dc in this.dialUpConnections)
					{
						sb.AppendLine(dc.ToString());
					}

					return sb.ToString();
				}
				catch (Exception ex)
				{
					return "ToString=" + ex.ToString();
				}
			}
		}
		#endregion

		#region DialUpConnection
		/// <summary>
		/// name and login of a dial up connection
		/// </summary>
		[TypeConverterAttribute(typeof(ExpandableObjectConverter)), Serializable()]
		public class DialUpConnection
		{
			private string name;
			private string login;

			/// <summary>
			/// name of the connection
			/// </summary>
			[XmlAttribute("Name")]
			public string Name
			{
				get { return name; }
				set { name = value; }
			}

			/// <summary>
			/// login of the connection
			/// </summary>
			[XmlAttribute("Login")]
			public string Login
			{
				get { return login; }
				set { login = value; }
			}

			public DialUpConnection()
			{
				name = string.Empty;
				login = string.Empty;
			}

			public DialUpConnection(string connectionName, string login)
			{
				// Values are stored as given, including null; only the parameterless constructor
				// fills in empty strings.
				this.name = connectionName;
				this.login = login;
			}

			public override string ToString()
			{
				return "DialUpConnection: Name= " + name + "|Login=" + login;
			}
		}
		#endregion

		#region MiscData

		/// <summary>
		/// 
		/// </summary>
		[TypeConverterAttribute(typeof(ExpandableObjectConverter)), Serializable()]
		public class MiscData : CommonGuiSettings
		{
			#region private data
			private AdvancedWindowSettings	advancedWindowSettings;
	#endregion
	#region Constructor
		/// <summary>
		/// ctor
		/// </summary>
		public MiscData()
		{
			// These defaults apply before the values inherited from CommonGuiSettings are read
			// from XML. Starting on device plug-in is on by default and exiting on unplug is off.
			this.MessagePanel = L0MessagePanelLocation.ShowUnderneath;
			this.SwitchingWindowsSettings = new SwitchingWindowsSettings();
			this.CustomViewSettings = new CustomViewSettings();
			this.StartWhenDevicePluggedIn = true;
			this.ExitWhenDeviceUnplugged = false;
			this.AdvancedWindowSettings	=	new AdvancedWindowSettings();

		}
	#endregion

	#region Serializable
		/// <summary>
		/// messages panel location
		/// </summary>
		[TypeConverterAttribute(typeof(FlagsEnumConverter))]
		public L0MessagePanelLocation MessagePanel{ get; set; }

		/// <summary>
		/// determines the behaviour when browsing to other sites
		/// </summary>
		[XmlElement("SwitchingWindows", typeof(SwitchingWindowsSettings)), Browsable(false)]
		public SwitchingWindowsSettings SwitchingWindowsSettings{get;set;}


		/// <summary>
		/// determines the behaviour of the custom view
		/// </summary>
		[XmlElement("CustomView", typeof(CustomViewSettings)), Browsable(false)]
		public CustomViewSettings CustomViewSettings { get; set; }

		/// <summary>
		/// controls the automatic start of the application when a device is plugged into
		/// </summary>
		public bool StartWhenDevicePluggedIn { get; set; }

		/// <summary>
		/// control the automatic exit of the application when the device is unplugged
		/// while the application is running
		/// </summary>
		[Browsable(false)]
		public bool ExitWhenDeviceUnplugged { get; set; }

		/// <summary>
		/// gets or sets the AdvancedWindowSettings.
		/// Specifies the gui behaviour of the advanced window settings dialog.
		/// </summary>
		[Browsable(false), XmlElement("AdvancedWindow", typeof(AdvancedWindowSettings))]
		public AdvancedWindowSettings AdvancedWindowSettings
		{
			get
			{
				return this.advancedWindowSettings;
			}
			set
			{
				this.advancedWindowSettings = value;
			}
		}
		#endregion

	#region ToString
		/// <summary>
		/// debug print
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// The inherited settings are printed at the end through base.ToString().
			return 
                "DevIn|Out=" + FormatHandler.TF(StartWhenDevicePluggedIn) + "|" + FormatHandler.TF(ExitWhenDeviceUnplugged) +
				";MessagePanel=" + this.MessagePanel +
				Environment.NewLine + this.SwitchingWindowsSettings +
				Environment.NewLine + this.CustomViewSettings +
				Environment.NewLine + this.AdvancedWindowSettings +
				base.ToString();
		}
	#endregion
	}
	#endregion

	#region Feature
	/// <summary>
	/// switches to control the application feature set
	/// </summary>
	[TypeConverterAttribute(typeof(ExpandableObjectConverter)), Serializable()]
	public class Feature
	{
		#region Constructors
		/// <summary>
		/// By default all bearers, ABC, SMS, VPN, PIN saving and IPv6 are enabled. Dial-up and
		/// Power On are off, and both network search timeouts are 360. SMS and USSD communication
		/// start as Disabled, which is the value for which AdjustPrograms leaves the related
		/// features untouched.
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
			this.Ipv6	 = true;
			this.NetworkSearchTimeout = 360;
			this.NetworkSearchTimeoutAuto = 360;
			this.AlertsPath = string.Empty;
			this.SmsCommunication = L0Communication.Disabled;
			this.UssdCommunication = L0Communication.Disabled;
		}
		#endregion

		#region Serializable Properties

		/// <summary>
		/// gets/sets whether the automatic bearer selection can be used (ABC)
		/// </summary>
		public bool ABC { get; set; }

		/// <summary>
		/// gets/sets whether bearer LAN will appear
		/// </summary>
		public bool LAN { get; set; }

		/// <summary>
		/// gets/sets whether bearer WWAN will appear
		/// </summary>
		public bool WWAN { get; set; }

		/// <summary>
		/// gets/sets whether bearer WLAN will appear
		/// </summary>
		public bool WLAN { get; set; }

		/// <summary>
		/// gets/sets whether SMS can be used
		/// </summary>
		public bool SMS { get; set; }

		/// <summary>
		/// gets/sets whether VPN can be configured
		/// </summary>
		public bool VPN { get; set; }

		/// <summary>
		/// gets/sets whether dial up handling can be used
		/// </summary>
		public bool DialUp { get; set; }

		/// <summary>
		/// gets/sets whether a PIN can be saved
		/// </summary>
		public bool SavePIN { get; set; }

		/// <summary>
		/// gets/sets whether the Power On option is available
		/// </summary>
		public bool PowerOn { get; set; }

		/// <summary>
		/// gets/sets whether the Ipv6 is allowed to be used. True is the default value.
		/// </summary>
		public bool Ipv6 {get;set;}

		/// <summary>
		/// gets/sets the network search timeout in minutes
		/// </summary>
		public int NetworkSearchTimeout { get; set; }

		/// <summary>
		/// gets/sets the network search timeout for network search mode Auto in minutes
		/// </summary>
		public int NetworkSearchTimeoutAuto { get; set; }

		/// <summary>
		/// gets / sets the path for the alert file
		/// </summary>
		public string AlertsPath { get; set; }

		/// <summary>
		/// gets / sets the SMS communication
		/// </summary>
		public L0Communication SmsCommunication{get;set;}
		
		/// <summary>
		/// gets / sets the USSD communication
		/// </summary>
		public L0Communication UssdCommunication{get;set;}

	#endregion

	#region ToString

		/// <summary>
		/// debug print
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// The builder has a separator missing before "Sms/Ussd", so it follows AlertsPath
			// directly in the output.
			return	
				"Features: ABC|LAN|WWAN|WLAN|Ipv6="+FormatHandler.TF(this.ABC)+"|"+FormatHandler.TF(this.LAN)+"|"+FormatHandler.TF(this.WWAN)+"|"+FormatHandler.TF(this.WLAN)+ "|" + FormatHandler.TF(this.Ipv6) +Environment.NewLine +
				" SMS|VPN|DialUp|SavePIN|PowerOn="+FormatHandler.TF(this.SMS)+"|"+FormatHandler.TF(this.VPN)+"|"+
				FormatHandler.TF(this.DialUp)+"|"+FormatHandler.TF(this.SavePIN)+"|"+FormatHandler.TF(this.PowerOn)+"|"+Environment.NewLine+
				" NetSearch="+this.NetworkSearchTimeout+"|"+this.NetworkSearchTimeoutAuto+";AlertsPath="+this.AlertsPath+"Sms/Ussd="+this.SmsCommunication+"/"+this.UssdCommunication;
		}
	#endregion
	}
	#endregion

	#region PLMN
	/// <summary>
	/// wrapper for accessing serialized PLMNs
	/// </summary>
	[Serializable()]
	[TypeConverterAttribute(typeof(ExpandableObjectConverter))]
	public class PLMN
	{
		private string plmn;
		private bool webSessions;

		/// <summary>
		/// gets/sets the MCC+MNC id
		/// </summary>
		[XmlAttribute("Op")]
		public string Plmn
		{
			get { return plmn; }
			set { plmn = value; }
		}

		/// <summary>
		/// indicates whether these operator offers Websessions
		/// </summary>
		[XmlAttribute("WebSessions")]
		public bool WebSessions
		{
			get { return webSessions; }
			set { webSessions = value; }
		}


		/// <summary>
		/// ctor
		/// </summary>
		public PLMN()
		{
			// Web sessions default to true only here. The string constructor leaves the field at
			// its default of false.
			plmn = string.Empty;
			webSessions = true;
		}

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="plmn"></param>
		public PLMN(string plmn)
		{
			// webSessions is not set here, so a PLMN built this way reports WebSessions as false.
			this.plmn = plmn;
		}

		public override string ToString()
		{
			// No separator between the PLMN and "WS=".
			return plmn + "WS=" + webSessions.ToString();
		}
	}
	#endregion

	#region QosDef

	/// <summary>
	/// settings for Qos
	/// </summary>
	[TypeConverterAttribute(typeof(ExpandableObjectConverter)), Serializable()]
	public class QosDef
	{
		#region Constructors
		public QosDef()
		{
			// QoS is off by default. Both anchor points start with Latency 10 and an empty server
			// and pattern, and both file names are empty.
			this.Algorithm = L0QosAlgorithm.None;
			this.MainServer = new AnchorPointDef();
			this.BackupServer = new AnchorPointDef();
			this.MainServerFile = string.Empty;
			this.BackupServerFile = string.Empty;
		}
		#endregion

		#region Properties

		/// <summary>
		/// algorithm to be used
		/// </summary>
		[XmlAttribute("Algorithm")]
		public L0QosAlgorithm Algorithm { get; set; }

		/// <summary>
		/// QoS WWAN to WLAN threshold for bandwidth
		/// </summary>
		public int Wwan2WlanBandwidth { get; set; }

		/// <summary>
		/// QoS WLAN to WWAN threshold fur bandwidth
		/// </summary>
		public int Wlan2WwanBandwidth { get; set; }

		/// <summary>
		/// QoS success timeout in seconds
		/// </summary>
		public int SuccessTimeout { get; set; }

		/// <summary>
		/// QoS failure timeout in seconds
		/// </summary>
		public int FailureTimeout { get; set; }

		/// <summary>
		/// the main server spec
		/// </summary>
		public AnchorPointDef MainServer { get; set; }

		/// <summary>
		/// the backup server spec
		/// </summary>
		public AnchorPointDef BackupServer { get; set; }

		/// <summary>
		/// a random file on the main server
		/// </summary>
		public string MainServerFile { get; set; }

		/// <summary>
		/// a random file on the backup server
		/// </summary>
		public string BackupServerFile { get; set; }

		#endregion

		#region Prettyprint
		/// <summary>
		/// debug print
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// MainServer and BackupServer are dereferenced. If either is null, the catch below
			// returns the exception text instead of throwing.
			try
			{
				StringBuilder temp = new StringBuilder(240);
				temp.AppendFormat(
					"QoS:Algorithm={0},Wwan2Wlan={1},Wlan2Wwan={2},Success={3},Failure={4}",
					this.Algorithm,
					this.Wwan2WlanBandwidth,
					this.Wlan2WwanBandwidth,
					this.SuccessTimeout,
					this.FailureTimeout);
				temp.AppendLine();
				temp.Append("MainServer=").AppendLine(this.MainServer.ToString());
				temp.Append("BackupServer=").AppendLine(this.BackupServer.ToString());
				temp.Append("MainServerFile=").AppendLine(this.MainServerFile);
				temp.Append("BackupServerFile=").AppendLine(this.BackupServerFile);
				return temp.ToString();
			}
			catch (Exception ex)
			{
				return "ToString=" + ex.ToString();
			}
		}
		#endregion
	}

	#endregion

	#region Reporting
	/// <summary>
	/// settings for the reporting data
	/// </summary>
	[TypeConverterAttribute(typeof(ExpandableObjectConverter)), Serializable()]
	public class Reporting
	{
		/// <summary>
		/// gets/sets whether privacy is denied
		/// </summary>
		[XmlAttribute("PrivacyDenied")]
		public bool PrivacyDenied { get; set; }

		/// <summary>
		/// gets/sets whether the location area code is reported
		/// </summary>
		[XmlAttribute("LAC")]
		public bool LAC { get; set; }

		/// <summary>
		/// gets/sets whether the cell is reported
		/// </summary>
		[XmlAttribute("Cell")]
		public bool Cell { get; set; }

		/// <summary>
		/// gets/sets whether the APN is reported
		/// </summary>
		[XmlAttribute("APN")]
		public bool APN { get; set; }

		public Reporting()
		{
			// Only APN reporting is on by default; the other flags start false.
			this.APN = true;
		}

		public override string ToString()
		{
			return "Reporting PrivacyDenied=" + FormatHandler.TF(this.PrivacyDenied) + ";LAC=" + FormatHandler.TF(this.LAC) + ";Cell=" + FormatHandler.TF(this.Cell) + ";APN=" + FormatHandler.TF(this.APN);
		}
	}
	#endregion

	#region RoamingPartner
	/// <summary>
	/// wrapper for serialization of PLMNs
	/// </summary>
	[TypeConverterAttribute(typeof(ExpandableObjectConverter)), Serializable()]
	public class RoamingPartner
	{
		private List<PLMN> plmn;

		/// <summary>
		/// the list of PLMN settings
		/// </summary>
		[XmlElement("Plmn", typeof(PLMN))]
		public List<PLMN> Plmn
		{
			get { return plmn; }
			set { plmn = value; }
		}

		public RoamingPartner()
		{
			plmn = new List<PLMN>();
		}

		/// <summary>
		/// indexer for checking the roaming partner
		/// </summary>
		[XmlIgnore(), Browsable(false)]
		public string this[string op]
		{
			get
			{
				// Returns the matching PLMN string itself rather than a flag, or null when it is
				// not a partner.
				foreach (PLMN entry in this.plmn)
				{
					if (entry.Plmn == op)
					{
						return entry.Plmn;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// check if the plmn is a roaming partner
		/// </summary>
		/// <param name="plmn"></param>
		/// <returns></returns>
		/// <exception cref="System.ArgumentNullException">
		/// PLMN is null
		/// </exception>
		public bool IsRoamingPartner(string plmn)
		{
			// A null PLMN is a caller error and throws. A null or empty list gives false. Matching
			// is exact, case-sensitive string equality, so "26201" and " 26201" differ.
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

			foreach (PLMN e in this.plmn)
			{
				if (e.Plmn == plmn)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// debug print
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			try
			{
				StringBuilder sb = new StringBuilder(100);

				foreach (PLMN e in this.plmn)
				{
					sb.Append(" PLMN=").Append(e.Plmn);
				}

				return sb.ToString();
			}
			catch (Exception ex)
			{
				return "Roaming=" + ex.ToString();
			}
		}
	}
	#endregion

	#region RoamingSpecificDef
	/// <summary>
	/// roaming specific anchor points and service modules
	/// </summary>
	[TypeConverterAttribute(typeof(ExpandableObjectConverter)), Serializable()]
	public class RoamingSpecificDef
	{
		private Galrotro.Platform.OPCO.AnchorPointDef anchorPoint1;
		private Galrotro.Platform.OPCO.AnchorPointDef anchorPoint2;

		#region Constructors
		/// <summary>
		/// ctor
		/// </summary>
		public RoamingSpecificDef()
		{
			this.anchorPoint1 = new AnchorPointDef();
			// The second anchor point has a preset server and pattern. The first starts empty, so
			// a check on it requests an empty URL.
			this.anchorPoint2 = new AnchorPointDef(10, "http://www.anchorpoint.example", "Example Holdings");
			this.Modules = new OPCO.ServiceModules();
		}
		#endregion

		/// <summary>
		/// first anchor point
		/// </summary>
		[XmlElement("AnchorPoint1", typeof(AnchorPointDef))]
		public AnchorPointDef AnchorPoint1
		{
			get
			{
				return this.anchorPoint1;
			}
			set
			{
				this.anchorPoint1 = value;
			}
		}

		/// <summary>
		/// second anchor point
		/// </summary>
		[XmlElement("AnchorPoint2", typeof(AnchorPointDef))]
		public AnchorPointDef AnchorPoint2
		{
			get
			{
				return this.anchorPoint2;
			}
			set
			{
				this.anchorPoint2 = value;
			}
		}



		/// <summary>
		/// bearer specific service modules
		/// </summary>
		[Browsable(false)]
		public Galrotro.Platform.OPCO.ServiceModules Modules { get; set; }


		/// <summary>
		/// debug print
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Modules must not be null; otherwise the catch returns the exception text.
			StringBuilder sb = new StringBuilder(40);
			try
			{
				sb.AppendLine(
						"AnchorPoints=" +
						this.anchorPoint1 + " " +
						this.anchorPoint2);

				sb.AppendLine("Modules=" + this.Modules.ToString());
				return sb.ToString();
			}
			catch (Exception e)
			{
				return "RoamingSpecificDef:Error=" + e.ToString();
			}
		}
	}
	#endregion

	#region ServerDef
	/// <summary>
	/// server settings for WISPr
	/// </summary>
	[TypeConverterAttribute(typeof(ExpandableObjectConverter)), Serializable()]
	public sealed class ServerDef
	{
		#region Serializable
		/// <summary>
		/// ip address of server
		/// </summary>
		[XmlAttribute("IpAddress")]
		public string IpAddress { get; set; }
		/// <summary>
		/// latency of the anchorpoint in seconds
		/// </summary>
		[XmlAttribute("Latency")]
		public int Latency { get; set; }
		/// <summary>
		/// the pattern to compare against
		/// </summary>
		[XmlAttribute("Pattern")]
		public string Pattern { get; set; }
		#endregion

		#region Constructors
		public ServerDef()
		{
			// Latency defaults to 10 seconds; the address and pattern start empty.
			this.Latency = 10;
			this.IpAddress = string.Empty;
			this.Pattern = string.Empty;
		}

		#endregion

		/// <summary>
		/// pretty print...
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "IpAddress=" + this.IpAddress + ";Latency=" + this.Latency + ";Pattern=" + this.Pattern;
		}

	}
	#endregion

	#region ServiceModule

	/// <summary>
	/// holds information about the operation of a service
	/// such as LAN, WLAN, WWAN  ..
	/// </summary>
	[TypeConverterAttribute(typeof(ExpandableObjectConverter)), Serializable()]
	public class ServiceModule : IL0RankModule, IL0ServiceModuleExtension
	{
		/// <summary>
		/// the bearer type for which properties are defined
		/// </summary>
		[XmlAttribute("Bearer")]
		public RankModuleType ModuleType { get; set; }

		/// <summary>
		/// module visibility
		/// </summary>
		[XmlAttribute("Visible")]
		public L0ModuleVisibility Visible { get; set; }

		/// <summary>
		/// set/get if the module is enabled
		/// </summary>
		[XmlAttribute("Enabled")]
		public bool Enabled { get; set; }


		/// <summary>
		/// set/get if the module should always connect
		/// </summary>
		[XmlIgnore()]
		public bool AutoConnect { get; set; }

		/// <summary>
		/// set/get, if the module should always disconnect
		/// </summary>
		[XmlIgnore()]
		public bool AutoDisconnect { get; set; }

		/// <summary>
		/// set/get order in which this module is used
		/// </summary>
		[XmlAttribute("Index")]
		public int Index { get; set; }

		/// <summary>
		/// is module expanded by user
		/// </summary>
		[XmlAttribute("Expanded")]
		public bool Expanded {get;set;}


		/// <summary>
		/// New modules connect and disconnect automatically and take their visibility from the
		/// connection order. Enabled stays false and Index stays 0 until set.
		/// </summary>
		public ServiceModule()
		{
			this.AutoConnect = true;
			this.AutoDisconnect = true;
			this.Visible = L0ModuleVisibility.DependentOnConnectionOrder;
		}

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="bearer"></param>
        /// <param name="enabled"></param>
        /// <param name="visible"></param>
        /// <param name="autoConnect"></param>
        /// <param name="autoDisconnect"></param>
        /// <param name="index"></param>
		internal ServiceModule(RankModuleType bearer, bool enabled, L0ModuleVisibility visible, bool autoConnect, bool autoDisconnect, int index)
		{
			this.ModuleType = bearer;
			this.Enabled = enabled;

			this.Visible = visible;
			this.AutoConnect = autoConnect;
			this.AutoDisconnect = autoDisconnect;
			this.Index = index;
		}

		/// <summary>
		/// copy ctor
		/// </summary>
		/// <param name="sm"></param>
		public ServiceModule(ServiceModule sm)
		{
			// Index and Expanded are not taken over here. ServiceModules.Add sets Index on the
			// copy separately.
			this.ModuleType = sm.ModuleType;
			this.Enabled = sm.Enabled;
			this.AutoConnect = sm.AutoConnect;
			this.AutoDisconnect = sm.AutoDisconnect;
			this.Visible = sm.Visible;
		}

		public void CopyPropertiesFromModule(ServiceModule source)
		{
			// Copies Index but not Expanded, so the user's expand state is kept.
			this.ModuleType = source.ModuleType;
			this.Enabled = source.Enabled;
			this.AutoConnect = source.AutoConnect;
			this.AutoDisconnect = source.AutoDisconnect;
			this.Visible = source.Visible;
			this.Index = source.Index;
		}

		/// <summary>
		/// checks whether this module is null or disabled
		/// </summary>
		/// <param name="module"></param>
		/// <returns></returns>
		public static bool IsNullOrDisabled(OPCO.ServiceModule module)
		{
			return module == null || module.Enabled == false;
		}


		/// <summary>
		/// Debug print
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return string.Format(
			"{0}:B={1};Enabled={2};Connect={3};Discon={4};Vis={5}",
			this.Index,
			this.ModuleType.ToString().PadRight(14),
			FormatHandler.TF(this.Enabled),
			FormatHandler.TF(this.AutoConnect),
			FormatHandler.TF(this.AutoDisconnect),
			this.Visible);
		}
	}

	#endregion

	#region ServiceModules
	/// <summary>
	/// represents a collection of service module
	/// </summary>
	[TypeConverterAttribute(typeof(ExpandableObjectConverter)), Serializable()]
	public sealed class ServiceModules
	{
		#region Private Data
		private List<OPCO.ServiceModule> modules;
		#endregion
	
		#region Properties
		/// <summary>
		/// get/set the service module list
		/// </summary>
		[XmlElement("Module", typeof(Galrotro.Platform.OPCO.ServiceModule))]
		public List<OPCO.ServiceModule> Modules
		{
			get { return modules; }
			set { modules = value; }
		}
		#endregion

		/// <summary>
		/// we need to implement INotify property changed for the enumeration,
		/// to show an expandable list in the property grid...
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		public void NotifyPropertyChanged(string info)
		{
			// Raised only by explicit calls to this method; changing the list does not raise it.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		public ServiceModules()
		{
			this.modules = new List<Galrotro.Platform.OPCO.ServiceModule>();
		}

		#region Enum

		public IEnumerator<OPCO.ServiceModule> GetEnumerator()
		{
			foreach (OPCO.ServiceModule m in this.modules)
				yield return m;
		}
		#endregion

		#region Helpers, Count, Clear, Add, Indexers, ..
		/// <summary>
		/// gets the number of modules
		/// </summary>
		public int Count { get { return modules.Count; } }

		/// <summary>
		/// clears the module list
		/// </summary>
		public void Clear()
		{
			modules.Clear();
		}

		/// <summary>
		/// access modules by index, possibly non-contiguous
		/// </summary>
		[XmlIgnore()]
		public OPCO.ServiceModule this[int index]
		{
			get
			{
				// linear search is not ok in this case because i can ask for a bearer with
				// a specified rank order => must take care that index is smaller
				// than the list itself
				if (index < 0 || index >= modules.Count)
					throw new ArgumentOutOfRangeException("index");

				// access to nth item in ranked list
				return modules[index];
			}
		}

		/// <summary>
		/// return SModule by bearer type
		/// </summary>
		[XmlIgnore()]
		public OPCO.ServiceModule this[RankModuleType bearer]
		{
			get
			{
				// Returns the first module for the bearer. Add rejects duplicates, but a list set
				// through Modules or loaded from XML may still contain them.
				foreach (OPCO.ServiceModule p in modules)
				{
					if (p.ModuleType == bearer)
					{
						return p;
					}
				}

				return null;
			}
		}

		[XmlIgnore()]
		public OPCO.ServiceModule this[string bearer]
		{
			get
			{
				foreach (OPCO.ServiceModule p in modules)
				{
					// Compares the enum member name exactly and case-sensitively, for example
					// "WLAN" but not "wlan".
					if (p.ModuleType.ToString() == bearer)
					{
						return p;
					}
				}

				return null;
			}
		}

		/// <summary>
		/// select all bearers and order them corresponding to its rank
		/// </summary>
		public List<RankModuleType> BearerTypes()
		{
			// Sorts the stored list in place by Index, so positional access through the int
			// indexer then follows rank. List.Sort is not stable, so modules with the same Index
			// can come out in any order.
			modules.Sort(delegate(OPCO.ServiceModule p1, OPCO.ServiceModule p2)
			{
				return p1.Index.CompareTo(p2.Index);
			});

			// Disabled modules are included as well; only their order is decided here.
			return modules.ConvertAll<RankModuleType>(delegate(OPCO.ServiceModule p)
			{
				return p.ModuleType;
			});
		}

		/// <summary>
		/// adds an item to the module list
		/// </summary>
		/// <param name="bearer"></param>
		/// <returns></returns>
		public OPCO.ServiceModule Add(RankModuleType bearer, bool enabled, L0ModuleVisibility visible, bool autoConnect, bool autoDisconnect, int index)
		{
			// Only one module per bearer is allowed; a second one throws.
			foreach (OPCO.ServiceModule p in modules)
				if (p.ModuleType == bearer)
					throw new InvalidOperationException("ServiceModules.Add: Bearer=" + bearer + " already in list!");

			OPCO.ServiceModule sm = new OPCO.ServiceModule(bearer, enabled, visible, autoConnect, autoDisconnect, index);
			modules.Add(sm);
			return sm;
		}

		/// <summary>
		/// adds a copy
		/// </summary>
		/// <param name="sm"></param>
		/// <returns></returns>
		public OPCO.ServiceModule Add(OPCO.ServiceModule sm)
		{
			foreach (OPCO.ServiceModule p in modules)
				if (p.ModuleType == sm.ModuleType)
					throw new InvalidOperationException("ServiceModules.Add: Bearer=" + sm.ModuleType + " already in list!");

			OPCO.ServiceModule temp = new OPCO.ServiceModule(sm);
			// The copy constructor does not take over Index, so it is set here to keep the
			// source's rank.
			temp.Index = sm.Index;
			modules.Add(temp);
			return temp;
		}

		#endregion
		#region Print

		/// <summary>
		/// debug print...
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			try
			{
				StringBuilder sb = new StringBuilder(300);

				foreach (OPCO.ServiceModule m in modules)
				{
					sb.AppendLine(m.ToString());
				}

				return sb.ToString();
			}
			catch (Exception e)
			{
				return "ServiceModules:Print=" + e.ToString();
				}
			}
		#endregion
	}

	#endregion

	#region UsageViewDef

	/// <summary>
	/// program related settings used when performing a show usage action
	/// this will be displayed in the main window as extender pane.
	/// </summary>
	[TypeConverterAttribute(typeof(ExpandableObjectConverter)), Serializable()]
	public class UsageViewDef
	{
		#region Events
		[field: NonSerialized]
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region constructor

		public UsageViewDef()
		{
			// The simple view is the default. Source and OnlineBill start empty and WLAN volume is
			// hidden.
			this.View = L0UsageViewType.UsageViewSimple;
			this.SessionAndMonthlySelection = L0UsageViewType.UsageViewExtended;
			this.Source = string.Empty;
			this.ShowWlan = false;
			this.OnlineBill = string.Empty;
			this.UsageLimits = new Limits();
		}
			
		#endregion

		#region serialized properties
		private L0UsageViewType view;

		/// <summary>
		/// gets / sets the UsageViewType
		/// </summary>
		[XmlAttribute("View")]
		public L0UsageViewType View
		{
			get
			{
				return this.view;
			}
			set
			{
				// The event fires only on a real change and is raised under the name "ViewType",
				// not "View". Listeners must filter on that name.
				if (view != value)
				{
					view = value;
					NotifyPropertyChanged("ViewType");
				}
			}
		}
		/// <summary>
		/// gets / sets the UsageViewType
		/// using this setting you can select whether the current usage or the montly usage is displayed
		/// it is only taken in account when the whole screen is using
		/// </summary>
		[XmlAttribute("SessionAndMonthlySelection")]
		public L0UsageViewType SessionAndMonthlySelection { get; set; }
		/// <summary>
		/// gets / sets whether WLAN details (data volume) is shown
		/// </summary>
		[XmlAttribute("ShowWlan")]
		public bool ShowWlan { get; set; }

		/// <summary>
		/// gets / sets the Usage control that should be used in Custom cases
		/// </summary>
		public string Source { get; set; }

		/// <summary>
		/// gets / sets the Online billing site
		/// </summary>
		public string OnlineBill { get; set; }

		/// <summary>
		/// gets/sets the usage limits used for the visualization
		/// </summary>
		[XmlElement("Limits")]
		public Limits UsageLimits{ get; set; }

		#endregion

		#region Events and Message handler
		private void NotifyPropertyChanged(string info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}
		#endregion

		public override string ToString()
		{
			// UsageLimits is dereferenced; a null value makes printing throw.
			return "UsageView=" + this.View + " ShowWlan=" + FormatHandler.TF(this.ShowWlan) +
					" Source=" + this.Source + " OnlineBill=" + this.OnlineBill +
					Environment.NewLine + this.UsageLimits.ToString();
		}
	}
	#endregion

	#region WisprDef

	/// <summary>
	/// Settings required for WISPr
	/// </summary>
	[TypeConverterAttribute(typeof(ExpandableObjectConverter)), Serializable()]
	public class WisprDef
	{
		#region Constructors
		public WisprDef()
		{
			// WISPr is off by default, with empty URL lists. The timeouts start at 0 until
			// configured.
			this.Algorithm	= L0WisprAlgorithm.None;
			this.Arbitrary	= new AnchorPointDef();
			this.KeepAlive	= new AnchorPointDef();
			this.HotspotUrl	= new List<string>();
			this.LogoffUrl	= new List<string>();
		}

		#endregion

		#region Serializable

		/// <summary>
		/// wispr algorithm to use
		/// </summary>
		[XmlAttribute("Algorithm")]
		public L0WisprAlgorithm Algorithm { get; set; }

		/// <summary>
		/// arbitrary anchor point
		/// </summary>
		public AnchorPointDef Arbitrary { get; set; }

		/// <summary>
		/// keep alive anchor point
		/// </summary>
		public AnchorPointDef KeepAlive { get; set; }

		/// <summary>
		/// time in msec to wait for async notifty before we ask the user to enter credentials
		/// </summary>
		public int CredentialsTimeout { get; set; }

		/// <summary>
		/// % id of polling timeout
		/// </summary>
		public int PollingTimeout { get; set; }

		/// <summary>
		/// timeout for a retry after a failed logoff
		/// </summary>
		public int LogoffTimeout { get; set; }

		/// <summary>
		/// general failure timeout
		/// </summary>
		public int FailureTimeout { get; set; }


		/// <summary>
		/// URLs to detect hotspot activation
		/// used with WISPRALGORITHM.Custom
		/// </summary>
		[XmlElement("HotspotUrl")]
		public List<string> HotspotUrl { get; set; }

		/// <summary>
		/// URLs to detect logoff
		/// used with WISPRALGORITHM.Custom
		/// </summary>
		[XmlElement("LogoffUrl")]
		public List<string> LogoffUrl { get; set; }

		/// <summary>
		/// overrides the useragent for wispr requests
		/// </summary>
		public string UserAgent { get; set; }

		/// <summary>
		/// whether the request allows auto redirect (for http requests)
		/// </summary>
		[XmlAttribute("AllowAutoRedirect")]
		public bool AllowAutoRedirect { get; set; }

		#endregion
		#region Debug Printing
		/// <summary>
		/// for debug. prints the content in a human readable form
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			try
			{
				StringBuilder sb = new StringBuilder(400);

				sb.AppendFormat(
					"Wispr:Algorithm={0},Credentials={1},Polling={2},Logoff={3},Failure={4}",
					this.Algorithm,
					this.CredentialsTimeout,
					this.PollingTimeout,
					this.LogoffTimeout,
					this.FailureTimeout);
				sb.AppendLine();
				sb.Append("Arbitrary=").AppendLine(this.Arbitrary.ToString());
				sb.Append("KeepAlive=").AppendLine(this.KeepAlive.ToString());
				sb.Append("AllowAutoRedirect=").AppendLine(this.AllowAutoRedirect.ToString());

				// HotspotUrl and LogoffUrl must not be null; otherwise the catch returns the
				// exception text.
				foreach (string s in this.HotspotUrl)
				{
					sb.Append("HotspotUrl=").AppendLine(s);
				}
				foreach (string s in this.LogoffUrl)
				{
					sb.Append("LogoffUrl=").AppendLine(s);
				}

				return sb.ToString();
			}
			catch (Exception ex)
			{
				return "ToString=" + ex.ToString();
			}
		}
		#endregion
	}

	#endregion

	#region DisplayName
	/// <summary>
	/// names of features and accounts displayed on screen
	/// </summary>
	[TypeConverterAttribute(typeof(ExpandableObjectConverter)), Serializable()]
	public class DisplayName
	{
		#region Private Data
		private string abc;
		private string homeZone;
		private string g3;
		private string gprs;
		private string gsm;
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
		private string customViewGroupName4;
		private string service;
		private string marketSegment;
		private string marketSegmentSelection;
		private string onlineBill;
		private string hspa;
		private string accountMenuName;		// label of the My Acccount MenuEntry
		private string globalWiFiProductName;

		private bool localize;
		#endregion

		#region Constructors
		public DisplayName()
		{
			// Localisation is off until InitNetworkString is called, so the getters return the
			// stored text unchanged. Several defaults are "%RESX:" keys that are resolved only
			// once localisation is on.
			this.localize					= false;
			this.Locs						= new Localisations();
			this.abc						= CommonStrings.DefaultDisplayNameAbc;
			this.homeZone					= CommonStrings.DefaultDisplayNameHomeZone;
			this.g3							= CommonStrings.DefaultDisplayName3g;
			this.gsm						= CommonStrings.DefaultDisplayNameGsm;
			this.gprs						= CommonStrings.DefaultDisplayNameGprs;
			this.hsdpa						= CommonStrings.DefaultDisplayNameHsdpa;
			this.hsupa						= CommonStrings.DefaultDisplayNameHsupa;
			this.hspaplus					= CommonStrings.DefaultDisplayNameHspaplus;
			this.edge						= CommonStrings.DefaultDisplayNameEdge;
			this.lte						= CommonStrings.DefaultDisplayNameLTE;
			this.lteOrG3					= CommonStrings.DefaultDisplayNameLTEOr3g;
			this.hspa						= CommonStrings.DefaultDisplayNameHspa;
			this.lan						= CommonStrings.DefaultDisplayNameLan;
			this.wlan						= CommonStrings.DefaultDisplayNameWlan;
			this.wwan						= CommonStrings.DefaultDisplayNameWwan;
			this.webSessionsName			= CommonStrings.DefaultDisplayNameWebSessions;
			this.dialUp						= CommonStrings.DefaultDisplayNameDialUp;
			this.NetworkName				= new GenericProperties();
			this.Roaming					= new GenericProperties();

			this.applicationName			= CommonStrings.DefaultDisplayNameMainApplication;
			this.applicationShortName		= CommonStrings.DefaultShortDisplayNameMainApplication;
			this.contract					= CommonStrings.DefaultDisplayNameContract;
			this.prepay						= CommonStrings.DefaultDisplayNamePrepay;
			this.service					= CommonStrings.DefaultDisplayNameService;
			this.marketSegment				= CommonStrings.DefaultDisplayNameMarketSegment;
			this.marketSegmentSelection		= "%RESX:ChooseAccountTypeLabel";
			this.accountMenuName			= "%RESX:MyAccount";
			this.customViewName				= "%RESX:StrPrepayTabName";
			this.onlineBill					= string.Empty;
			this.customViewGroupName1		= "%RESX:StrAccountGroup";
			this.customViewGroupName2		= "%RESX:StrTopupGroup";
			this.customViewGroupName3		= string.Empty;
			this.customViewGroupName4		= string.Empty;
			this.globalWiFiProductName		= "Galrotro Global Wi-Fi";
		}
		#endregion

			#region Serialized Properties

		/// <summary>
		/// text used for feature button (usually: "ABC")
		/// </summary>
		public string Abc
		{
			get
			{
				// The first argument is the key looked up in Locs; the second is the stored or
				// default text used for it.
				return this.Text("Abc", this.abc);
			}
			set
			{
				this.abc = value;
			}
		}

		/// <summary>
		/// text used for feature button (usually: "HomeZone")
		/// </summary>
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

		/// <summary>
		/// text for bearer type GPRS,EGPRS
		/// </summary>
		public string GPRS
		{
			get
			{
				// Bearer names also go through Nods, which can add a digit-shape mark so that
				// digits in names like "3G" display as written.
				return this.Nods(this.Text("GPRS", this.gprs));
			}
			set
			{
				this.gprs = value;
			}
		}

		/// <summary>
		/// text for bearer type 3G
		/// </summary>
		public string G3
		{
			get
			{
				return this.Nods(this.Text("G3", this.g3));
			}
			set
			{
				this.g3 = value;
			}
		}

		/// <summary>
		/// text for bearer type GSM
		/// </summary>
		public string GSM
		{
			get
			{
				return this.Nods(this.Text("GSM", this.gsm));
			}
			set
			{
				this.gsm = value;
			}
		}

		/// <summary>
		/// text for bearer type HSDPA
		/// </summary>
		/// <remarks>This bearer is deprecated. Please use ComboG3 instead.</remarks>
		public string HSDPA
		{
			get
			{
				return this.Nods(this.Text("HSDPA", this.hsdpa));
			}
			set
			{
				this.hsdpa = value;
			}
		}

		/// <summary>
		/// text for bearer type EDGE
		/// </summary>
		public string EDGE
		{
			get
			{
				return this.Nods(this.Text("EDGE", this.edge));
			}
			set
			{
				this.edge = value;
			}
		}

		/// <summary>
		/// text for bearer type LTE
		/// </summary>
		public string LTE
		{
			get
			{
				return this.Nods(this.Text("LTE", this.lte));
			}
			set
			{
				this.lte = value;
			}
		}

		/// <summary>
		/// text for combination bearer type LTE/3g
		/// </summary>
		public string LTEOrG3
		{
			get
			{
				// The key "LTE/G3" contains a slash and differs from the property name; Locs
				// entries must use this key.
				return this.Nods(this.Text("LTE/G3", this.lteOrG3));
			}
			set
			{
				this.lteOrG3 = value;
			}
		}

		/// <summary>
		/// text for combination bearer type HSPA
		/// </summary>
		public string HSPA
		{
			get
			{
				return this.Nods(this.Text("HSPA", this.hspa));
			}
			set
			{
				this.hspa = value;
			}
		}


		/// <summary>
		/// text for Web Sessions
		/// </summary>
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

		/// <summary>
		/// text for bearer type HSUPA
		/// </summary>
		/// <remarks>This bearer is deprecated. Please use ComboG3 instead.</remarks>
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

		/// <summary>
		/// text for bearer type HSPAPLUS
		/// </summary>
		/// <remarks>This bearer is deprecated. Please use ComboG3 instead.</remarks>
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

		/// <summary>
		/// text for bearer type LAN
		/// </summary>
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

		/// <summary>
		/// text for bearer type WLAN
		/// </summary>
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

		/// <summary>
		/// text for bearer type WWAN
		/// </summary>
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

		/// <summary>
		/// text for bearer type DialUp
		/// </summary>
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


		/// <summary>
		/// text for contract account
		/// </summary>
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


		/// <summary>
		/// text for prepay account
		/// </summary>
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


		/// <summary>
		/// text for service
		/// </summary>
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


		/// <summary>
		/// text for market segment
		/// </summary>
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


		/// <summary>
		/// text for market segment
		/// </summary>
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


		/// <summary>
		/// text used in opco
		/// </summary>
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


		/// <summary>
		/// text for the account menu entry
		/// </summary>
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

		/// <summary>
		/// product name of the Global Wi-Fi service
		/// </summary>
		public string GlobalWiFiProductName
		{
			get
			{
				return this.Text("GlobalWiFiProductName", this.globalWiFiProductName);
			}
			set
			{
				this.globalWiFiProductName = value;
			}
		}


		/// <summary>
		/// text used for the prepay custom view tab
		/// </summary>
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

		/// <summary>
		/// text used for group name 1 in the prepay custom view tab
		/// </summary>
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

		/// <summary>
		/// text used for group name 2 in the prepay custom view tab
		/// </summary>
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


		/// <summary>
		/// text used for group name 3 in the prepay custom view tab
		/// </summary>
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
		
		/// <summary>
		/// text used for group name 4 in the prepay custom view tab
		/// </summary>
		public string CustomViewGroupName4
		{
			get
			{
				return this.Text("CustomViewGroupName4", this.customViewGroupName4);
			}
			set
			{
				this.customViewGroupName4 = value;
			}
		}


		/// <summary>
		/// text used for the application name GUI especially in switch to dialog
		/// </summary>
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

		/// <summary>
		/// text used for the application short name GUI especially after switch to to or swich to buttons
		/// </summary>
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


		/// <summary>
		/// gets/sets the messages catalogue for localizing the display names
		/// </summary>
		public Localisations Locs { get; set; }

		#endregion

		public override string ToString()
		{
			return "Display:"+this.abc+","+this.homeZone+
				Environment.NewLine + " "+this.g3 + ","+this.gprs+","+this.hsdpa+","+this.edge+","+this.hsupa+","+this.hspaplus+
				","+this.lte+","+this.gsm+Environment.NewLine+" "+
				this.webSessionsName+","+this.dialUp+Environment.NewLine+" "+
				this.lan +"|"+this.wlan+"|"+this.wwan+"*"+Environment.NewLine+
				this.NetworkName+this.Roaming+Environment.NewLine+
				" AppName=" + this.applicationName;
		}

		/// <summary>
		/// messages catalogue for the operator names
		/// </summary>
		public GenericProperties NetworkName { get; set; }

		/// <summary>
		/// messages catalogue for the roaming names
		/// </summary>
		public GenericProperties Roaming { get; set; }

		/// <summary>
		/// enables resx reading
		/// </summary>
		public void InitNetworkString()
		{
			// One-way switch: there is no method that turns localisation off again.
			this.localize = true;
		}

		/// <summary>
		/// gets the roaming specific name for the current roaming partner
		/// </summary>
		public bool SetRoaming(ConnectionData serviceData)
		{
			// serviceData must not be null. The carrier-specific entry in Roaming, when present,
			// decides the result, with the reported roaming flag passed along as the fallback.
			bool roaming = serviceData.Roaming;

			if (this.Roaming != null)
			{
				// The lookup key is the carrier ID as a string; a carrier with no entry keeps the
				// reported roaming flag.
				GenericProperty prop = this.Roaming[serviceData.CarrierID.ToString()];
				if (prop != null)
				{
					return Tools.TrueFalse(prop.Val, roaming);				
				}
			}

			return roaming;
		}

		private string Text(string id, string text)
		{
			if (this.localize)
			{
				// The stored text is resolved through the resource reader first; Locs can then
				// replace it by id.
				string val = Galrotro.Platform.Utilities.ReadResource(text);

                // Locs is used without a null check; it is set in the constructor.
                return this.Locs.ReadLocalizedText(id, val);				
			}

			return text;
		}

		private string Nods(string text)
		{
			if (this.localize)
			{
				var ci = CultureInfo.CurrentUICulture;

				// Neutral cultures and cultures whose digit substitution is not Context get the
				// text unchanged.
				if (ci.IsNeutralCulture || ci.NumberFormat.DigitSubstitution != DigitShapes.Context)
					return text;

				// U+206F (NOMINAL DIGIT SHAPES) makes the following digits show as European digits
				// rather than as shapes taken from the surrounding script.
				return string.Format("\u206F{0}", text);
			}
			return text;
		}
	}
	#endregion

	#region SetupSettings

	/// <summary>
	/// recommended setup settings
	/// </summary>
	/// <remarks>
	/// EULA file to be displayed when setup runs
	/// AskInstallationPath defines, whether the user is asked about the installation path or siomply uses PreferredInstallationPath
	/// </remarks>
	[TypeConverterAttribute(typeof(ExpandableObjectConverter)), Serializable()]
	public class SetupSettings
	{
		public bool AskEULA { get; set; }
		[Browsable(false)]
		public bool AskReports { get; set; }
		public bool ReportingEnabled { get; set; }
		public bool AskMarketSegment { get; set; }
		[Browsable(false)]
		public bool AskInstallationPath { get; set; }
		[Browsable(false)]
		public string InstallationPath { get; set; }
		public string DesktopShortcutForMISALIA { get; set; }
		public string DesktopShortcutForSMS { get; set; }
        
		public SetupSettings()
		{
			// Setup asks for reports, market segment, installation path and EULA by default. The
			// shortcut options are the strings "yes" and "no", not booleans.
			this.AskReports			= true;
			this.ReportingEnabled	= true;
			this.AskMarketSegment	= true;
			this.AskInstallationPath = true;
			this.InstallationPath = string.Empty;
			this.AskEULA			= true;
			this.DesktopShortcutForMISALIA = "yes";
			this.DesktopShortcutForSMS = "no";
		}

		public override string ToString()
		{
			// Prints only AskMarketSegment; the other setup values are left out.
			return 
				"AskMarketSegment=" + FormatHandler.TF(AskMarketSegment);
		}
	}
	#endregion

	#region SimActivationCheck
	/// <summary>
	/// settings related to activation check
	/// </summary>
	[TypeConverterAttribute(typeof(ExpandableObjectConverter)), Serializable()]
	public class SimActivationCheck
	{
		/// <summary>
		/// hotline telephone nr
		/// used in SimActivationControlDlg
		/// </summary>
		public string Phone { get; set; }
		/// <summary>
		/// hotline web url
		/// used in SimActivationControlDlg and activation wizard
		/// </summary>
		public string Url { get; set; }
		/// <summary>
		/// hotline email adress
		/// used in SimActivationControlDlg
		/// </summary>
		public string Email { get; set; }

		public override string ToString()
		{
			return "SimActivation Phone=" + Phone + ";Url=" + Url + ";Email=" + Email;
		}

		public SimActivationCheck()
		{
			// All contact fields start empty rather than null.
			this.Phone = string.Empty;
			this.Url = string.Empty;
			this.Email = string.Empty;
		}
	}
	#endregion

	#region SMS
	/// <summary>
	/// wrapper for sms parameters
	/// </summary>
	[TypeConverterAttribute(typeof(ExpandableObjectConverter)), Serializable()]
	public class SMS
	{
		/// <summary>
		/// Default maximum message validity; per the property comment, 168 means the longest
		/// validity the network supports.
		/// </summary>
		public const int MAXIMUM_MESSAGE_VALIDITY	= 168;
		/// <summary>
		/// Default notification time; NotificationTime is in days.
		/// </summary>
		public const int NOTIFICATION_TIME			= 7;

		#region Serialized Properties

		/// <summary>
		/// gets / sets the number of days when the website for sms information
		/// will be presented additional after a new message is available
		/// </summary>
		[XmlAttribute("NotificationTime")]
		public int NotificationTime { get; set; }

		/// <summary>
		/// gets / sets the maximum message validity period which is configurable
		/// by the application.
		/// 168 means: maximum validity supported by the network
		/// </summary>
		[XmlAttribute("MessageValidity")]
		public int MaximumMessageValidity { get; set; }

		/// <summary>
		/// gets / sets whether the first sms text message at startup be kept on the SIM card.
		/// </summary>
		[XmlAttribute("LeaveCopyOnSIM")]
		public bool LeaveCopyOnSIM	{get;set;}

		/// <summary>
		/// gets / sets whether the first sms text message at startup be kept on the SIM card.
		/// </summary>
		[XmlAttribute("UseLeaveCopyOnSIM")]
		public L0UseLeaveCopyOnSimOption UseLeaveCopyOnSIM{get;set;}
		#endregion

		/// <summary>
		/// ctor
		/// </summary>
		public SMS()
		{
			this.MaximumMessageValidity	= SMS.MAXIMUM_MESSAGE_VALIDITY;
			this.NotificationTime		= SMS.NOTIFICATION_TIME;
			// LeaveCopyOnSIM itself stays false by default; only the option of how it is used is
			// preset.
			this.UseLeaveCopyOnSIM		= L0UseLeaveCopyOnSimOption.EnabledActiveAtDesktopConnect;
		}

		public override string ToString()
		{
		return "SMS Val="+this.MaximumMessageValidity+";NotTime="+this.NotificationTime+";LeaveCopyOnSIM="+this.LeaveCopyOnSIM+";UseLeaveCopyOnSIM="+
			this.UseLeaveCopyOnSIM;
		}
	}
	#endregion

	#region SwitchingBehaviourDef
	/// <summary>
	/// switching behaviour settings for ABC
	/// </summary>
	[TypeConverterAttribute(typeof(ExpandableObjectConverter)), Serializable()]
	public class SwitchingBehaviourDef
	{
		#region Serializable
		public bool PreventWhenRoaming { get; set; }
		public bool PreventWhenWebSessions { get; set; }
		public bool PreventWhenVpn { get; set; }
		public bool PreventWhenBusy { get; set; }
		public L0PreventMode PreventWhenIpv4 { get; set; }
		public int PreventWhenNew { get; set; }
		public SwitchingBehaviourMode SwitchingMode { get; set; }
		public SwitchingBehaviourMode OnButtonSwitchingMode { get; set; }
		public bool RememberOnButtonMode { get; set; }
		public L0AbcSuspendMethod SuspendMethod { get; set; }
		public int StepDownPeriod { get; set; }
		public bool AutoDisconnectManual { get; set; }
		public bool HasSpecialModeChange { get; set; }
		[Browsable(false), XmlIgnore()]
		public bool RestrictToNewWwan { get; set; }
		[Browsable(false), XmlIgnore()]
		public bool ConnectionSpecific { get; set; }
		public bool PromptWhenRoaming { get; set; }
		public bool PromptWhenWebSessions { get; set; }
		public bool PromptWhenVpn { get; set; }
		public bool PromptWhenBusy { get; set; }
		[XmlIgnore(), Browsable(false)]
		public bool RequestDecisionInManualMode { get; set; }
		#endregion

		#region Constructors
		public SwitchingBehaviourDef()
		{
			// Default: nothing prevents switching, all prompts are on, switching is automatic, and
			// StepDownPeriod is 120.
			this.PreventWhenRoaming = false;
			this.PreventWhenWebSessions = false;
			this.PreventWhenVpn = false;
			this.PreventWhenBusy = false;
			this.PreventWhenIpv4 = L0PreventMode.Never;
			this.PreventWhenNew = 0;
			this.SwitchingMode = SwitchingBehaviourMode.Automatic;
			this.OnButtonSwitchingMode = SwitchingBehaviourMode.Automatic;
			this.RememberOnButtonMode = false;
			this.SuspendMethod = L0AbcSuspendMethod.None;
			this.StepDownPeriod = 120;
			this.HasSpecialModeChange = false;
			this.AutoDisconnectManual = false;
			this.PromptWhenRoaming = true;
			this.PromptWhenWebSessions = true;
			this.PromptWhenVpn = true;
			this.PromptWhenBusy = true;
		}
		#endregion

		/// <summary>
		/// takes over the settings of another switching behaviour
		/// </summary>
		/// <param name="sv"></param>
		public void Initialize(SwitchingBehaviourDef sv)
		{
			// RestrictToNewWwan, ConnectionSpecific and RequestDecisionInManualMode are not taken
			// over; they keep this instance's values.
			this.PreventWhenBusy = sv.PreventWhenBusy;
			this.PreventWhenIpv4 = sv.PreventWhenIpv4;
			this.PreventWhenNew = sv.PreventWhenNew;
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
			this.AutoDisconnectManual = sv.AutoDisconnectManual;
		}

		/// <summary>
		/// debug print
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// RequestDecisionInManualMode and ConnectionSpecific are printed although they are not
			// serialized.
			return
				"PreventWhen:Roaming|WebSessions|VPN|Busy=" + FormatHandler.TF(this.PreventWhenRoaming) + "|" + FormatHandler.TF(this.PreventWhenWebSessions) + "|" +
				FormatHandler.TF(this.PreventWhenVpn) + "|" + FormatHandler.TF(this.PreventWhenBusy) +
				";PreventWhenIpv4=" + this.PreventWhenIpv4 + ";New=" + this.PreventWhenNew +
				";SwitchingMode=" + this.SwitchingMode + ";SuspendMethod=" + this.SuspendMethod + ";StepDownPeriod=" + this.StepDownPeriod +
				";HasSpecialModeChange=" + FormatHandler.TF(this.HasSpecialModeChange) +
				";AutoDisconnectManual=" + FormatHandler.TF(this.AutoDisconnectManual) +
				";ConnectionSpecific=" + FormatHandler.TF(this.ConnectionSpecific) +
				";PromptWhen:Roaming|WebSessions|VPN|Buy=" + FormatHandler.TF(this.PromptWhenRoaming) + "|" + FormatHandler.TF(this.PromptWhenWebSessions) + "|" +
				FormatHandler.TF(this.PromptWhenVpn) + "|" + FormatHandler.TF(this.PromptWhenBusy) +
				";ReqDecMan=" + FormatHandler.TF(this.RequestDecisionInManualMode);
		}
	}
	#endregion
	}
	}
