/*
 * Holds serializable settings for balance checks, home-zone detection, a custom view flag and
 * incoming SMS definitions, and carries out the work they describe. Balance.Send queues an SMS or
 * USSD request on the thread pool, marks SMS checks busy and starts a watcher thread that times
 * them out. Incoming messages go to IsResponse, which hands matching to InSMSDef or InUssdDef and
 * clears the busy state through ShowBalance. HomeZoneSettings either polls a URL and maps a
 * one-character status code to a HomeZoneState, or switches to Abroad when its own InSMSDef
 * matches an SMS. InSMSDef filters an arrival by sender, text pattern and class, stores it on
 * itself, raises the static OnArrived event and then runs its configured action: a message box, a
 * browser launch or a plugin on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.IO.Ports;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Xml.Serialization;

using Galrotro.Base.CppInternals;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.LogEngine;



using System.Diagnostics.CodeAnalysis;

namespace Galrotro.Platform
{
	/// <summary>
	///A balance checker set. Implement for USSD and SMS.
	/// </summary>
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	[Serializable()]
	[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class Balance
	{
		#region  Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public Balance()
		{
			// Busy is tracked only for non-USSD channels. Send sets it, and ShowBalance or the Run
			// watcher clears it, so starting false lets the first Send go through.
			Busy = false;
			Type = ChannelType.None;
			Replace = string.Empty;
			With = string.Empty;
			balanceTitle = string.Empty;
			// Timeout is in seconds, since Run sleeps 1000 ms per loop, so the default 15 gives up
			// after about 15 s. The same value is handed to the USSD send call, and a value of 0
			// or less starts no watcher thread for SMS.
			Timeout = 15;
			OutUssd = new OutUssdDef();
			InUssd = new InUssdDef();
			OutSMS = new OutSMSDef();
			InSMS = new InSMSDef();
			WsCall = new WsCallDef();
			// DateTime.MinValue marks a time that was never set, and PrintBusy prints it as '-'.
			TimeSent = DateTime.MinValue; //meaningless
			TimeReceived = DateTime.MinValue; //meaningless
			Locs = new Localisations();
		} //Balance

		#endregion Constructor

		#region Properties



		/// <summary>Get/Set whether is this a busy ussd checker (app specific)</summary>
		[Browsable(false)]
		[XmlIgnore()]
		internal bool Busy { get; set; }

		/// <summary>Get/Set the message type.</summary>
		[XmlAttribute("Type")]
		public ChannelType Type { get; set; }

		/// <summary>Get/Set the replace string.</summary>
		[XmlAttribute("Replace")]
		public string Replace { get; set; }

		/// <summary>Get/Set the with string.</summary>
		[XmlAttribute("With")]
		public string With { get; set; }

		/// <summary>
		/// Reads of BalanceTitle always return Locs.ReadLocalizedText with this field as the second
		/// argument, so callers get that result rather than this field directly.
		/// </summary>
		private string balanceTitle;
		/// <summary>
		/// Get/Set the balance title.
		/// </summary>
		[XmlAttribute("BalanceTitle")]
		public string BalanceTitle
		{
			get
			{
				return Locs.ReadLocalizedText("BalanceTitle", balanceTitle);
			}
			set
			{
				balanceTitle = value;
			}
		}

		/// <summary>
		/// Get/Set the timeout.
		/// </summary>
		[XmlAttribute("Timeout")]
		public int Timeout { get; set; }

		/// <summary>Get/Set the outgoing ussd definitions.</summary>
		[XmlElement("OutUssd")]
		public OutUssdDef OutUssd { get; set; }

		/// <summary>Get/Set the incoming ussd definitions.</summary>
		[XmlElement("InUssd")]
		public InUssdDef InUssd { get; set; }

		/// <summary>Get/Set the outgoing sms definitions.</summary>
		[XmlElement("OutSMS")]
		public OutSMSDef OutSMS { get; set; }

		/// <summary>Get/Set the incoming sms definitions.</summary>
		[XmlElement("InSMS")]
		public InSMSDef InSMS { get; set; }

		/// <summary>Get/Set the web service call definitions.</summary>
		[XmlElement("WSCall")]
		public WsCallDef WsCall { get; set; }

		/// <summary>
		/// Get/Set the localisations.
		/// </summary>
		public Localisations Locs { get; set; }

		/// <summary>
		/// Get/Sets the time sent.
		/// </summary>
		[XmlIgnore()]
		[Browsable(false)]
		internal DateTime TimeSent { get; set; }

		/// <summary>
		/// Gets/Sets the time received.
		/// </summary>
		[Browsable(false)]
		[XmlIgnore()]
		internal DateTime TimeReceived { get; set; }
		#endregion Properties

		/// <summary>
		/// When was last sent and received.
		/// </summary>
		/// <returns>Busy and time sent and received.</returns>
		public string PrintBusy()
		{
			// USSD checks never use Busy or the timestamps, so only the other types report them.
			// For example, an SMS check that was sent but not yet answered prints "Busy=" with
			// FormatHandler.TF(true), then " Sent:" with the time to milliseconds, then " Rcvd:-".
			string busy;
			if (Type == ChannelType.USSD)
			{
				busy = string.Empty;
			}
			else
			{
				busy = "Busy=" + FormatHandler.TF(Busy);

				if (TimeSent == DateTime.MinValue)
				{
					busy += " Sent:-";
				}
				else
				{
					busy += @" Sent:" + TimeSent.ToString("dd/MM/yyyy HH:mm:ss.fff");
				}

				if (TimeReceived == DateTime.MinValue)
				{
					busy += " Rcvd:-";
				}
				else
				{
					busy += @" Rcvd=" + TimeReceived.ToString("dd/MM/yyyy HH:mm:ss.fff");
				}
			}
			return busy;
		} //PrintBusy

		/// <summary>
		/// For internal use only.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Type, both replace strings and Timeout always appear. Only the channel in use adds
			// its outgoing and incoming definitions on a new line, so None adds nothing before the
			// busy text.
			string s = @"Balance=" + Type + @" (" + Replace + @"->" + With + @") Timeout=" + Timeout;
			switch (Type)
			{
				case ChannelType.SMS:
					s += Environment.NewLine + OutSMS + @" " + InSMS;
					break;

				case ChannelType.USSD:
					s += Environment.NewLine + OutUssd + @" " + InUssd;
					break;

				case ChannelType.WS:
					s += Environment.NewLine + WsCall;
					break;
			}
			s += PrintBusy();
			return s;
		} //ToString

		/// <summary>
		/// Sends the balance request.
		/// </summary>
		public void Send()
		{
			// The thread pool does the actual send, so the caller returns at once. Errors thrown
			// while checking or queuing are logged here and not passed on.
			using (Tracer tracer = new Tracer())
			{
				try
				{
					if (Type == ChannelType.None)
					{
						tracer.WriteErrorLine(@"Invalid Type=" + Type);
						return;
					}
					// Only non-USSD checks are guarded by Busy: a second Send while an SMS answer
					// is pending is logged and dropped. USSD relies on the cancel event instead.
					if (Type != ChannelType.USSD)
					{
						if (Busy)
						{
							tracer.WriteErrorLine(@"Check Balance: " + PrintBusy());
							return;
						}
						Busy = true;
						// TimeSent is stamped before the work is queued, and CallSms forwards this
						// same value to SendSms.
						TimeSent = DateTime.Now;
					}

					switch (Type)
					{
						case ChannelType.SMS:
							ThreadPool.QueueUserWorkItem(state => CallSms());
							// The watcher thread starts after the work is queued and runs
							// alongside the send. It clears Busy with an error popup if no
							// matching SMS arrives within Timeout seconds.
							InitTimout();
							break;

						case ChannelType.USSD:
							ThreadPool.QueueUserWorkItem(state => CallUssd());
							// Removing before adding keeps at most one subscription of this
							// handler even when Send is called repeatedly. IsResponse and
							// UssdSessionCanceled remove it again when the session ends.
							Utilities.RemotingInterface.OnUssdCanceled -= UssdSessionCanceled;
							Utilities.RemotingInterface.OnUssdCanceled += UssdSessionCanceled;
							break;

						case ChannelType.WS:
							break;
					}
				}
				catch (Exception ex)
				{
					tracer.WriteErrorLine(ex);
				}
			}
		} //Send

		/// <summary>MBB has received an incoming sms, is this the one we're looking for?</summary>
		/// <param name="fromNumber">The sender.</param>
		/// <param name="message">The sms message.</param>
		/// <param name="mcp">The profile.</param>
		/// <param name="isClass">Sms class.</param>
		/// <returns>The incoming sms definitions.</returns>
		internal InSMSDef IsResponse(string fromNumber, string message, MobileConnectProfile mcp, L0MessageClass isClass)
		{
			// Only SMS checks with a known sender are matched. The mcp check comes after that
			// test, so other types accept a null profile and simply return null.
			if (Type == ChannelType.SMS && !string.IsNullOrEmpty(fromNumber))
			{
				if (mcp == null)
				{
					throw new ArgumentNullException(@"mcp");
				}
				// InSMS.IsSpecial runs the number, pattern and class checks and its own action
				// dispatch. A non-null result means a match, with the arrived text stored in its
				// Message, and that text becomes the balance shown.
				InSMSDef special = InSMS.IsSpecial(fromNumber, message, DateTime.Now, mcp, isClass);
				if (special != null)
				{
					ShowBalance(special.Message);
					// On a match IsSpecial returns the InSMS instance itself, so this is the same
					// object as special.
					return InSMS;
				}
			}
			return null;
		} //IsResponse

		/// <summary>MBB has received an incoming ussd, is this the one we're looking for?</summary>
		/// <param name="message">The ussd message.</param>
		/// <param name="mcp">The profile.</param>
		/// <returns>The incoming ussd definitions.</returns>
		public InUssdDef IsResponse(string message, MobileConnectProfile mcp)
		{
			if (Type == ChannelType.USSD)
			{
				if (mcp == null)
				{
					throw new ArgumentNullException(@"mcp");
				}
				// A match ends the USSD session for this checker, so the cancel listener added by
				// Send is dropped here. Unmatched messages leave it subscribed.
				InUssdDef special = InUssd.IsSpecial(message, mcp);
				if (special != null)
				{
					ShowBalance(special.Message);
					//unsubscribe listener UssdSessionCanceled;
					Utilities.RemotingInterface.OnUssdCanceled -= UssdSessionCanceled;
					return special;
				}
			}
			return null;
		} //IsResponse

		private void CallUssd()
		{
			using (Tracer tracer = new Tracer())
			{
				try
				{
					// Number and Msg are joined into one USSD string, for example "*100" and "#"
					// give "*100#". Timeout is passed through unchanged.
					Utilities.RemotingInterface.SendUssdCommand(USSD.OneShotUssd, OutUssd.Number + OutUssd.Msg, Timeout);
				}
				catch (Exception ex)
				{
					tracer.WriteErrorLine(ex);
				}
			}
		} //CallUssd

		private void CallSms()
		{
			using (var tracer = new Tracer())
			{
				// A failed SMS send is only logged and Busy stays set, so the Run watcher later
				// reports a timeout.
				try
				{
					// Each request gets a fresh Guid, and the TimeSent stamped by Send is
					// forwarded as the send time.
					Utilities.RemotingInterface.SendSms(Guid.NewGuid(), OutSMS.Number, OutSMS.Msg, TimeSent, SendSmsMode.Total);
				}
				catch (Exception ex)
				{
					tracer.WriteErrorLine(ex);
				}
			}
		} //CallSms

		private void ShowBalance(string message)
		{
			if (message == null)
			{
				throw new ArgumentNullException(@"message");
			}

			// Clearing Busy makes the Run watcher leave its loop within one second and log
			// completion instead of a timeout. It happens before logging, so PrintBusy already
			// reports the finished state.
			TimeReceived = DateTime.Now;

			Busy = false;
			Utilities.Logger.Log(TraceLevel.Verbose, string.Concat(@"Balance--->", message, PrintBusy()));
			// Without a title, the predefined popup for MessageID.BalarceCheckPopup is used;
			// otherwise a plain information box with the title is shown. Both show the text after
			// the Replace/With substitution.
			if (string.IsNullOrEmpty(BalanceTitle))
			{
				Utilities.ShowMessage(MessageID.BalarceCheckPopup, ReplaceMessage(message));
			}
			else
			{
				Utilities.ShowMessage(BalanceTitle, ReplaceMessage(message), MessageBoxIcon.Information);
			}
		} //ShowBalance

		private void InitTimout()
		{
			// With Timeout of 0 or less, only a matching answer clears Busy, and further SMS Sends
			// are refused until it arrives.
			if (Timeout > 0) //else wait indefinitely
			{
				// A background thread never keeps the process alive. It copies the caller's
				// culture settings so the text it produces uses the same cultures as the caller.
				new Thread(Run)
				{
					Name = @"WBal",
					IsBackground = true,
					CurrentCulture = Thread.CurrentThread.CurrentCulture,
					CurrentUICulture = Thread.CurrentThread.CurrentUICulture
				}.Start();
			} //endif
		} //InitTimout

		private void Run()
		{
			using (Tracer tracer = new Tracer())
			{
				try
				{
					// Busy is polled once a second. With Timeout 15 and an answer after 4.5 s, the
					// loop first sees Busy false on its sixth check (i = 5) and breaks.
					for (int i = 0; i < Timeout; ++i)
					{
						if (!Busy)
						{
							break; //for
						}
						Thread.Sleep(1000);
					} //for

					//epilogue
					if (Busy)
					{
						//timeout!
						EnvironmentData.BaseLogger.Log(TraceLevel.Error, @"Timeout: " + this);
						// The timeout moment is written into TimeSent. Busy is cleared last, after
						// ShowMessage returns, so a further Send is refused until then.
						TimeSent = DateTime.Now; //for TimeReceived
						Utilities.ShowMessage(MessageID.BalanceCheckError, @"Timeout");
						Busy = false;
					}
					else
					{
						tracer.WriteTraceLine(@"Done: " + PrintBusy());
					}
				}
				catch (Exception ex)
				{
					tracer.WriteErrorLine(@"Run: " + ex);
				}
			}
		} //Run

		/// <summary>
		/// Only one-shot sessions, the kind CallUssd sends, are handled. The handler unsubscribes
		/// itself on the first such event, so later cancellations are ignored until the next Send.
		/// </summary>
		private void UssdSessionCanceled(object sender, UssdCanceledEventArgs ussdEvent)
		{
			if (ussdEvent.UssdType == USSD.OneShotUssd)
			{
				using (var tracer = new Tracer())
				{
					tracer.WriteTraceLine(@"Ussd command {0} canceled, reason = {1}",
					                      ussdEvent.UssdType.ToString(), ussdEvent.ResultCode);
				}
				Utilities.RemotingInterface.OnUssdCanceled -= UssdSessionCanceled;

				// ReportError on the outgoing definition decides whether a cancellation is shown
				// at all. When Timeout is 0, a cancel carrying the in-progress code is also kept
				// silent.
				if (!OutUssd.ReportError)
				{
					return;
				}
				if (ussdEvent.ResultCode == UssdResultCode.USSD_RESPONSE_COMMAND_IN_PROGRESS && Timeout == 0)
				{
					return;
				}
				Utilities.ShowMessage(MessageID.BalanceCheckError, ussdEvent.ResultCode.ToString());
			}//endif
		} //UssdSessionCanceled

		private string ReplaceMessage(string originalMessage)
		{
			// Replacement runs only when Replace is non-empty, since string.Replace throws on an
			// empty search string. Every occurrence is replaced, so Replace "." and With "," turn
			// "1.50" into "1,50".
			return string.IsNullOrEmpty(Replace) ? originalMessage : originalMessage.Replace(Replace, With);
		} //ReplaceMessage

	}//Balance
	
	/// <summary>
	///Custom view of procs.
	/// </summary>
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	[Serializable()]
	public class CustomViewSettings
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public CustomViewSettings()
		{
            // Group names are shown unless the serialized settings turn them off.
            ShowGroupNames = true;
			
		} //CustomViewSettings

        /// <summary>
        /// Get/Sets whether to show field names. 
        /// </summary>
        [XmlAttribute("ShowGroupNames")]
        public bool ShowGroupNames { get; set; }
        
        /// <summary>Get string cccurance.</summary>
        /// <returns>A formatted string.</returns>
        public override string ToString()
		{
			return " CustomViewSettings ShowGroupNames=" + FormatHandler.TF(ShowGroupNames);
		} //ToString

	}//CustomViewSettings

	/// <summary>
	/// Home zone checking settings.
	/// </summary>
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	[Serializable()]
	[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class HomeZoneSettings
	{


		/// <summary>Enabled.</summary>
		[XmlAttribute("Enabled")]
		public bool Enabled { get; set; }

		/// <summary>UserOnOff.</summary>
		[XmlAttribute("UserOnOff")]
		public bool UserOnOff { get; set; }

		/// <summary>Url.</summary>
		[XmlAttribute("Url")]
		public string Url { get; set; }

		/// <summary>Timeout.</summary>
		[XmlAttribute("Timeout")]
		public int Timeout { get; set; }

		/// <summary>SMS incomming notifications.</summary>
		public InSMSDef InSMS { get; set; }

		/// <summary>
		/// Gets/Sets the home zone state.
		/// </summary>
		[XmlIgnore()]
		[Browsable(false)]
		public HomeZoneState State { get; set; }

		/// <summary>
		/// Reads the url.
		/// </summary>
		public HomeZoneState Read()
		{
			// html starts empty, so if every attempt fails, the search for the status marker below
			// finds nothing and State becomes Error.
			string html = string.Empty;
			string hti = string.Empty;
			int sta = 0;

			using (Tracer tracer = new Tracer())
			{
				try
				{
					// State is reset first, so anyone reading State while the request runs sees
					// NoInfo rather than the previous result.
					State = HomeZoneState.NoInfo;
					// There are up to four attempts, and only a WebException is retried, after a
					// 666 ms pause. Any other exception leaves the loop and ends in the outer
					// handler with State Error.
					for (int tries = 0; tries < 4; tries++)
					{
						try
						{
							tracer.WriteTraceLine(@"GetUrlResponse: Retry=" + tries);
							html = HttpHandler.GetUrlResponse(Url, null, null, Timeout);
							break;
						}
						catch (WebException e)
						{
							if (e.Status == WebExceptionStatus.Timeout)
							{
								tracer.WriteTraceLine(@"GetUrlResponse: Timeout!");
							}
							else
							{
								tracer.WriteTraceLine(@"GetUrlResponse:" + e.Message);
							}
							Thread.Sleep(666);
						}
					} //for
					// The response must contain the marker, and the single character right after
					// it is taken. For example, "...status: 6..." gives "6" and State Abroad.
					sta = html.IndexOf(@"status: ", StringComparison.Ordinal);
					if (sta < 0)
					{
                        tracer.WriteErrorLine(@"Invalid html:" + html);
                        State = HomeZoneState.Error;
                    }
					else
					{
						sta += @"status: ".Length;
						// If the marker sits at the very end of the text, Substring throws and the
						// general handler sets State to Error.
						hti = html.Substring(sta, 1);
						// Codes 1 and 4 count as Home; 2, 3 and anything unrecognised count as
						// Error; 5 is Unknown and 6 is Abroad.
						switch (hti)
						{
							case @"1":
								State = HomeZoneState.Home;
								break;

							case @"2":
								State = HomeZoneState.Error;
								break;

							case @"3":
								State = HomeZoneState.Error;
								break;

							case @"4":
								State = HomeZoneState.Home; //strange value with home zone card!
								break;

							case @"5": //Service suspended
								State = HomeZoneState.Unknown;
								break;

							case @"6": //No fix radio node.
								State = HomeZoneState.Abroad;
								break;

							default:
								State = HomeZoneState.Error;
								break;
						} //switch
						// Line breaks are flattened to dots so the whole response fits on one
						// trace line. Error states go to the error log and the others to the
						// trace.
						html = html.Replace('\r', '.').Replace('\n', '.');
						if (State == HomeZoneState.Error)
						{
                            tracer.WriteErrorLine(@"State=" + State + @";HTML=" + html);
                        }
						else
						{
                            tracer.WriteTraceLine(@"State=" + State + @";HTML=" + html);
                        }
                    }
					return State;
				}
				catch (WebException e)
				{
					if (e.Status == WebExceptionStatus.Timeout)
					{
						tracer.WriteTraceLine(@"GetUrlResponse(2): Timeout!");
					}
					else
					{
						tracer.WriteTraceLine(@"GetUrlResponse(2):" + e.Message);
					}
					State = HomeZoneState.Error;
					return State;
				}
				catch (Exception ex)
				{
					tracer.WriteErrorLine(ex);
					State = HomeZoneState.Error;
					return State;
				}
			}
		} //Read

		/// <summary>
		/// Is the incoming sms what we need?
		/// </summary>
		/// <param name="fromNumber">The sender.</param>
		/// <param name="message">The sms message.</param>
		/// <param name="mcp">The profile.</param>
		/// <param name="isClass">Sms class.</param>
		/// <returns>The sms definitions.</returns>
		internal InSMSDef IsHomeZoneSMS(string fromNumber, string message, MobileConnectProfile mcp, L0MessageClass isClass)
		{
			// Only an enabled check with a sender can match, and any SMS accepted by InSMS means
			// the device is abroad. InSMS is returned with its Phone and Message filled in from
			// the arrival.
			if (Enabled && !string.IsNullOrEmpty(fromNumber))
			{
				if (mcp == null)
				{
					throw new ArgumentNullException(@"mcp");
				}
				InSMSDef incoming = InSMS.IsSpecial(fromNumber, message, DateTime.Now, mcp, isClass);
				if (incoming != null)
				{
					Utilities.Logger.Log(TraceLevel.Verbose, @"IsHomeZoneSMS Abroad:" + InSMS);
					State = HomeZoneState.Abroad;
					return InSMS;
				}
			}
			return null;
		} //IsHomeZoneSMS

		/// <summary>
		/// Sets up the profile.
		/// </summary>
		/// <param name="isNewBuild">TRUE if a new build.</param>
		/// <param name="mcp">The profile.</param>
		public void SetProfile(bool isNewBuild, MobileConnectProfile mcp)
		{
			if (Enabled)
			{
				if (mcp == null)
				{
					throw new ArgumentNullException(@"mcp");
				}
				// When the user may toggle home zone, their setting is kept except on a new build,
				// where it is switched back on. Without UserOnOff it is always forced on.
				if (!UserOnOff || isNewBuild)
				{
					mcp.Gui.HomeZone = true;
				}
			}
			else
			{
				// Disabling clears both the GUI flag and the home-zone notification.
				mcp.Gui.HomeZone = false;
				mcp.Notification.ShowHomeZoneNotification = false;
			}
		} //SetProfile

		/// <summary>
		/// Constructor.
		/// </summary>
		public HomeZoneSettings()
		{
			Enabled = false;
			InSMS = new InSMSDef();
			// HomeZone is a no-op action in InSMSDef.IsSpecial, so a matched SMS brings no popup,
			// browser or plugin. Only IsHomeZoneSMS reacts to it, by setting State.
			InSMS.Action = MessagePostAction.HomeZone;
			State = HomeZoneState.NoInfo;
			// This value is passed to HttpHandler.GetUrlResponse on every attempt in Read.
			Timeout = 61;
			Url = string.Empty;
			UserOnOff = false;
		}// HomeZoneSettings

		/// <summary>Get string cccurance.</summary>
		/// <returns>A formatted string.</returns>
		public override string ToString()
		{
			return @"HomeZone=" + State + @";On=" + FormatHandler.TF(Enabled) + @";UserOnOff=" +
							FormatHandler.TF(UserOnOff) + @";Url=" + Url + @" Timeout=" + Timeout + Environment.NewLine + InSMS;
		} //ToString

	} //HomeZoneSettings

    /// <summary>
    /// The incoming mobile sms notification operation.
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming"), SuppressMessage("ReSharper", "FieldCanBeMadeReadOnly.Local")]
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class InSMSDef
    {
        /// <summary>Placeholder for the sender's number.</summary>
        public const string VAR_NUMBER = "%NUMBER%";

        /// <summary>Placeholder for the arrived message.</summary>
        public const string VAR_MESSAGE = "%MESSAGE%";

        /// <summary>Placeholder for the time sent.</summary>
        public const string VAR_TIME_SENT = "%TIME_SENT%";

        /// <summary>
        /// One static delegate is shared by all InSMSDef instances, so a handler sees arrivals from
        /// every definition that has an EventID.
        /// </summary>
        private static EventHandler<SmsArrivedEventArgs> onArrived;

        /// <summary>
        /// SMS Arrived event.
        /// </summary>
        public static event EventHandler<SmsArrivedEventArgs> OnArrived
        {
            // Subscribing is lock-free: read the current delegate, build the combined one, and
            // swap it in only if no other thread changed the field meanwhile. Otherwise it retries
            // with the newer value, so concurrent adds are never lost.
            add
            {
                var handler = onArrived;
                EventHandler<SmsArrivedEventArgs> prevHandler;
                do
                {
                    prevHandler = handler;
                    var combinedHandler = (EventHandler<SmsArrivedEventArgs>)Delegate.Combine(prevHandler, value);
                    handler = Interlocked.CompareExchange(ref onArrived, combinedHandler, prevHandler);
                }
                while (handler != prevHandler);
            }
            // Same compare-and-swap loop as add, but with Delegate.Remove. Removing a handler that
            // is not subscribed leaves the list unchanged.
            remove
            {
                var handler = onArrived;
                EventHandler<SmsArrivedEventArgs> prevHandler;
                do
                {
                    prevHandler = handler;
                    var combinedHandler = (EventHandler<SmsArrivedEventArgs>)Delegate.Remove(prevHandler, value);
                    handler = Interlocked.CompareExchange(ref onArrived, combinedHandler, prevHandler);
                }
                while (handler != prevHandler);
            }
        }

        #region Means

        /// <summary>Whether this incoming definition is enabled.</summary>
        [XmlAttribute("Enabled")]
        public bool Enabled { get; set; }

        /// <summary>The incoming number.</summary>
        [XmlAttribute("Number")]
        public string Number { get; set; }

        /// <summary>Should this incoming go in the inbox.</summary>
        [XmlAttribute("InBox")]
        public bool InBox { get; set; }

        /// <summary>Notification options.</summary>
        [XmlAttribute("Notification")]
        public L0SmsNotification Notification { get; set; }

        /// <summary>The keyword.</summary>
        [XmlAttribute("OKPattern")]
        public string OKPattern { get; set; }

        /// <summary>
        /// Get/Sets report error.
        /// </summary>
        [XmlAttribute("ReportError")]
        public bool ReportError { get; set; }

        /// <summary>What to do with the Sms.</summary>
        [XmlAttribute("Action")]
        public MessagePostAction Action { get; set; }

        /// <summary>
        /// Get/Sets the message class.
        /// </summary>
        [XmlAttribute("Class")]
        public L0MessageClass Class { get; set; }

        /// <summary>Declares whether an enabled retailer/profile should fire when a message arrives. The ID has to be unique per msisdn.</summary>
        [XmlAttribute("EventID")]
        public string EventID { get; set; }
        #endregion Means

        #region Ends


        /// <summary>
        /// Get/Sets the plugin to execute when this message extension arrives.
        /// </summary>
        public QualaliaPlugin Plugin { get; set; }

        /// <summary>
        /// Get/Sets the message difinition.
        /// </summary>
        public QualaliaMessage MsgBox { get; set; }

        /// <summary>
        /// Get/Sets the result.
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        ///URL definition.
        /// </summary>
        public UrlDef Url { get; set; }

        /// <summary>Get/Sets the msisdn that arrived.</summary>
        [Browsable(false)]
        [XmlIgnore()]
        public string Phone { get; set; }

        /// <summary>Get/Sets the message that arrived.</summary>
        [Browsable(false)]
        [XmlIgnore()]
        public string Message { get; set; }


        /// <summary>
        /// Get/Sets the time sent.
        /// </summary>
        [XmlIgnore()]
        [Browsable(false)]
        public DateTime TimeSent { get; set; }

        #endregion Ends

        #region Constructor

        /// <summary>
        /// Constructor with default values.
        /// </summary>
        public InSMSDef()
        {
            // Empty Number and OKPattern act as wildcards in CheckPhoneNumbers and CheckMessage.
            // Enabled stays false, so a fresh definition matches nothing until it is enabled.
            Number = string.Empty;
            OKPattern = string.Empty;
            // MessageBox is the default action, so an enabled definition with no further settings
            // shows the arrived text in a popup.
            Action = MessagePostAction.MessageBox;
            Class = L0MessageClass.Any;
            Result = string.Empty;
            MsgBox = new QualaliaMessage();
            Url = new UrlDef();
            Plugin = new QualaliaPlugin();

            Phone = string.Empty;
            Message = string.Empty;
            EventID = string.Empty;
        }


        #endregion Constructor

        #region Public methods

        /// <summary>
        /// MBB has received an incoming sms, is this the one we're looking for?
        /// </summary>
        /// <param name="phone">The sender.</param>
        /// <param name="message">The sms message.</param>
        /// <param name="timeSent">The time sent.</param>
        /// <param name="mcp">The profile.</param>
        /// <param name="isClass">Sms class.</param>
        /// <returns>The incoming sms definitions.</returns>
        internal InSMSDef IsSpecial(string phone, string message, DateTime timeSent, MobileConnectProfile mcp,
                                    L0MessageClass isClass)
        {
            // Before matching, the arrived sender, text and time are written into this instance's
            // Phone, Message and TimeSent. Each call therefore overwrites the previous arrival,
            // even when it does not match.
            if (!Enabled)
            {
                return null;
            }
            if (phone == null)
            {
                Phone = string.Empty;
            }
            else
            {
                // The sender is trimmed before matching, but the event below is raised with the
                // untrimmed arguments.
                Phone = phone.Trim();
            }
            if (message == null)
            {
                Message = string.Empty;
            }
            else
            {
                Message = message;
            }
            TimeSent = timeSent;
            // All three filters must pass: sender against Number and text against OKPattern, both
            // through Utilities.Match, then the SMS class against Class, where Any accepts every
            // class.
            if (CheckPhoneMessage(this) && IsAllowedClass(this, isClass))
            {
                Tracer tracer = new Tracer(ToString());
                try
                {
                    var incomingSms = onArrived;
                    // Subscribers are notified only for definitions with an EventID, and before
                    // the action runs. The local copy of the delegate keeps a concurrent
                    // unsubscribe from nulling it mid-call.
                    if (incomingSms != null && !string.IsNullOrEmpty(EventID))
                    {
                        incomingSms(this, new SmsArrivedEventArgs(EventID, phone, message));
                    }

                    // HomeZone, Voucher, Balance and Update do nothing here. The caller acts on
                    // the return value instead, as Balance.IsResponse and
                    // HomeZoneSettings.IsHomeZoneSMS do.
                    switch (Action)
                    {
                        case MessagePostAction.MessageBox:
                            CallMessageBox(tracer, this, mcp);
                            break;

                        case MessagePostAction.Browser:
                            CallBrowser(tracer, this,mcp);
                            break;

                        case MessagePostAction.Plugin:
                            CallPlugin(this, mcp);
                            break;

                        case MessagePostAction.Ignore:
                            tracer.WriteTraceLine(@"Ignore, eat SMS!");
                            break;

                        case MessagePostAction.HomeZone:
                            break;

                        case MessagePostAction.Voucher:
                            break;

                        case MessagePostAction.Balance:
                            break;

                        case MessagePostAction.Update:
                            break;

                        default:
                            tracer.WriteTraceLine(@"Action:" + Action);
                            break;
                    }
                    // A match returns this same instance, now carrying the arrived Phone, Message
                    // and TimeSent.
                    return this;
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex.ToString());
                    // A failing action either surfaces as OneParamException holding the error and
                    // this definition's text, or, without ReportError, is only logged and reported
                    // as no match.
                    if (ReportError)
                    {
                        throw new OneParamException(@"IncomingSMSerror", MessageID.IncomingSMSerror,
                                                    ex + Environment.NewLine + ToString());
                    }
                    return null;
                }
                finally
                {
                    tracer.Dispose();
                }
            }
            return null;
        }      

        /// <summary>Get string occurance.</summary>
        /// <returns>A formatted string.</returns>
        public override string ToString()
        {
            // The first two lines are always present. A third is added only for the action in use,
            // and for MSISDN only when Result has text.
            string s = @"InSMS Enabled=" + FormatHandler.TF(Enabled) + @";Number=" + Number + @";InBox=" +
                       FormatHandler.TF(InBox) + @";Notification=" + Notification + @";RepErr=" +
                       FormatHandler.TF(ReportError) + @"; OKPat=" + OKPattern + @";Class=" + Class +
                       Environment.NewLine + @"  Action=" + Action + @";Phone=" + Phone + @";Message=" + Message;
            if (Action == MessagePostAction.Plugin)
            {
                s += Environment.NewLine + @"  Plugin=" + Plugin;
            }
            if (Action == MessagePostAction.MessageBox && MsgBox != null)
            {
                s += Environment.NewLine + @"  MsgBox=" + MsgBox;
            }
            if (Action == MessagePostAction.Browser && Url != null)
            {
                s += Environment.NewLine + @"  Browser=" + Url;
            }
            if (Action == MessagePostAction.MSISDN && !string.IsNullOrEmpty(Result))
            {
                s += Environment.NewLine + @"  Result=" + Result;
            }
            return s;
        } //ToString

        #endregion Public methods

        #region Private methods

        private static bool CheckPhoneMessage(InSMSDef incoming)
        {
            // Both the sender and the text must match; the text check is skipped once the number
            // fails.
            return CheckPhoneNumbers(incoming) && CheckMessage(incoming);
        }

        private static bool CheckPhoneNumbers(InSMSDef incoming)
        {
            return string.IsNullOrEmpty(incoming.Number) || Utilities.Match(incoming.Number, incoming.Phone);
        }

        private static bool CheckMessage(InSMSDef incoming)
        {
            return string.IsNullOrEmpty(incoming.OKPattern) || Utilities.Match(incoming.OKPattern, incoming.Message);
        }

        private static bool IsAllowedClass(InSMSDef incoming, L0MessageClass isClass)
        {
            return incoming.Class == L0MessageClass.Any || incoming.Class == isClass;
        }

        private static void CallMessageBox(Tracer tracer, InSMSDef incoming, MobileConnectProfile mcp)
        {
            // Caption stays null unless MsgBox provides one. The text defaults to the raw SMS and
            // is replaced by the expanded MsgBox template when one is set; the icon defaults to
            // Information.
            string caption = null;
            string message = incoming.Message;
            MessageBoxIcon icon = MessageBoxIcon.Information;
            if (incoming.MsgBox != null)
            {
                if (!string.IsNullOrEmpty(incoming.MsgBox.Caption))
                {
                    caption = incoming.MsgBox.Caption;
                }
                if (!string.IsNullOrEmpty(incoming.MsgBox.Text))
                {
                    message = ReplaceSpecialVars(incoming, incoming.MsgBox.Text, mcp);
                }
                icon = incoming.MsgBox.Icon;
            }
            Utilities.ShowMessage(caption, message, icon);
        } //CallMessageBox

        private static void CallBrowser(Tracer tracer, InSMSDef incoming, MobileConnectProfile mcp)
        {
            // Without a URL template, the SMS text itself is opened as the target.
            string url = incoming.Message;
            if (incoming.Url != null)
            {
                if (!string.IsNullOrEmpty(incoming.Url.URL))
                {
                    url = ReplaceSpecialVars(incoming, incoming.Url.URL, mcp);
                }
            }
            // Web addresses need a network connection and are dropped with a trace line when none
            // is available. Anything that is not http, https or already file-scheme is treated as
            // a local path and gets the file scheme prefixed.
            if (url.StartsWith(CommonStrings.HttpsUriScheme, StringComparison.Ordinal)
                || url.StartsWith(CommonStrings.HttpUriScheme, StringComparison.Ordinal))
            {
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    tracer.WriteTraceLine(@"No IP connection!");
                    return;
                }
            }
            else if (!url.StartsWith(CommonStrings.FileUriScheme, StringComparison.Ordinal))
            {
                url = CommonStrings.FileUriScheme + url;
            }
            // The URL is passed as one quoted command-line argument to the browser named in the
            // operating-system settings.
            url = QuoteArgument(url);
            tracer.WriteTraceLine(url);
            QualaliaProcess p = new QualaliaProcess(EnvironmentData.GetInstance().OperatingSystem.BrowserLocation);
            p.Param = url;
            p.Start();
        } //CallBrowser

        private static string QuoteArgument(string value)
        {
            // Quotes become %22 so they cannot end the argument early. Trailing backslashes are
            // doubled because under the usual Windows argument rules a backslash before the
            // closing quote would escape it; for example, C:\dir\ becomes "C:\dir\\" with its
            // quotes.
            string escaped = value.Replace("\"", "%22");
            int trailing = 0;
            while (trailing < escaped.Length && escaped[escaped.Length - 1 - trailing] == '\\')
            {
                trailing++;
            }
            return '"' + escaped + new string('\\', trailing) + '"';
        } //QuoteArgument

        private static string ReplaceSpecialVars(InSMSDef incoming, string s, MobileConnectProfile mcp)
        {
            // A null or empty template expands to an empty string.
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            // The three fixed placeholders are filled from the stored arrival first. For example,
            // "From %NUMBER%: %MESSAGE%" with phone 123 and text hi becomes "From 123: hi" before
            // the later steps run.
            s = s.Replace(VAR_NUMBER, incoming.Phone);
            s = s.Replace(VAR_MESSAGE, incoming.Message);
            s = s.Replace(VAR_TIME_SENT, incoming.TimeSent.ToString());
            // Utilities.SubString, the profile-based replacement and the special-folder step run
            // in this order on the already expanded text.
            s = Utilities.SubString(s, incoming.Message);
            s = Utilities.ReplaceSpecialVars(s, mcp);
            // SpecialFolder receives s both as input and by ref and writes its result back into
            // the same variable.
            EnvironmentData.GetInstance().FileSystem.SpecialFolder(s, ref s);
            return s;
        } //ReplaceSpecialVars

        private static void CallPlugin(InSMSDef incoming, MobileConnectProfile mcp)
        {
            if (incoming.Plugin != null)
            {
                // The arrival is wrapped as a new unread Inbox SMS with a fresh Guid and the
                // arrival's sender and time.
                SMS inSMS = new SMS();
                inSMS.Folder = @"Inbox";
                inSMS.FromTo = incoming.Phone;
                inSMS.Id = Guid.NewGuid();
                inSMS.IsRead = false;
                // If the definition has a URL template, its expansion becomes the message text
                // handed to the plugin; otherwise the SMS text after placeholder expansion is
                // used.
                if (!string.IsNullOrEmpty(incoming.Url.URL))
                {
                    inSMS.Message = ReplaceSpecialVars(incoming, incoming.Url.URL, mcp);
                }
                else
                {
                    inSMS.Message = ReplaceSpecialVars(incoming, incoming.Message, mcp);
                }
                inSMS.Time = incoming.TimeSent;
                // Activated plugins are queued at once, while unactivated ones are activated
                // synchronously first. Any other state throws, and IsSpecial's catch handles that
                // through ReportError.
                switch (incoming.Plugin.State)
                {
                    case L0PluginState.Activated:
                        // The plugin runs on the thread pool independently of the IsSpecial call,
                        // so its errors never reach ReportError and are only logged in
                        // ExecutePlugin.
                        ThreadPool.QueueUserWorkItem(state => ExecutePlugin(inSMS, incoming, mcp));
                        break;

                    case L0PluginState.UnActivated:
                        incoming.Plugin.Activate();
                        ThreadPool.QueueUserWorkItem(state => ExecutePlugin(inSMS, incoming, mcp));
                        break;

                    default:
                        throw new ApplicationException(@"Invalid state " + incoming.Plugin.State);
                }
                //end switch
            }
            else
            {
                // A null Plugin also throws and ends in IsSpecial's catch, although the
                // constructor always creates one.
                throw new ApplicationException(@"No Plugin!");
            }
        } // CallPlugin

        private static void ExecutePlugin(SMS inSMS, InSMSDef incoming, MobileConnectProfile mcp)
        {
            // Errors are caught and traced here because nothing waits on the thread-pool item, and
            // an unhandled exception there would end the process.
            using (Tracer tracer = new Tracer(@"Caller=" + StackHandler.GetCaller()))
            {
                try
                {
                    // Execute expands the stored Param itself; the stored template stays as it is.
                    incoming.Plugin.Execute(inSMS, mcp);
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        } // ExecutePlugin

        #endregion Private methods
    } // InSMSDef


}//namespace
