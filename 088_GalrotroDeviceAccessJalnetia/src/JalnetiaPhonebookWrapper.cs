/*
 * Wraps the attached IJalnetiaPhonebook so callers can issue delete, read and write requests and
 * receive each outcome through a matching static event. A request method logs its arguments and
 * validates them with FunctionParameterChecker. Then, under jalnetiaPhonebookLock, it confirms
 * that a phonebook is attached and forwards the call; with none attached, it throws
 * ApplicationException. Replies arrive through the SDK object's events, which the
 * AttachedPhonebook setter hooks to internal handlers. Each handler validates the entry list and
 * request result, warns if no listener has subscribed, and hands both to
 * DelegateHandlerProvider.SyncInvoke.
 */
using System;
using System.Diagnostics;

using System.Collections.Generic;

using Galrotro.LogEngine;

using Galrotro.Jalnetia.Contracts;

namespace Galrotro.DeviceAccess.Jalnetia
{
	static class JalnetiaPhonebookWrapper
	{
		private const string ObjectName   = "Phonebook";
		private const string ObjectIsMissing = "no JALNETIA phonebook";
		private const string ListenersAreMissing = "no attached listeners";

		/// <summary>
		/// Results for all three request kinds carry the affected entry list together with an
		/// IJalnetiaRequestResult, so a listener reads the outcome from the result rather than from
		/// the request call.
		/// </summary>
		internal static event Action<IList<IJalnetiaPhonebookEntry>, IJalnetiaRequestResult> OnDeleteEntries
		{
			add    { onDeleteEntries += value;    }
			remove { onDeleteEntries -= value; }
		}

		internal static event Action<IList<IJalnetiaPhonebookEntry>, IJalnetiaRequestResult> OnReadEntries
		{
			add    { onReadEntries += value;    }
			remove { onReadEntries -= value; }
		}

		internal static event Action<IList<IJalnetiaPhonebookEntry>, IJalnetiaRequestResult> OnWriteEntries
		{
			add    { onWriteEntries += value;    }
			remove { onWriteEntries -= value; }
		}
		
		/// <summary>
		/// The getter takes the same lock as the request methods, so it waits while a request is
		/// being forwarded.
		/// </summary>
		internal static IJalnetiaPhonebook AttachedPhonebook
		{
			get
			{
				lock (jalnetiaPhonebookLock)
				{
					return jalnetiaPhonebook;
				}
			}
			
			set
			{
				lock (jalnetiaPhonebookLock)
				{
					// Reassigning the already attached phonebook returns early, avoiding a
					// needless unhook and rehook with their log entries.
					if ((jalnetiaPhonebook != null) && (value != null) && (jalnetiaPhonebook == value))
						return;
						
					// Unhooking before the field changes stops the replaced phonebook from
					// delivering replies into these handlers.
					if (jalnetiaPhonebook != null)
					{
						jalnetiaPhonebook.OnDeleteEntries -= OnDeleteEntriesIntern;
						jalnetiaPhonebook.OnReadEntries   -= OnReadEntriesIntern;
						jalnetiaPhonebook.OnWriteEntries  -= OnWriteEntriesIntern;
						jalnetiaPhonebook = null;
					
						logger.Log(TraceLevel.Verbose, "Old IJalnetiaPhonebook is detached");
					}

					jalnetiaPhonebook = value;

					// A null value leaves no phonebook attached; later requests then throw from
					// CheckJalnetiaPhonebook.
					if (jalnetiaPhonebook == null)
						return;
					
					jalnetiaPhonebook.OnDeleteEntries += OnDeleteEntriesIntern;
					jalnetiaPhonebook.OnReadEntries   += OnReadEntriesIntern;
					jalnetiaPhonebook.OnWriteEntries  += OnWriteEntriesIntern;
					
					logger.Log(TraceLevel.Verbose, "New IJalnetiaPhonebook is attached");
                }
			}
		}
		
		/// <summary>
		/// Must be called while holding jalnetiaPhonebookLock, so the phonebook cannot be detached
		/// between this check and the call that follows it.
		/// </summary>
		private static void CheckJalnetiaPhonebook(string functionName)
		{
			// Example of the thrown message: for functionName "ReadEntries" it reads
			// "Phonebook.ReadEntries: no JALNETIA phonebook".
			if (jalnetiaPhonebook != null) return;

			string message = String.Format("{0}.{1}: {2}", ObjectName, functionName, ObjectIsMissing);
			throw new ApplicationException(message);
		}

		/// <summary>
		/// Arguments are logged before they are checked, so rejected calls still appear in the log.
		/// The checks run outside the lock, and only the SDK call itself holds it. Attaching or
		/// detaching a phonebook therefore waits until DeleteEntries on the SDK object returns.
		/// </summary>
		internal static void DeleteEntries(JalnetiaPhonebookStorage storage, IList<IJalnetiaPhonebookEntry> entries, CallState state)
		{
			string entIdsStr = SdkConvert.ToString(entries);
			string stateStr  = SdkConvert.StateToString(state);

			logger.Log(TraceLevel.Info, "{0}.DeleteEntries: storage={1}; entries={2}; state={3}", ObjectName, storage, entIdsStr, stateStr);

			FunctionParameterChecker.CheckState(state);
			FunctionParameterChecker.CheckPhonebookStorage(storage);
			FunctionParameterChecker.CheckPhonebookEntries(entries);

			lock (jalnetiaPhonebookLock)
			{
				CheckJalnetiaPhonebook("DeleteEntries");
				jalnetiaPhonebook.DeleteEntries(storage, entries, state);
			}
		}
		
		/// <summary>
		/// Unlike the entry lists, range is logged as given, without SdkConvert, and is validated
		/// by its own checker before the lock is taken.
		/// </summary>
		internal static void ReadEntries(JalnetiaPhonebookStorage storage, string range, CallState state)
		{
			string stateStr  = SdkConvert.StateToString(state);

			logger.Log(TraceLevel.Info, "{0}.ReadEntries: storage={1}; range={2}; state={3}", ObjectName, storage, range, stateStr);

			FunctionParameterChecker.CheckState(state);
			FunctionParameterChecker.CheckPhonebookStorage(storage);
			FunctionParameterChecker.CheckPhonebookRange(range);

			lock (jalnetiaPhonebookLock)
			{
				CheckJalnetiaPhonebook("ReadEntries");
				jalnetiaPhonebook.ReadEntries(storage, range, state);
			}
		}
		
		/// <summary>
		/// Same order as DeleteEntries: log, check the state, storage and entries, then forward
		/// under the lock.
		/// </summary>
		internal static void WriteEntries(JalnetiaPhonebookStorage storage, IList<IJalnetiaPhonebookEntry> entries, CallState state)
		{
			string entriesStr = SdkConvert.ToString(entries);
			string stateStr   = SdkConvert.StateToString(state);

			logger.Log(TraceLevel.Info, "{0}.WriteEntries: storage={1}; entries={2}; state={3}", ObjectName, storage, entriesStr, stateStr);

			FunctionParameterChecker.CheckState(state);
			FunctionParameterChecker.CheckPhonebookStorage(storage);
			FunctionParameterChecker.CheckPhonebookEntries(entries);

			lock (jalnetiaPhonebookLock)
			{
				CheckJalnetiaPhonebook("WriteEntries");
				jalnetiaPhonebook.WriteEntries(storage, entries, state);
			}
		}

		/// <summary>
		/// Each reply handler converts both arguments for the log before checking them, so even a
		/// reply that fails validation is recorded in full.
		/// </summary>
		private static void OnDeleteEntriesIntern(IList<IJalnetiaPhonebookEntry> entryList, IJalnetiaRequestResult result)
		{
			try
			{
				string entryListStr = SdkConvert.ToString(entryList);
				string resultStr    = SdkConvert.ToString(result);
				
				logger.Log(TraceLevel.Info, "{0}.OnDeleteEntriesIntern: entryList={1}; result={2}", ObjectName, entryListStr, resultStr);
				
				bool entryListIsCorrect = CallbackParameterChecker.IsCorrectPhonebookEntryList(entryList);
				bool isCorrectResult    = CallbackParameterChecker.IsCorrectRequestResult(result);
				bool areParamsCorrect   = entryListIsCorrect && isCorrectResult; 
				
				// A reply is forwarded only when both the entry list and the result pass;
				// otherwise it is dropped after logging, and listeners never hear about it.
				if (!areParamsCorrect) return;
				
				if (onDeleteEntries == null)
					logger.Log(TraceLevel.Warning, "{0}.OnDeleteEntriesIntern: {1}", ObjectName, ListenersAreMissing);
				
				DelegateHandlerProvider.SyncInvoke(onDeleteEntries, entryList, result);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		private static void OnReadEntriesIntern(IList<IJalnetiaPhonebookEntry> entryList, IJalnetiaRequestResult result)
		{
			try
			{
				string entryListStr = SdkConvert.ToString(entryList);
				string resultStr    = SdkConvert.ToString(result);
				
				logger.Log(TraceLevel.Info, "{0}.OnReadEntriesIntern: entryList={1}; result={2}", ObjectName, entryListStr, resultStr);
				
				bool entryListIsCorrect = CallbackParameterChecker.IsCorrectPhonebookEntryList(entryList);
				bool isCorrectResult    = CallbackParameterChecker.IsCorrectRequestResult(result);
				bool areParamsCorrect   = entryListIsCorrect && isCorrectResult; 
				
				if (!areParamsCorrect) return;
				
				if (onReadEntries == null)
					logger.Log(TraceLevel.Warning, "{0}.OnReadEntriesIntern: {1}", ObjectName, ListenersAreMissing);
				
				DelegateHandlerProvider.SyncInvoke(onReadEntries, entryList, result);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		private static void OnWriteEntriesIntern(IList<IJalnetiaPhonebookEntry> entryList, IJalnetiaRequestResult result)
		{
			try
			{
				string entryListStr = SdkConvert.ToString(entryList);
				string resultStr    = SdkConvert.ToString(result);
				
				logger.Log(TraceLevel.Info, "{0}.OnWriteEntriesIntern: entryList={1}; result={2}", ObjectName, entryListStr, resultStr);

				bool entryListIsCorrect = CallbackParameterChecker.IsCorrectPhonebookEntryList(entryList);
				bool isCorrectResult    = CallbackParameterChecker.IsCorrectRequestResult(result);
				bool areParamsCorrect   = entryListIsCorrect && isCorrectResult; 
				
				if (!areParamsCorrect) return;
				
				if (onWriteEntries == null)
					logger.Log(TraceLevel.Warning, "{0}.OnWriteEntriesIntern: {1}", ObjectName, ListenersAreMissing);
				
				DelegateHandlerProvider.SyncInvoke(onWriteEntries, entryList, result);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		/// <summary>
		/// Shares the logger type and name with the network wrapper, so ObjectName in each message
		/// tells the two apart.
		/// </summary>
		private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.DeviceAdapter, "JalnetiaSdkWrapper");
		
		/// <summary>
		/// Written only through the public event accessors, which take no lock.
		/// </summary>
		private static Action<IList<IJalnetiaPhonebookEntry>, IJalnetiaRequestResult> onDeleteEntries;
		private static Action<IList<IJalnetiaPhonebookEntry>, IJalnetiaRequestResult> onReadEntries;
		private static Action<IList<IJalnetiaPhonebookEntry>, IJalnetiaRequestResult> onWriteEntries;
		
		/// <summary>
		/// Every read before an SDK call and every replacement happen inside jalnetiaPhonebookLock,
		/// which is what lets CheckJalnetiaPhonebook's answer stay valid for the call that follows
		/// it.
		/// </summary>
		private static IJalnetiaPhonebook jalnetiaPhonebook = null;
		
		private static readonly object jalnetiaPhonebookLock = new object();
	}
}
