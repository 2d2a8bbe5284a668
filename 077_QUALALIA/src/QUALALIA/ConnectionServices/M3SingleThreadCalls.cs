/*
 * Gives the rest of the program a blocking, synchronous interface to the mobile device. Each
 * operation is wrapped in a request object and handed to the single-threaded base actor with
 * Enqueue; the caller waits on EndInvoke before reading results off the request. A few calls skip
 * the queue and go straight to MIII, AtQueue or the local contact store. Most public methods first
 * pass the static CheckDisposed gate, which rests on shared disposal and initialisation-error
 * state. Most queued calls write failures to a per-call Tracer and rethrow them, but the two data
 * readers return a failure-marked object instead.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.Common;
using Galrotro.LogEngine;
using Galrotro.ReportingManager;
using Galrotro.SettingsManager;
using Galrotro.WwanWrapper;
using QUALALIA.DataAccessor;
using Galrotro.WwanWrapper.Data;
using Galrotro.WwanWrapper.Contacts;
using Galrotro.WwanWrapper.Credit;
using Galrotro.WwanWrapper.SmsMessages;
using Galrotro.SmsProfileManager;
using Galrotro.SmsContactManager;
using Galrotro.Base.Win32;
using Galrotro.TrafficOptimiser;

namespace QUALALIA.ConnectionServices
{
	/// <summary>
	/// Queued methods share one shape: build a request with a null callback and tag, call Enqueue,
	/// wait on EndInvoke, then stamp _EndTime with DateTime.Now. The Tracer opened for the call is
	/// disposed in finally on every path, including early returns.
	/// </summary>
	public sealed class M3SingleThreadCalls : SingleThreadActor,
		IMobileConnectionServices, IAtCommands, IAtQueue, IPhonebookHandler, ISmsHandler
	{
		public M3SingleThreadCalls() : base(StackHandler.GetCaller())
		{
		}

        /// <summary>
        /// Signalize a device to current state
        /// </summary>
        /// <param name="operation">Requested operation</param>
        /// <param name="tickCount">Preferred base for timeout</param>
        public void Signal(OpCode operation, long tickCount)
        {
            CheckDisposed();

            // Device-state checks go straight to MIII and never enter the queue, the tracer or the
            // wait.
            if (operation == OpCode.CheckDeviceState)
            {
                MIII.Signal(OpCode.CheckDeviceState, 0);
                return;
            }

            // This request is what gets queued, unless the switch below replaces it or returns
            // first.
            AsyncCallbackEx  callback = null;
            object           tag = null;
            SignalRequest    request = new SignalRequest(operation, Utilities.TickCount, callback, tag);

            Tracer trace = new Tracer(operation);
            try
            {
                switch (operation)
                {
                    // Exit never reaches the queue. The exit code sent to MIII depends on
                    // ExitReason as read at this moment, and a Windows shutdown selects
                    // ExitWindowsShutdown.
                    case OpCode.Exit:
                        if (ExitReason != CloseReason.WindowsShutDown)
                        {
                            MIII.Signal(OpCode.Exit, 0);
                        }
                        else
                        {
                            MIII.Signal(OpCode.ExitWindowsShutdown, 0);
                        }                        

                        return;

                    case OpCode.ExitWindowsShutdown:
                        MIII.Signal(OpCode.ExitWindowsShutdown, 0);
                        return;

                    // The connecting operation is reported to the UI and then replaced by a queued
                    // WanConnect; WanDisconnecting maps to WanDisconnect in the same way.
                    case OpCode.WanConnecting:
                    {
                        ReportingManager.UI_ConnectingWWAN(DateTime.Now, Utilities.TickCount, false);
                        request = new SignalRequest(OpCode.WanConnect, Utilities.TickCount, callback, tag);
                    }
                        break;

                    case OpCode.WanDisconnecting:
                    {
                        ReportingManager.UI_Disconnecting(false);
                        request = new SignalRequest(OpCode.WanDisconnect, Utilities.TickCount, callback, tag);
                    }
                        break;
                }
                                
                // This test uses the caller's operation, not the queued one. A direct WanConnect
                // records the KPI marker, but WanConnecting does not, even though both enqueue
                // WanConnect.
                if (operation == OpCode.WanConnect)
                {
                    RegistryData.MaiKpi("$*$C02");
                }

                if (operation == OpCode.WanDisconnect)
                {
                    RegistryData.MaiKpi("$*$D02");
                }

                Enqueue(request);
                // Blocks until the queued request has been processed; _EndTime is stamped only if
                // this returns without throwing.
                request.EndInvoke();

                request._EndTime = DateTime.Now;
            }
            catch (Exception E)
            {
                trace.WriteErrorLine(E.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Sends SMS
        /// </summary>
        /// <param name="id">Unique sms identifier</param>
        /// <param name="to">Receiver's phone number</param>
        /// <param name="message">Message text</param>
        /// <param name="time">Message's timestamp</param>
        /// <param name="outbox">Destination folder</param>
        public void SendSms(Guid id, string to, string message, DateTime time, SendSmsMode outbox)
        {
          CheckDisposed();

          AsyncCallbackEx   callback = null;
          object                    tag = null;

          // Newlines are replaced before the request is built, so the queued message and the trace
          // label both carry the replaced text.
          message = Tools.ReplaceNewLines(message);

          SendSMSRequest    request = new SendSMSRequest(id, to, message, time, outbox, callback, tag);

          Tracer trace = new Tracer(id.ToString() + ";To=" + to + ";Outbox=" + outbox + ": " + message);
            try
            {
               Enqueue(request);
                request.EndInvoke();

                request._EndTime = DateTime.Now;
          }
            catch (Exception E)
            {
                trace.WriteErrorLine(E.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Evaluates SMS content for the purpose of sending long messages
        /// </summary>
        /// <param name="message">Message content.</param>
        /// <returns>SMS info.</returns>
        public SmsInfo EvaluateSms(string message)
        {
            CheckDisposed();

            AsyncCallbackEx         callback = null;
            object                  tag = null;

            EvaluateSmsRequest      request = new EvaluateSmsRequest(message, callback, tag);
            Tracer                  trace = new Tracer(message);

            try
            {
                Enqueue(request);
                request.EndInvoke();

                request._EndTime = DateTime.Now;

                // Info is read only after EndInvoke, once the request has finished filling it in.
                return request.Info;
            }
            catch (Exception E)
            {
                trace.WriteErrorLine(E.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Sends request for Topup Balance
        /// </summary>
        /// <param name="ussdType">USSD type</param>
        /// <param name="param">USSD parameter</param>
        /// <param name="timeout">Max time to wait for response</param>
        /// <returns>USSD response</returns>
        public string SendReceiveUssd(USSD ussdType, string param, int timeout)
        {
            CheckDisposed();

            // Only TopUp with a non-empty parameter is accepted, and both checks run after
            // CheckDisposed.
            if (string.IsNullOrEmpty(param))
                throw new ArgumentNullException("param");

            if (ussdType != USSD.TopUp)
                throw new NotSupportedException("USSD:" + ussdType);

            AsyncCallbackEx callback = null;
            object tag = null;
            
            SendUssdCommandRequest request = new SendUssdCommandRequest(ussdType, param, callback, tag);

            Tracer trace = new Tracer(ussdType + ";P=" + param);
            try
            {
                Enqueue(request);
                request.EndInvoke();
                request._EndTime = DateTime.Now;
                // param takes the value the request holds after processing, and the exception
                // messages below use that value.
                param = request.Param;
                string response = string.Empty;

                // A false RC skips polling and ends in InvalidOperationException.
                if (request.RC)
                {
                    // timeout counts one-second polls, so 30 waits about 30 seconds. With zero or
                    // a negative value the loop never runs and TimeoutException is thrown at once.
                    for (int i = 0; i < timeout; i++)
                    {
                        System.Threading.Thread.Sleep(1000);
                        // The answer arrives through a shared flag on ObraTo.UC
                        // set elsewhere, not through the request object.
                        if (ObraTo.UC.bGotTopUpRespond)
                        {
                            response = ObraTo.UC.TopUpRespond;
                            trace.WriteTraceLine(response);
                            return response;
                        }
                    }

                    throw new TimeoutException("Timeout USSD:" + ussdType + ": " + param);
                }

                throw new InvalidOperationException("Busy USSD:" + ussdType + ": " + param);
            }
            catch (Exception)
            {
                // Unlike the other queued methods, errors here are rethrown without being written
                // to the trace.
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        // <summary>
        /// Sends UUSD Command
        /// </summary>
        /// <param name="ussdType">USSD Type</param>
        /// <param name="param">USSD Parameter</param>
        /// <returns>RC</returns>
        public bool SendUssdCommand(USSD ussdType, string param)
        {
            // Any USSD type is accepted here. The parameter check runs before CheckDisposed, so an
            // empty param is reported even after disposal.
            if (string.IsNullOrEmpty(param))
                throw new ArgumentNullException("param");

            CheckDisposed();

            AsyncCallbackEx callback = null;
            object tag = null;
            
            SendUssdCommandRequest request = new SendUssdCommandRequest(ussdType, param, callback, tag);

            Tracer trace = new Tracer(ussdType + ";P=" + param);
            try
            {
                Enqueue(request);
                request.EndInvoke();
                request._EndTime = DateTime.Now;
                param = request.Param;

                // Returns RC as soon as the request completes; no response is polled for.
                return request.RC;
            }
            catch (Exception E)
            {
                trace.WriteErrorLine(E.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Removes contacts
        /// </summary>
        /// <param name="option">Memory location</param>
        public void RemoveContacts(ContactsOption option)
        {
            CheckDisposed();

            AsyncCallbackEx          callback = null;
            object                   tag = null;

            RemoveContactsRequest    request = new RemoveContactsRequest(option, callback, tag);

            Tracer trace = new Tracer(option);
            try
            {
                Enqueue(request);
                request.EndInvoke();

                request._EndTime = DateTime.Now;
            }
            catch (Exception E)
            {
                trace.WriteErrorLine(E.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Removes SMS messages
        /// </summary>
        /// <param name="remove">Removal option</param>
        public void RemoveSmsMessages(RemoveSmsOption remove)
        {
            CheckDisposed();

            AsyncCallbackEx         callback = null;
            object                  tag = null;

            RemoveSmsMessagesRequest   request = new RemoveSmsMessagesRequest(remove, callback, tag);

            Tracer trace = new Tracer(remove);
            try
            {
                Enqueue(request);
                request.EndInvoke();

                request._EndTime = DateTime.Now;
            }
            catch (Exception E)
            {
                trace.WriteErrorLine(E.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Enters PIN
        /// </summary>
        /// <param name="value">PIN</param>
        /// <param name="option">PIN or Personalization key type</param>
        public void SetPIN(string value, PinPuk option, string newPin)
        {
            CheckDisposed();

            AsyncCallbackEx          callback = null;
            object                   tag = null;

            SetPINRequest            request = new SetPINRequest(value, option, newPin, callback, tag);

            // The tracer gets no argument, so the PIN values never enter its label; ChangePIN does
            // the same.
            Tracer trace = new Tracer();
            try
            {
                Enqueue(request);
                request.EndInvoke();

                request._EndTime = DateTime.Now;
            }
            catch (Exception E)
            {
                trace.WriteErrorLine(E.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Changes PIN
        /// </summary>
        /// <param name="oldValue">Old PIN</param>
        /// <param name="newValue">New PIN</param>
        /// <param name="option">PIN or Personalization key type</param>
        /// <returns>Change success indicator</returns>
        public bool ChangePIN(string oldValue, string newValue, PinPuk option)
        {
            CheckDisposed();

            AsyncCallbackEx          callback = null;
            object                   tag = null;

            ChangePINRequest         request = new ChangePINRequest(oldValue, newValue, option, callback, tag);

            Tracer trace = new Tracer();
            try
            {
                Enqueue(request);
                request.EndInvoke();

                request._EndTime = DateTime.Now;

                return request.Rc;
            }
            catch (Exception E)
            {
                trace.WriteErrorLine(E.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        public bool RequestPIN(string pinValue, bool enterPIN)
        {
            CheckDisposed();

            AsyncCallbackEx      callback = null;
            object               tag = null;

            RequestPINRequest    request = new RequestPINRequest(pinValue, enterPIN, callback, tag);

            // Only the enterPIN flag is traced, not pinValue.
            Tracer trace = new Tracer(enterPIN);
            try
            {
                Enqueue(request);
                request.EndInvoke();

                request._EndTime = DateTime.Now;

                return request.Rc;
            }
            catch (Exception E)
            {
                trace.WriteErrorLine(E.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Selects internet connection settings
        /// </summary>
        /// <param name="operatorID">Operator ID</param>
        /// <param name="connectionType">WAN type</param>
        public void SelectWan(int operatorID, ConnectionType connectionType)
        {
            CheckDisposed();

            AsyncCallbackEx              callback = null;
            object                       tag = null;

            SelectWanRequest             request = new SelectWanRequest(operatorID, connectionType, callback, tag);

            Tracer trace = new Tracer(operatorID + ";B=" + connectionType);
            try
            {
                Enqueue(request);
                request.EndInvoke();

                request._EndTime = DateTime.Now;
            }
            catch (Exception E)
            {
                trace.WriteErrorLine(E.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Reads SMS data
        /// </summary>
        public SmsData ReadSmsData()
        {
            AsyncCallbackEx          callback = null;
            object                   tag = null;

            ReadSmsDataRequest       request = new ReadSmsDataRequest(callback, tag);

            Tracer trace = new Tracer();
            try
            {
                // CheckDisposed sits in its own try, so disposal or a stored initialisation error
                // comes back as NotReady data. Any later failure yields ErrorInfo data. In both
                // cases the exception text is in AdditionalInfo, and the caller gets a result
                // object, not an exception.
                try
                {
                    CheckDisposed();
                }
                catch (Exception E)
                {
                    SmsData failedData = new SmsData();
                    failedData.Reset();
                    failedData.AdditionalInfo = E.ToString();
                    failedData.Timestamp = DateTime.Now;
                    failedData.IsReady = InfoMode.NotReady;

                    return failedData;
                }
                Enqueue(request);
                request.EndInvoke();

                request._EndTime = DateTime.Now;
                // The timestamp is overwritten with the time the read finished.
                request.SmsData.Timestamp = DateTime.Now;

                trace.WriteTraceLine(request.SmsData.ToString());

                return request.SmsData;
            }
            catch (Exception E)
            {
                trace.WriteErrorLine(E.ToString());
                SmsData failedData = new SmsData();
                failedData.Reset();
                failedData.Timestamp = DateTime.Now;
                failedData.AdditionalInfo = E.ToString();
                failedData.IsReady = InfoMode.ErrorInfo;

                return failedData;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Reads Phonebook data
        /// </summary>
        public PhonebookData ReadPhonebookData()
        {
            AsyncCallbackEx                  callback = null;
            object                           tag = null;

            ReadPhonebookDataRequest         request = new ReadPhonebookDataRequest(callback, tag);
            Tracer trace = new Tracer();

            try
            {
                // Failure handling matches ReadSmsData: NotReady when CheckDisposed throws, and
                // ErrorInfo for any exception raised while queuing or reading.
                try
                {
                    CheckDisposed();
                }
                catch (Exception E)
                {
                    PhonebookData failedData = new PhonebookData();
                    failedData.Reset();
                    failedData.AdditionalInfo = E.ToString();
                    failedData.Timestamp = DateTime.Now;
                    failedData.IsReady = InfoMode.NotReady;

                    return failedData;
                }
                Enqueue(request);
                request.EndInvoke();

                request._EndTime = DateTime.Now;
                request.PhonebookData.Timestamp = DateTime.Now;

                trace.WriteTraceLine(request.PhonebookData.ToString());

                return request.PhonebookData;
            }
            catch (Exception E)
            {
                trace.WriteErrorLine(E.ToString());
                PhonebookData failedData = new PhonebookData();
                failedData.Reset();
                failedData.Timestamp = DateTime.Now;
                failedData.AdditionalInfo = E.ToString();
                failedData.IsReady = InfoMode.ErrorInfo;

                return failedData;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        ///  Switches between read and normal IMSI
        /// </summary>
        public SwitchStatus SwitchImsi(ImsiType imsiType)
        {
          CheckDisposed();

          AsyncCallbackEx       callback = null;
          object                tag = null;

          SwitchImsiRequest     request = new SwitchImsiRequest(imsiType, callback, tag);

          Tracer trace = new Tracer(imsiType);
            try
            {
                Enqueue(request);
                request.EndInvoke();
                request._EndTime = DateTime.Now;

                // The status is read from the request after EndInvoke, once the queued switch has
                // finished.
                return request.SwitchStatus;
            }
            catch (Exception E)
            {
                trace.WriteErrorLine(E.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        public void AddWanDeviceSelected(ConnectivityType ct, DeviceType dt)
        {
        	CheckDisposed();
        
			AsyncCallbackEx callback = null;
			object tag = null;
			  
			// Passes the selected connectivity and device types through the queue; the request
			// returns nothing to the caller.
			AddWanDeviceStartedRequest request = new AddWanDeviceStartedRequest(ct, dt, callback, tag);
			
			Tracer trace = new Tracer();	
			try
			{
                Enqueue(request);
			    request.EndInvoke();
			    request._EndTime = DateTime.Now;
				
				return;
			}
			catch (Exception E)
			{
				trace.WriteErrorLine(E.ToString());
				throw;
			}
			finally
			{
				trace.Dispose();
			}
        }
        
		  /// <summary>
		  /// Edit Contacts
		  /// </summary>
		  /// <param name="phonebookEntries">Contact Entries</param>
		  public void SaveContacts(ContactsOption option, List<PhonebookEntry> phonebookEntries)
		  {
			CheckDisposed();
		
			Tracer trace = new Tracer(option);	
			AsyncCallbackEx callback = null;
			object tag = null;
			  
			SaveContactsRequest request = new SaveContactsRequest(option, phonebookEntries, callback, tag);
			
			try
			{
				// Each entry is traced before the request is queued. A null list throws in this
				// loop, and the exception is logged and rethrown before anything is enqueued.
				foreach (PhonebookEntry entryIterator in phonebookEntries)
				{
					trace.WriteTraceLine(entryIterator);
				}		
				Enqueue(request);
				request.EndInvoke();
				request._EndTime = DateTime.Now;
				
				return;
			}
			catch (Exception E)
			{
				trace.WriteErrorLine(E.ToString());
				throw;
			}
			finally
			{
				trace.Dispose();
			}
		}

        /// <summary>
        /// Read Contacts
        /// </summary>
        /// <param name="option">Memory location</param>
        /// <returns>Phonebook entries</returns>
        public List<PhonebookEntry> ReadContacts(ContactsOption option)
        {
            CheckDisposed();

            Tracer trace = new Tracer(option);

            try
            {
                List<PhonebookEntry>    readOutput;
                // ContactList is read from the local contact store through SmsContactAccessor
                // without using the queue, and each contact becomes an entry of display name and
                // phone. Every other option is read through a queued request.
                if (option == ContactsOption.ContactList)
                {
                    List<Galrotro.SmsContactManager.Contact> contactList = SmsContactAccessor.ListContact.ReadContactList();
                    readOutput = new List<PhonebookEntry>();
                    foreach (Galrotro.SmsContactManager.Contact contact in contactList)
                    {
                        PhonebookEntry entry = new PhonebookEntry(contact.DisplayName, contact.Phone);
                        readOutput.Add(entry);
                    }
                }
                else
                {
                    AsyncCallbackEx  callback = null;
                    object           tag = null;
                    
                    ReadContactsRequest request = new ReadContactsRequest(option, callback, tag);

                    Enqueue(request);
                    request.EndInvoke();

                    request._EndTime = DateTime.Now;

                    readOutput = request.ContactList;
                }

                // The queued path may yield null, which is returned as it is, with no entries
                // traced.
                if (readOutput != null)
                {
                    foreach (PhonebookEntry entry in readOutput)
                    {
                        trace.WriteTraceLine(entry);
                    }
                }

                return readOutput;
            }
            catch (Exception E)
            {
                trace.WriteErrorLine(E.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Reads mobile device's connection data
        /// </summary>
        public ConnectionData ReadMobileConnectionData()
        {
            CheckDisposed();

            // Read straight from MIII, with no queuing or tracing.
            return MIII.ReadMobileConnectionData();
        }

        /// <summary>
        /// Reads data related to consumer events
        /// </summary>
        public EventData ReadEventData()
		{
            // When MIII is null this returns null before CheckDisposed runs, so no disposal or
            // initialisation error is raised in that case.
            if (MIII == null)
                return null;
            CheckDisposed();
            return MIII.ReadEventData();
        }

        /// <summary>
        /// Sends AT command and does not wait for a request
        /// </summary>
        /// <param name="atCommand">AT command</param>
        public void SendATCommand(string atCommand)
        {
            CheckDisposed();

            AsyncCallbackEx callback = null;
            object tag = null;

            SendATCommandRequest request = new SendATCommandRequest(atCommand, callback, tag);

            Tracer trace = new Tracer(atCommand);
            try
            {
                Enqueue(request);
                // The caller blocks on EndInvoke until the queued command has been processed; this
                // method returns no response.
                request.EndInvoke();

                request._EndTime = DateTime.Now;
            }
            catch (Exception E)
            {
                trace.WriteErrorLine(E.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Registers AT queue
        /// </summary>
        /// <param name="id">AT Queue identifier</param>
        public void CreateAtQueue(string id)
        {
            CheckDisposed();

            Tracer trace = new Tracer(id);
            try
            {
                // AT queue management bypasses the request queue and calls AtQueue directly with
                // the tracer; ReadAtQueue and CloseAtQueue do the same for the same id.
                AtQueue.CreateAtQueue(trace, id);

            }
            catch (Exception E)
            {
                trace.WriteErrorLine(E.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Retrieves AT Queue responses
        /// </summary>
        /// <param name="id">AT Queue identifier</param>
        /// <returns>AT Responses</returns>
        public string[] ReadAtQueue(string id)
        {
            CheckDisposed();

            Tracer trace = new Tracer(id);
            try
            {
                return AtQueue.ReadAtQueue(trace, id);

            }
            catch (Exception E)
            {
                trace.WriteErrorLine(E.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Unregisters AT queue
        /// </summary>
        /// <param name="id">AT Queue identifier</param>
        public void CloseAtQueue(string id)
        {
            CheckDisposed();

            Tracer trace = new Tracer(id);
            try
            {
                AtQueue.CloseAtQueue(trace, id);

            }
            catch (Exception E)
            {
                trace.WriteErrorLine(E.ToString());
                throw;
            }
            finally
            {
                trace.Dispose();
            }
        }

		  /// <summary>
		  /// Reads and resets ATCommands response accumulator for display
		  /// </summary>
		  /// <returns>ATCommands response</returns>
		  public string ReadATResponses()
		  {
		  	CheckDisposed();
			  
		  	// Read straight from MIII, with no queuing or tracing.
		  	return MIII.ReadATResponses();
		  }

		  #region Private members.

		  /// <summary>
		  /// This method is static and its state is shared by all instances. Disposal is checked
		  /// first, so after disposal the ResourcesFreed error is thrown ahead of any stored
		  /// initialisation exception. Otherwise the stored initialisation exception is rethrown on
		  /// each call.
		  /// </summary>
		  public static void CheckDisposed()
		  {
			if (isDisposing)
			{
			  string      message = "RemotingServer-CheckDisposed:Disposed!";
			  QualaliaException E;

			  E = new QualaliaException(message, MessageID.ResourcesFreed);
			  throw E;
			}

			if (mIIIInitializeException != null)
			{
				throw mIIIInitializeException;
			}				
		  }

		  #endregion Private members.
	}
}
