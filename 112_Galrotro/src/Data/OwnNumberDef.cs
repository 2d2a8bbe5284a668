/*
 * Finds the SIM's own phone number (MSISDN) by sending a request over configured channels and
 * parsing the reply. The Type string sets the ordered channel list in Types and the current
 * channel. Send marks the object busy and hands SendReally to the thread pool. SendReally tries
 * each channel in order: it waits for the network, fires the SMS, USSD or MIG request, then polls
 * the current SIM's OwnNumber once a second until it is set or the timeout passes. Replies arrive
 * through the two IsMSISDN overloads, which match the text and let CheckOwnNumber extract and
 * store the number, or through the MIG notification handler; Busy, the time stamps and Message are
 * runtime state shared by these paths and kept out of the XML.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.LogEngine;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Net.NetworkInformation;
using System.Threading;
using Galrotro.Mondrian;
using System.Collections.Generic;
using System.Diagnostics;

namespace Galrotro.Data
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[Serializable]
	public class OwnNumberDef
	{
		#region Private members

		/// <summary>
		/// Both incoming definitions default to MessagePostAction.MSISDN and the answer wait to 15
		/// seconds.
		/// </summary>
		public OwnNumberDef()
		{
			Enabled = true;
			type = string.Empty;
			OutUssd = new OutUssdDef();
			InUssd = new InUssdDef();
			InUssd.Action = MessagePostAction.MSISDN;
			InSMS = new InSMSDef();
			InSMS.Action = MessagePostAction.MSISDN;
			OutSMS = new OutSMSDef();
			Message = string.Empty;
			Timeout = 15;
			TimeReceived = DateTime.MinValue;
			TimeSent = DateTime.MinValue;
			TypeCurrent = ChannelType.None;
			WsCall = new WsCallDef();
		}

		/// <summary>
		/// Backing field for Type, holding the raw channel list text exactly as assigned.
		/// </summary>
		private string type;

		private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Modem);

		/// <summary>
		/// Profile of the current retrieval run, stored by SendReally so the MIG notification
		/// handler, which gets no profile argument, can write the number to its current SIM.
		/// </summary>
		private MobileConnectProfile mobileConnectProfile;

		#endregion
	
		#region Properties

		[XmlAttribute("Enabled")]
		public Boolean Enabled { get; set; }
		/// <summary>
		/// Seconds SendReally polls for an answer after each request; 0 means 60 seconds for SMS,
		/// USSD and WS, and a single check for MIG.
		/// </summary>
		[XmlAttribute("Timeout")]
		public int Timeout { get; set; }

		/// <summary>
		/// Channel in use: the first parsed entry of Type, then whichever channel SendReally is
		/// trying; ToString reads it to choose what to print.
		/// </summary>
		[XmlIgnore]
		public ChannelType TypeCurrent { get; set; }
		
		/// <summary>
		/// List of ChannelNames like "Sms,USSD" (ascending order)
		/// </summary>
		[XmlAttribute("Type")]
		public string Type 
		{
			get
			{
				return type;
			}
			set	//e.g. "SMS,USSD,WS,MIG" (ascending order)
			{
				// The raw text is kept even when no name in it parses.
				type = value;
				// On null or empty input Types keeps its previous value; only TypeCurrent is
				// reset.
				if (string.IsNullOrEmpty(value))
				{
					TypeCurrent = ChannelType.None;
					logger.Log(TraceLevel.Info, "XmlAttribute Type (channel type) is null or empty -> TypeCurrent=ChannelType.None ");
					return;
				}
				// Example: "SMS, ussd,Foo" splits into three names; matching ignores case, so
				// Types becomes [SMS, USSD], Foo is logged and skipped, and TypeCurrent is SMS.
				string[] names = value.Split(new char[] { ',' });

				List<ChannelType> channels = new List<ChannelType>();
				foreach (string name in names)
				{
					if (!string.IsNullOrEmpty(name.Trim()))
					{
						try
						{
							channels.Add((ChannelType)Enum.Parse(typeof(ChannelType), name.Trim(), true));
							logger.Log(TraceLevel.Info, "Added channel type " + name.Trim());
						}
						catch
						{
							logger.Log(TraceLevel.Info, "Can't add channel type " + name.Trim());
						}
					}
				}
				Types = channels;
				if (channels.Count == 0)
				{
					logger.Log(TraceLevel.Info, "TypeCurrent=ChannelType.None");
					TypeCurrent = ChannelType.None;
				}
				else
				{
					logger.Log(TraceLevel.Info, "TypeCurrent=" + channels[0]);
					TypeCurrent = channels[0];
				}
			}
		}

		/// <summary>
		/// Ascending sequence of	ChannelType from Type
		/// </summary>

		[XmlIgnore]
		public List<ChannelType> Types { get; set; }

		[XmlElement("OutUssd")]
		public OutUssdDef OutUssd { get; set; }

		[XmlElement("InUssd")]
		public InUssdDef InUssd { get; set; }

		public InSMSDef InSMS { get; set; }

		public OutSMSDef OutSMS { get; set; }

		[XmlElement("WSCall")]
		public WsCallDef WsCall { get; set; }		//Not yet implemented

		#endregion

		#region Non-persistent properties

		/// <summary>
		/// Set by Send and cleared by SendReally, the MIG handler or the error path; while it is
		/// true, further Send calls return at once.
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		internal Boolean Busy { get; set; }
		[XmlIgnore]
		[Browsable(false)]
		internal DateTime TimeBusy { get; set; }
		[Browsable(false)]
		[XmlIgnore]
		internal DateTime TimeSent { get; set; }
		[Browsable(false)]
		[XmlIgnore]
		internal DateTime TimeReceived { get; set; }
		/// <summary>
		/// Last matched reply text, set by both IsMSISDN overloads before the number is checked,
		/// and shown by PrintBusy.
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
		internal string Message { get; set; }

		#endregion

		/// <summary>
		/// Builds a one-line status of the busy flag and times; each time still at
		/// DateTime.MinValue shows as "-", others in day/month/year form with milliseconds.
		/// </summary>
		public string PrintBusy()
		{
			string sinceWhen = "-";
			if (TimeBusy != DateTime.MinValue)
			{
				sinceWhen = " since " + TimeBusy.ToString("dd/MM/yyyy HH:mm:ss.fff");
			}
			string res = "Busy=" + FormatHandler.TF(Busy) + sinceWhen;

			if (TimeSent == DateTime.MinValue)
			{
				res += " Sent:-";
			}
			else
			{
				res += " Sent:" + TimeSent.ToString("dd/MM/yyyy HH:mm:ss.fff");
			}
			if (TimeReceived == DateTime.MinValue)
			{
				res += " Rcvd:-";
			}
			else
			{
				res += " Rcvd=" + TimeReceived.ToString("dd/MM/yyyy HH:mm:ss.fff");
			}
			if (!string.IsNullOrEmpty(Message))
				res += " Msg=" + Message;
			return res;
		}
		
		public override string ToString()
		{
			string res = "OwnNumber ";
			// Only the definitions of the current channel are printed; for MIG and None just the
			// prefix and the busy status appear.
			switch (TypeCurrent)
			{
				case ChannelType.SMS:
					if (OutSMS != null)
						res += " OUT:" + OutSMS.ToString();
					if (InSMS != null)
						res += " IN:" + InSMS.ToString();
					break;

				case ChannelType.USSD:
					if (OutUssd != null)
						res += " OUT:" + OutUssd.ToString();
					if (InUssd != null)
						res += " IN:" + InUssd.ToString();
					break;

				case ChannelType.WS:
					res += " " + WsCall.ToString(); 
					break;
			} //switch

			res += PrintBusy();
			return res;
		}
	 
		/// <summary>
		/// Returns at once: the retrieval runs on a thread-pool thread, and Busy set here stops a
		/// second call from starting a parallel run until it is cleared.
		/// </summary>
		public void Send(MobileConnectProfile mcp)
		{
			using (Tracer tracer = new Tracer("OwnNumber: Caller=" + StackHandler.GetCaller() + " Enabled= " + Enabled + "ChannelType=" + TypeCurrent + " " + PrintBusy()))
			{
				if (!Enabled)
					return;
				if (TypeCurrent == ChannelType.None)
					 return;
				
				if (Busy)
				{
					tracer.WriteTraceLine("OwnNumber: Busy since " + TimeSent.ToString("dd/MM/yyyy HH:mm:ss.fff"));
					return;
				}
				Busy = true;
				TimeBusy = DateTime.Now;

				System.Threading.ThreadPool.QueueUserWorkItem(param =>
				{
					SendReally(mcp);
				});
			}
		}

		/// <summary>
		/// Handles an incoming SMS: returns InSMS only when InSMS.IsSpecial accepts sender and text
		/// and CheckOwnNumber extracts a valid number into the current SIM; otherwise, or on any
		/// exception, returns null.
		/// </summary>
		internal InSMSDef IsMSISDN(string fromNumber, string smsMessage, MobileConnectProfile mcp, string phonePrefix, string trunkPrefix, MessageClass isClass)
		{
			using (Tracer tracer = new Tracer("SmsEnabled= " + InSMS.Enabled))
			{
				try
				{
					if (!InSMS.Enabled)
						return null;

					SimCard SIM = mcp.Sims.Current;
					if (string.IsNullOrEmpty(fromNumber) || string.IsNullOrEmpty(smsMessage))
					{
						tracer.WriteTraceLine("fromNumber or message is empty");
						return null;
					}

					InSMSDef def = InSMS.IsSpecial(fromNumber, smsMessage, DateTime.Now, mcp, isClass);
					if (def == null)
					{
						tracer.WriteTraceLine("IsSpecial = false");
						return null;
					}
					
					// Message is stored even if the number check below then fails.
					Message = smsMessage;

					if (CheckOwnNumber(tracer, SIM, smsMessage, InSMS.Result, phonePrefix, trunkPrefix))
					{
						return InSMS;
					}
					tracer.WriteTraceLine("CheckOwnNumber not successful");
					return null;
				}
				catch (Exception ex)
				{
					tracer.WriteErrorLine("OwnNumberSMS: " + ex);
					return null;
				}
			}
		}

		/// <summary>
		/// USSD counterpart: the answer text is matched by InUssd.IsSpecial and parsed with the
		/// template in InUssd.Result.
		/// </summary>
		public InUssdDef IsMSISDN(string message, MobileConnectProfile mcp, string phonePrefix, string trunkPrefix)
		{
			using (Tracer tracer = new Tracer("UssdEnabled= " + InUssd.Enabled))
			{
				try
				{
					if (!InUssd.Enabled)
						return null;

					SimCard SIM = mcp.Sims.Current;

					if (string.IsNullOrEmpty(message))
					{
						tracer.WriteTraceLine("Empty message");
						return null;
					}

					InUssdDef def = InUssd.IsSpecial(message, mcp);
					if (def == null)
					{
						tracer.WriteTraceLine("IsSpecial = false");
						return null;
					}
					Message = message.TrimEnd();

					if (CheckOwnNumber(tracer, SIM, message, InUssd.Result, phonePrefix, trunkPrefix))
					{
						// A successful answer ends the session, so the cancel handler attached by
						// CallUssd is detached.
						Utilities.RemotingInterface.OnUssdCanceled -= UssdSessionCanceled;
						return InUssd;
					}
					return null;
				}
				catch (Exception ex)
				{
					tracer.WriteErrorLine(ex);
					return null;
				}
			}
		}


		/// <summary>
		/// For each channel in Types order it stops once the SIM has a number, otherwise waits for
		/// that channel's network, sends the request and polls for the answer.
		/// </summary>
		void SendReally(MobileConnectProfile mcp)
		{
			using (Tracer tracer = new Tracer())
			{
				try
				{
					// Types is never set in the constructor. If Type was never assigned, this
					// throws, the error is caught below, and Busy is cleared there.
					foreach (ChannelType channelType in Types)
					{
						// A number already known, or set by an earlier channel, ends the run and
						// releases Busy.
						if ((mcp.Sims.Current != null) && !string.IsNullOrEmpty(mcp.Sims.Current.OwnNumber))
						{
							Busy = false;
							return;
						}
						logger.Log(TraceLevel.Info, "OwnNumber: MSISDN retrieval via channel " + channelType);

						TypeCurrent = channelType;

						// Must be set before CallMig, because Mondrian_MsisdnAvailable writes the
						// number through this field.
						mobileConnectProfile = mcp;

						bool isOpen=false;
						if ((TypeCurrent == ChannelType.SMS) || (TypeCurrent == ChannelType.USSD))
						{
							// SMS and USSD need the mobile network; the wait is delegated to
							// Utilities with a limit of 120.
							isOpen = Utilities.WaitUntilNetworkAvailable(tracer, 120);
						}
						else if ((TypeCurrent == ChannelType.MIG) || (TypeCurrent == ChannelType.WS))
						{
							if (NetworkInterface.GetIsNetworkAvailable())
							{
								isOpen = true;
							}
							else
							{
								// Internet channels: the last one in the list waits without limit,
								// earlier ones give up after 90 seconds and move on to the next
								// channel.
								int channelTypeIndex = Types.IndexOf(TypeCurrent);
								if (channelTypeIndex == Types.Count - 1)
								{	//last channel type in priority list
									isOpen = WaitUntilInternetAvailable(-1);	//forever
								}
								else
								{
									isOpen = WaitUntilInternetAvailable(90);	//max. 90 seconds

									if (!isOpen)
										continue;	//next channel type
								}
							}
						}
						else
						{
							// Any other channel type, including None, is skipped.
							continue;
						}

						if (isOpen)
						{
							logger.Log(TraceLevel.Info, "OwnNumber:" + TypeCurrent + " is open.");

							TimeSent = DateTime.Now;

							switch (TypeCurrent)
							{
								case ChannelType.SMS:
									CallSms(tracer);
									break;

								case ChannelType.USSD:
									CallUssd(tracer);
									break;

								case ChannelType.WS:
									CallWs(tracer);
									break;

								case ChannelType.MIG:
									CallMig(tracer,mcp);
									break;
							} //switch

							// Example: Timeout 15 gives 16 checks about a second apart; Timeout 0
							// gives 61 on SMS or USSD, but one on MIG.
							int realTimeout = Timeout;
							if (Timeout == 0 && TypeCurrent != ChannelType.MIG)
							{
								realTimeout = 60;
							}

							//wait for answer...
							for (int i = 0; i < realTimeout + 1; i++)
							{
								if ((mcp.Sims.Current != null) && !string.IsNullOrEmpty(mcp.Sims.Current.OwnNumber))
								{
									Busy = false;
									break;
								}
								Thread.Sleep(1000);
							}

							//timeout, i.e. received no OwnNumber
							if ((mcp.Sims.Current == null) || string.IsNullOrEmpty(mcp.Sims.Current.OwnNumber))
							{
								// Only a timeout on the last channel shows the user message
								// (unless Timeout is 0) and clears Busy; earlier channels fall
								// through to the next one with Busy still set.
								EnvironmentData.BaseLogger.Log(TraceLevel.Info, "OwnNumber: Timeout(={0}) on Channel {1}", realTimeout, channelType);

								if (Types[Types.Count-1] == channelType)
								{
									if(Timeout!=0)
										Utilities.ShowMessage(MessageID.OwnNumberRetrieval_Timeout, "Timeout");
									EnvironmentData.BaseLogger.Log(TraceLevel.Warning, "Timeout:" + this);
									Busy = false;
								}
							}
						}
						else
						{
							// When no channel opens, Busy is cleared only after the last one has
							// failed.
							if (Types[Types.Count - 1] == channelType)
							{
								logger.Log(TraceLevel.Error, "OwnNumber: No channel open");
								Busy = false;
							}
						}
					}
				}
				catch (Exception e)
				{
					tracer.WriteErrorLine(e);
					Busy = false;
				}
			}
		}

		void CallUssd(Tracer tracer)
		{
			try
			{
				tracer.WriteTraceLine("OwnNumber: Try via USSD");
				// The USSD string is the service number followed by the message text, with Timeout
				// passed along.
				Utilities.RemotingInterface.SendUssdCommand(USSD.SendUssd, OutUssd.Number + OutUssd.Msg, Timeout);
				// Detaching first keeps a single handler attached when CallUssd runs more than
				// once.
				Utilities.RemotingInterface.OnUssdCanceled -= UssdSessionCanceled;
				Utilities.RemotingInterface.OnUssdCanceled += UssdSessionCanceled;
			}
			catch (Exception ex)
			{
				tracer.WriteErrorLine(ex);
			}
		}

		void CallSms(Tracer tracer)
		{
			try
			{
				tracer.WriteTraceLine("OwnNumber: Try via SMS");
				// Each request gets a fresh Guid and asks for delivery confirmation.
				Utilities.RemotingInterface.SendSms(Guid.NewGuid(), OutSMS.Number, OutSMS.Msg, DateTime.Now, SendSmsMode.ExpectDelivery);
			}
			catch (Exception ex)
			{
				tracer.WriteErrorLine(ex);
			}
		}

		void CallWs(Tracer tracer)
		{
			try
			{
				tracer.WriteTraceLine("OwnNumber: Try via WS");

				tracer.WriteErrorLine("Not implemented yet");

			}
			catch (Exception ex)
			{
				tracer.WriteErrorLine(ex);
			}
		}

		void CallMig(Tracer tracer, MobileConnectProfile mcp)
		{
			try
			{
				tracer.WriteTraceLine("OwnNumber: Try via MIG, Timeout=" + Timeout);

				// The handler detaches itself when the notification arrives.
				Mondrian.Mondrian.GetMsisdnNotification += Mondrian_MsisdnAvailable;
				Mondrian.Mondrian.Sleep = 5000;	//milliseconds, i.e. wait 5 seconds until you returns msisdn
				// Throws if there is no current SIM; the error is only traced.
				Mondrian.Mondrian.GetMsisdn(mcp.Sims.Current.IMSI);
			}
			catch (Exception ex)
			{
				tracer.WriteErrorLine(ex);
			}
		}

		/// <summary>
		/// Busy is cleared even when the response carries no number.
		/// </summary>
		void Mondrian_MsisdnAvailable(object sender, Mondrian.EventArgs<MigResponseMsisdn> ea)
		{
			Mondrian.Mondrian.GetMsisdnNotification -= Mondrian_MsisdnAvailable;
			if (!string.IsNullOrEmpty(ea.Value.msisdn))
			{	//done
				mobileConnectProfile.Sims.Current.OwnNumber = ea.Value.msisdn;
			}
			Busy = false;
		}

		/// <summary>
		/// wait until the configured network is available 
		/// </summary>
		/// <param name="timeout">-1 forever, > 0 until timeout or network available</param>
		/// <returns>true, if network is available</returns>

		static bool WaitUntilInternetAvailable(int timeout)
		{
			// Checks once a second: timeout 90 means at most 90 checks, 0 or 1 means one check, -1
			// loops until a network appears; returns false only when the count runs out.
			bool networkAvailable = false;
			bool forever = false;
			int count = 0;
			if (timeout == -1)
				forever = true;
			do
			{
				if (NetworkInterface.GetIsNetworkAvailable()) 
				{	
					networkAvailable = true;
					break;
				}
				System.Threading.Thread.Sleep(1000);
				count++;
			} while ((count < timeout) || forever);
			return networkAvailable;
		}

		/// <summary>
		/// Cuts the number out of message using the result template, where %MSISDN% marks the
		/// number and the text around it must match. Example: template "No: %MSISDN%." and message
		/// "No: 0123 456." give index 4, prefix "No: " and suffix ".", so the number is "0123 456".
		/// </summary>
		private bool CheckOwnNumber(Tracer tracer, SimCard sim, string message, string result, string phonePrefix, string trunkPrefix)
		{
			tracer.WriteTraceLine("Result=" + result + ";Phone/Trunk=" + phonePrefix + "/" + trunkPrefix);

			//case no result defined -> use default result
			if (string.IsNullOrEmpty(result))
			{
				// An empty template means the whole message is taken as the number.
				result = "%MSISDN%";
				tracer.WriteTraceLine("Use " + result);
			}

			string prefix = string.Empty;
			string suffix = string.Empty;

			int pattern_length = "%MSISDN%".Length;
			if ((pattern_length > result.Length) || !result.Contains("%MSISDN%"))
			{
				tracer.WriteErrorLine("Invalid Result: " + result);
				return false;
			}

			int index = result.IndexOf("%MSISDN%");
			int start = index + pattern_length;
			int removelength = 0;
			if (index > 0)
			{
				prefix = result.Substring(0, index);
				if (!message.StartsWith(prefix))
				{
					tracer.WriteErrorLine("Prefix: " + prefix);
					return false;
				}
			}
			if (result.Length > start)
			{
				suffix = result.Substring(start);
				if (!message.EndsWith(suffix, StringComparison.Ordinal))
				{
					tracer.WriteErrorLine("Suffix: " + suffix);
					return false;
				}
				removelength = suffix.Length;
			}

			if (sim != null)
			{
				tracer.WriteTraceLine("Prefix=" + prefix + "; Suffix=" + suffix + "; SIM=" + sim);

				// The cut starts at the marker's position in the template, which works because the
				// message was checked to begin with the same prefix.
				string number = message.Substring(index);
				number = number.Substring((0), number.Length - removelength).Trim();

				if (string.IsNullOrEmpty(number))
				{
					tracer.WriteErrorLine("Number is empty; Old=" + sim.OwnNumber);
					return false;
				}

				//no logging because we can't decide if this is an unsolicited message or not
				if (!Tools.CheckPhoneNumber(number))
				{
					// A rejected number is reported as an error only while a retrieval is running.
					if (Busy)
					{
						tracer.WriteErrorLine("Number is wrong: " + number);
					}
					else
					{
						tracer.WriteTraceLine("No unsolicited MSISDN");
					}
					return false;
				}

				string lastNumber = sim.OwnNumber;

				// The number is stored in international form built from the phone and trunk
				// prefixes; the old value is traced.
				sim.OwnNumber = Tools.GetInternationalPhoneNumber(number, phonePrefix, trunkPrefix);
				tracer.WriteTraceLine("SIM.OwnNumber='{0}'.  NewNumber={1} PhonePrefix={2} TrunkPrefix={3} Old='{4}'", sim.OwnNumber, number, phonePrefix, trunkPrefix, lastNumber);
				
			}
			else
			{
				tracer.WriteTraceLine("no current SIM");
				return false;
			}
			// TimeReceived is updated only on success.
			TimeReceived = DateTime.Now;
			tracer.WriteTraceLine("OwnNumber OK: " + PrintBusy());
			return true;
		}

		/// <summary>
		/// Detaches itself once a cancel arrives for a SendUssd command; other USSD types leave it
		/// attached.
		/// </summary>
		void UssdSessionCanceled(object sender, UssdCanceledEventArgs ussdEvent)
		{
			if(ussdEvent.UssdType==(USSD.SendUssd))
			{
				using (Tracer tracer = new Tracer())
				{
					tracer.WriteTraceLine("Ussd command {0} canceled, reason = {1}", ussdEvent.UssdType.ToString(), ussdEvent.ResultCode);
					Utilities.RemotingInterface.OnUssdCanceled -= UssdSessionCanceled;
				}	
			}
		}
	}
}
