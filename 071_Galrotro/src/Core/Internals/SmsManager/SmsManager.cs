/*
 * Connects the device-level SMS handler to the SMS store. SendSms updates the outbox, reads the
 * SMS settings, records the id and mode in sentSmsMessages and sends; OnSendingSmsCompleted later
 * matches the completion by id and records success or error. Incoming messages go from the device
 * event through OnSmsMessagesChanged to SmsReceived. There IsSpecialSms and
 * RemoveSpecialIncomingSms screen out special messages, AddNewSms stores new ones without
 * duplicates, optional auto-forwarding runs, and the leave-copy policy decides whether to delete
 * from the device. Device changes to the new-message count are passed on through
 * NumberOfNewSmsChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Data;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.Core.Internals.SmsManager
{
	internal class SmsManager : ISmsHandler, ISmsIndicator
	{
		private readonly IL1SmsHandler smsHandler;
		/// <summary>
		/// Pending sends, keyed by message id. SendSms adds an entry and OnSendingSmsCompleted
		/// removes the first entry with the same id. A completion whose id is not here is ignored,
		/// and this includes auto-forwarded messages, which bypass SendSms.
		/// </summary>
		private readonly List<KeyValuePair<Guid, SendSmsMode>> sentSmsMessages;
		private readonly Logger logger;
		#region misalia
		private Action numberOfNewSmsChanged;	//The number of sms on the SIM card has been changed
		#endregion

		private readonly IMobileCore mobileCore;

		internal SmsManager(IL1SmsHandler smsHandler, IMobileCore mobileCore)
		{
			if (smsHandler == null)
				throw new ArgumentNullException("smsHandler");
			
			this.smsHandler = smsHandler;
			this.mobileCore = mobileCore;

			// The three handler events are subscribed here, so completions, incoming messages and
			// count changes reach this instance from the moment it is built.
			this.smsHandler.SendingSmsCompleted += OnSendingSmsCompleted;
			this.smsHandler.SmsMessagesChanged += OnSmsMessagesChanged;
			this.smsHandler.NewSmsMessagesOnDeviceChanged += OnNewSmsMessagesOnDeviceChanged;

			sentSmsMessages = new List<KeyValuePair<Guid, SendSmsMode>>();
			logger = LoggerProvider.GetKnownLogger(KnownLoggerType.CallContext);
		}

		#region ISmsHandler
		public void SendSms(Guid id, string to, string message, DateTime time, SendSmsMode outbox)
		{
			// Outbox bookkeeping happens before the device send, so an InsertNewSms message is
			// stored as sent (Sent, SendCompleted) even if the send later fails; the completion callback then records
			// the error.
			message = Tools.ReplaceNewLines(message);
			
			switch (outbox)
			{
				case SendSmsMode.SaveInOutbox:
					SmsContactManager.SmsContactServer.SetSendingState(id);
					break;

				case SendSmsMode.InsertNewSms:
					SmsContactManager.SmsContactServer.InsertSms(new SmsContactManager.Sms(id, to, message, DateTime.Now) 
					{ 
						Folder = SmsContactManager.SmsFolder.Sent.ToString(), 
						State = SmsContactManager.SmsState.SendCompleted 
					});
					break;

				case SendSmsMode.BypassOutbox:
					break;
			}

			// Settings are re-read on every send, so the current SMSC and message class are used.
			SmsSettings.Read();

			string smsc = SmsSettings.SMSC;
			L0MessageClass messageClassL0 = SmsSettings.Profile.SmsMessages.MessageClass;

			L1SmsMessageClass messageClassL1 = ConvertMessageClass(messageClassL0);

			var sms = new KeyValuePair<Guid, SendSmsMode>(id, outbox);
			// The entry is added before the device send, so it already exists whenever the
			// completion for this id arrives.
			sentSmsMessages.Add(sms);

			smsHandler.SendSms(id, to, message, smsc, messageClassL1);
		}
		
		public SmsData ReadSmsData()
		{
			IL1SmsData l1SmsData = smsHandler.ReadSmsData();

			// Only the handler fields are taken from the device. FreeSlotsInvalid is always false,
			// AdditionalInfo is empty, Timestamp is local now, and the bool status becomes
			// Available or NotAvailable.
			return new SmsData
			{
				SupportsSms = l1SmsData.SupportsSms,
				FreeSmsCapacity = l1SmsData.FreeSmsCapacity,
				SendSmsAllowed = l1SmsData.SendSmsAllowed,
				SendSmsSupportsUnicode = l1SmsData.SendSmsSupportsUnicode,
				FreeSlotsInvalid = false,
				IsReady = SmsStatusToInfoMode(l1SmsData.Status),
				AdditionalInfo = String.Empty,
				Timestamp = DateTime.Now
			};
		}

		public void RemoveSmsMessages(RemoveSmsOption remove)
		{
			smsHandler.RemoveSmsMessages(remove);
		}

		public ReadOnlyCollection<SMS> ReadInbox(DateTime arrivedAfter, SmsReadStatus read)
		{
			// Store errors are logged and rethrown unchanged, so the caller still sees the
			// failure.
			try
			{
				return SmsContactManager.SmsContactServer.ReadInbox(arrivedAfter, read);
			}
			catch (Exception e)
			{
				EnvironmentData.BaseLogger.Log(TraceLevel.Error, e, "ReadInbox");
				throw;
			}
		}

		public void DeleteSms(Guid id)
		{
			using (var tracer = new Tracer(id))
			{
				try
				{
					SmsContactManager.SmsContactServer.Delete(id);
				}
				catch (Exception e)
				{
					tracer.WriteErrorLine(e.ToString());
					throw;
				}
			}
		}

		public void SmsIsRead(Guid id, bool isRead)
		{
			using (var tracer = new Tracer(id + ";isRead=" + isRead))
			{
				try
				{
					// Read-modify-write through the accessor: the stored message is loaded, only
					// IsRead changes, and the whole message is written back.
					SmsContactManager.Sms sms = SmsContactManager.SmsContactAccessor.ReadSms(id);
					sms.IsRead = isRead;
					SmsContactManager.SmsContactAccessor.UpdateSms(sms);
					tracer.WriteTraceLine("SMS: " + sms);
				}
				catch (Exception e)
				{
					tracer.WriteErrorLine(e.ToString());
					throw;
				}
			}
		}

		#region ISmsIndicator
		public event Action NumberOfNewSmsChanged
		{
			add
			{
				Action initialValue = numberOfNewSmsChanged;
				Action orig;

				// Lock-free subscribe: combine with the current delegate and swap it in only if
				// the field still holds that value, otherwise retry. Concurrent adds or removes
				// therefore never overwrite each other.
				do
				{
					orig = initialValue;
					Action newValue = (Action)Delegate.Combine(orig, value);
					initialValue = Interlocked.CompareExchange(ref numberOfNewSmsChanged, newValue, orig);
				} while (initialValue != orig);
			}
			remove
			{
				Action initialValue = numberOfNewSmsChanged;
				Action orig;

				do
				{
					orig = initialValue;
					Action newValue = (Action)Delegate.Remove(orig, value);
					initialValue = Interlocked.CompareExchange(ref numberOfNewSmsChanged, newValue, orig);
				} while (initialValue != orig);
			}
		}

		public int NumberOfNewSms
		{
			// Read live from the handler on every access; subscribers of NumberOfNewSmsChanged
			// read it here because the event carries no count.
			get { return smsHandler.NumberOfNewMessagesOnDevice; }
		}

		/// <summary>
		/// Offers the message to the own-number check (unsolicited first, then the reply to a
		/// pending request), then to the special SMS and the special updates. A claimed message
		/// flagged InBox is kept (false) and its notification handed back through info.
		/// </summary>
		public bool RemoveSpecialIncomingSms(string phone, string message, DateTime timeSent, L0MessageClass messageClass, out string info)
		{
			info = string.Empty;
			OPCO opco = OpcoSettings.Profile;
			// The ?? chain stops at the first non-null result, so later checks never see a message
			// an earlier one claimed.
			InSMSDef sms = mobileCore.ConvertIncomingSmsIntoMsisdn(false, phone, message, messageClass)
				?? mobileCore.ConvertIncomingSmsIntoMsisdn(true, phone, message, messageClass)
				?? opco.SpecialSMS.IncomingSms(phone, message, timeSent, MisaliaSettings.Profile, messageClass)
				?? opco.SpecialUpdates.IncomingSms(phone, message, timeSent, MisaliaSettings.Profile, messageClass);
			if (sms == null)
				return false;
			// When the message is kept, info is not lost: SmsReceived passes it to AddNewSms,
			// which stores it with the message.
			if (sms.InBox)
			{
				info = sms.Notification.ToString();
				return false;
			}
			return true;
		}
		#endregion ISmsIndicator
		#endregion ISmsHandler

		#region private methods
		private InfoMode SmsStatusToInfoMode(bool status)
		{
			return status ? InfoMode.Available : InfoMode.NotAvailable;
		}

		private L1SmsMessageClass ConvertMessageClass(L0MessageClass mc)
		{
			L1SmsMessageClass mcL1 = L1SmsMessageClass.Class0;
			// Any value not matched below keeps the Class0 default.
			switch (mc)
			{
				case L0MessageClass.Class0:
					mcL1 = L1SmsMessageClass.Class0;
					break;
				case L0MessageClass.Class1:
					mcL1 = L1SmsMessageClass.Class1;
					break;
				case L0MessageClass.Class2:
					mcL1 = L1SmsMessageClass.Class2;
					break;
				case L0MessageClass.Class3:
					mcL1 = L1SmsMessageClass.Class3;
					break;
			}

			return mcL1;
		}

		/// <summary>
		/// Every exception is logged and swallowed here, including the QUALALIASendSMSException thrown
		/// below, so a failed send never propagates to the device event source.
		/// </summary>
		private void OnSendingSmsCompleted(IL1SentSmsInfo info)
		{
			try
			{
				if (info == null)
					return;

				var id = info.Id;

				// Find the sent sms
				bool sms_found = false;
				var mode = SendSmsMode.BypassOutbox;
				int count = sentSmsMessages.Count;
				// Linear scan that removes only the first entry with the matching id, then stops.
				for (int i = 0; i < count; i++)
				{
					if (sentSmsMessages[i].Key.Equals(id))
					{
						mode = sentSmsMessages[i].Value;
						sentSmsMessages.RemoveAt(i);
						sms_found = true;
						break;
					}
				}

				if (!sms_found)
					return;

				bool success = info.Success;
				string errorInfo = info.ErrorInfo;

				switch (mode)
				{
					case SendSmsMode.SaveInOutbox:
						if (success)
						{
							SmsContactManager.SmsContactServer.SentOk(id);
						}
						else
						{
							SmsContactManager.SmsContactServer.SentError(id, errorInfo);
						}
						break;

					case SendSmsMode.InsertNewSms:
						if (success)
						{
							SmsContactManager.SmsContactServer.SentOk(id);
						}
						else
						{
							SmsContactManager.SmsContactServer.SentError(id, errorInfo);
							throw new QUALALIASendSMSException("SaveInOutbox", null, "SendSms", errorInfo);
						}
						break;

					// No store entry exists in this mode, so a failure is reported only through
					// the exception, which the catch below logs.
					case SendSmsMode.BypassOutbox:
						if (!success)
						{
							throw new QUALALIASendSMSException("BypassOutbox", null, "SendSms", errorInfo);
						}
						break;
				}
			}
			catch (Exception e)
			{
				logger.Log(TraceLevel.Error, e);
			}
		}

		private void OnNewSmsMessagesOnDeviceChanged()
		{
			// Raised without arguments; subscribers read NumberOfNewSms for the new value.
			if (numberOfNewSmsChanged != null)
				numberOfNewSmsChanged();
		}

		private void OnSmsMessagesChanged(ReadOnlyCollection<IL1ReceivedSmsInfo> receivedSmsCollection)
		{
			foreach (IL1ReceivedSmsInfo info in receivedSmsCollection)
			{
				SmsReceived(info);
			}
		}

		private void SmsReceived(IL1ReceivedSmsInfo receivedSms)
		{
			try
			{
				if (receivedSms == null)
				{
					logger.Log(TraceLevel.Error, "Received SMS is null!");
					return;
				}

				// A fresh id is created for each received message and used both for the stored
				// copy and for an auto-forward send.
				var id = Guid.NewGuid();
				var messageText = receivedSms.MessageText;
				var senderNumber = receivedSms.SenderNumber;
				var tpServiceCentreTimeStamp = receivedSms.TpServiceCentreTimeStamp;

				// it is checked here if received SMS is special and it is removed, if so.
				string info;
				bool specialSms = IsSpecialSms(senderNumber, messageText, tpServiceCentreTimeStamp, receivedSms.MsgClass, out info);
				// Read once, before the special check, so the special and normal paths use the
				// same policy value.
				var leaveCopyUsage = OpcoSettings.Profile.SmsData.UseLeaveCopyOnSIM;

                // if it is special SMS => delete it ALWAYS, except if default settings on device say otherwise
				if (specialSms)
				{
					logger.Log(TraceLevel.Info, "Special SMS {0}", senderNumber);

					// delete from device only, if not forced by DefaultSMSSettings not to remove it,
					// otherwise do NOT remove it
					if (leaveCopyUsage != L0UseLeaveCopyOnSimOption.ForbidLeavingCopyOnSim)
					{
						DeleteSmsFromDevice(receivedSms);
					}
					return;
				}

				// save to own inbox
				bool retVal = AddNewSms(senderNumber, messageText, tpServiceCentreTimeStamp, id, info);

				if (retVal)
				{
					logger.Log(TraceLevel.Info, "New SMS {0}", receivedSms.SenderNumber);

					// Forwarding happens only for newly stored messages, and only when a forward
					// number is set and AutoForward is on. It keeps the received message class and
					// takes the SMSC from the service-center setting.
					string foward_phone = SmsSettings.Read().SmsInbox.AutoForwardPhone;
					bool auto_forward = SmsSettings.Read().SmsInbox.AutoForward;
					if (string.IsNullOrEmpty(foward_phone) == false)
					{
						if (auto_forward)
						{
							L1SmsMessageClass messageClass = receivedSms.MsgClass;
							string smsc = SmsSettings.Read().SmsServiceCenter.Phone;
							smsHandler.SendSms(id, foward_phone, messageText, smsc, messageClass);
						}
					}
				}

				// now decide about LeaveCopyOnSIM: if we are forced by DefaultSMSSettings do it, otherwise depending on user setting
				bool deleteSms = false;
				// ForbidLeavingCopyOnSim always deletes, UseUserSetting deletes unless the user
				// chose LeaveCopyOnSIM, and any other option keeps the message. The decision runs
				// even when AddNewSms found a duplicate.
				switch (leaveCopyUsage)
				{
					case L0UseLeaveCopyOnSimOption.ForbidLeavingCopyOnSim:
						deleteSms = true;
						break;
					case L0UseLeaveCopyOnSimOption.UseUserSetting:
						deleteSms = !SmsSettings.Read().SmsInbox.LeaveCopyOnSIM;
						break;
				}

				if (deleteSms)
				{
					DeleteSmsFromDevice(receivedSms);
				}
			}
			catch (Exception e)
			{
				logger.Log(TraceLevel.Error, e);
			}
		}

		/// <summary>
		/// Add incoming sms to Inbox
		/// </summary>
		bool AddNewSms(string senderNumber, string messageText, DateTime tpServiceCentreTimeStamp, Guid guid, string info)
		{
			// Loads the whole inbox on every incoming message. A duplicate must match sender, text
			// and timestamp exactly, so the same text from the same sender one second later is
			// stored as new.
			var inbox=SmsContactManager.SmsContactServer.ReadInbox(DateTime.MinValue, SmsReadStatus.All);
			foreach (var sms in inbox)
			{
				if (sms.FromTo == senderNumber &&
					sms.Message == messageText)	// compare sms
				{
					if (sms.Time.Equals(tpServiceCentreTimeStamp))
					{
						logger.Log(TraceLevel.Verbose, "AddNewSms: {0} found in Inbox", sms);

						// sms exist!
						return false;	// don't add again
					}
				}
			} // no new sms was foud 

			string sim_path = string.Empty;
			SmsContactManager.SmsContactServer.NewSms(guid, senderNumber, messageText, tpServiceCentreTimeStamp, sim_path, info);
			return true;
		}

		/// <summary>
		/// check if current sms message is branded and remove it if so.
		/// </summary>
		/// <returns>true if sms is special</returns>
		bool IsSpecialSms(string senderNumber, string messageText, DateTime tpServiceCentreTimeStamp, L1SmsMessageClass msgClass, out string info)
		{
			bool retVal = false;
			info = string.Empty;

			try
			{
				// Only QualaliaException is caught; any other failure propagates to SmsReceived, which
				// logs it and skips storing the message.
				Customization.Publisher.Publish(L0Hotspot.OnSmsReceivedStarts, senderNumber, messageText);

				// The device class is mapped to the L0 class before the special-message checks
				// run.
				retVal = RemoveSpecialIncomingSms(senderNumber, messageText, tpServiceCentreTimeStamp, ConvertToMessageClass(msgClass), out info);
			}
			catch (QualaliaException e)
			{
				logger.Log(TraceLevel.Error, e);
			}

			return retVal;
		}

		L0MessageClass ConvertToMessageClass(L1SmsMessageClass msgClass)
		{
			switch (msgClass)
			{
				case L1SmsMessageClass.Class1:
					return L0MessageClass.Class1;
				case L1SmsMessageClass.Class2:
					return L0MessageClass.Class2;
				case L1SmsMessageClass.Class3:
					return L0MessageClass.Class3;
				// NotSet and Class0 both map to Class0.
				default:		// L1SmsMessageClass.Class0 + L1SmsMessageClass.NotSet
					return L0MessageClass.Class0;
			}
		}

		void DeleteSmsFromDevice(IL1ReceivedSmsInfo receivedSms)
		{
			if (receivedSms == null)
			{
				logger.Log(TraceLevel.Error, "SMS cannot be deleted, because its object is null!");
				return;
			}

			List<int> indexes = new List<int>();
			// The handler fills the list with the device indexes of this message; each index is
			// deleted in turn, and a message with no indexes is only logged.
			receivedSms.GetDeviceIndexes(indexes);

			int count = indexes.Count;
			if (count < 1)
			{
				logger.Log(TraceLevel.Verbose, "SMS cannot be deleted, it has no indices");
				return;
			}

			foreach (int i in indexes)
			{
				// delete from device
				smsHandler.DeleteSms(i);
			}
		}
		#endregion private methods
	}
}
