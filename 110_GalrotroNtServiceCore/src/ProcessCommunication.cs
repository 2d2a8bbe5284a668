/*
 * Runs the service side of inter-process messaging. Initialize opens the named service channel and
 * starts a thread that receives one message batch per pass, resolves the sending process to a
 * domain and user, and applies each message to the shared client database under its lock. General
 * notifications register or drop clients, each with its own sending channel; device manager and
 * conflict manager commands change a registered client's flags or are forwarded to DeviceManager
 * and ConflictManager. Every outside call goes through a static delegate field that Initialize
 * points at the matching _Orig method and Deinitialize clears.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Galrotro.NtServiceMessaging;


namespace Galrotro.NtServiceCore
{
	internal static class ProcessCommunication
	{
		/// <summary>
		/// Passed to GetProcessOwner as the process name, together with the sender's process id.
		/// </summary>
		private const string applicationName = "MobileBroadband";

		#region Delegates
		/// <summary>
		/// LockUnlockDelegate serves both locking and unlocking, and AddRemoveClientDelegate serves
		/// both adding and removing.
		/// </summary>
		private delegate string ReceiveDelegate(Channel channel);
		private delegate bool GetProcessOwnerDelegate(uint processId, string processName,
			out string domain, out string user);
		private delegate ClientDatabase GetClientDatabaseDelegate();
		private delegate void LockUnlockDelegate(ClientDatabase database);
		private delegate bool GetClientDelegate(ClientDatabase database, string domain,
			string user, out Client client);
		private delegate void AddRemoveClientDelegate(ClientDatabase database, Client client);
		private delegate bool CreateSendingChannelDelegate(Client client);
		private delegate void DisposeSendingChannelDelegate(Client client);
		private delegate void ConvertToModemDelegate(string vendorName);
		private delegate void UnblockPinDelegate(Client client, string parameter);
		private delegate void StartConflictManagerDelegate(Client client);
		private delegate void StopConflictManagerDelegate(bool reactivateConflicts);
		private delegate void DeactivateIgnoreTrackConflictsDelegate(string domain,
			string user, List<ushort> conflictIds);
		#endregion // !Delegates

		// General methods delegates
		private static ReceiveDelegate Receive;
		private static GetProcessOwnerDelegate GetProcessOwner;
		private static GetClientDatabaseDelegate GetClientDatabase;
		private static LockUnlockDelegate LockClientDatabase;
		private static GetClientDelegate GetClient;
		private static AddRemoveClientDelegate AddClient;
		private static AddRemoveClientDelegate RemoveClient;
		private static CreateSendingChannelDelegate CreateSendingChannel;
		private static DisposeSendingChannelDelegate DisposeSendingChannel;

		// Device manager methods delegates
		private static ConvertToModemDelegate ConvertToModem;
		private static UnblockPinDelegate UnblockPin;

		// Conflict manager methods delegates
		private static StartConflictManagerDelegate StartConflictManager;
		private static StopConflictManagerDelegate StopConflictManager;
		private static DeactivateIgnoreTrackConflictsDelegate DeactivateConflicts;
		private static DeactivateIgnoreTrackConflictsDelegate IgnoreConflicts;
		private static DeactivateIgnoreTrackConflictsDelegate TrackConflicts;

		private static LockUnlockDelegate UnlockClientDatabase;

		/// <summary>
		/// isReceivingThreadRunning is the loop condition in Receiving. Deinitialize clears it and
		/// then joins receivingThread, so the thread ends once the pass already in progress
		/// finishes.
		/// </summary>
		private static Channel serviceChannel;
		private static bool isReceivingThreadRunning;
		private static Thread receivingThread;

		/// <summary>
		/// Returns false and starts no thread when the channel cannot be made, whether
		/// CreateChannel throws or returns null; the delegates are still assigned in that case. The
		/// thread starts only after serviceChannel is set, because Receiving reads it on its first
		/// pass.
		/// </summary>
		public static bool Initialize()
		{
			// Delegates initialization
			Receive = Receive_Orig;
			GetProcessOwner = GetProcessOwner_Orig;
			GetClientDatabase = GetClientDatabase_Orig;
			LockClientDatabase = LockClientDatabase_Orig;
			GetClient = GetClient_Orig;
			AddClient = AddClient_Orig;
			RemoveClient = RemoveClient_Orig;
			CreateSendingChannel = CreateSendingChannel_Orig;
			DisposeSendingChannel = DisposeSendingChannel_Orig;
			ConvertToModem = ConvertToModem_Orig;
			UnblockPin = UnblockPin_Orig;
			StartConflictManager = StartConflictManager_Orig;
			StopConflictManager = StopConflictManager_Orig;
			DeactivateConflicts = DeactivateConflicts_Orig;
			IgnoreConflicts = IgnoreConflicts_Orig;
			TrackConflicts = TrackConflicts_Orig;
			UnlockClientDatabase = UnlockClientDatabase_Orig;

			isReceivingThreadRunning = false;
			receivingThread = null;

			try
			{
				serviceChannel = Channel.CreateChannel(32, 256,
					Galrotro.Common.CommonStrings.NtServiceChannelName, true);
			}
			catch
			{
				serviceChannel = null;
			}
			if (serviceChannel == null)
			{
				return false;
			}
			else
			{
				isReceivingThreadRunning = true;
				receivingThread = new Thread(Receiving);
				receivingThread.Start();

				return true;
			}
		}

		/// <summary>
		/// The order matters: the thread is joined first so it stops calling Receive and the other
		/// delegates, then the channel is disposed, and only then are the delegate fields cleared.
		/// After a failed Initialize, the null checks skip the thread and channel steps.
		/// </summary>
		public static void Deinitialize()
		{
			if (receivingThread != null)
			{
				isReceivingThreadRunning = false;
				receivingThread.Join();
				receivingThread = null;
			}

			if (serviceChannel != null)
			{
				serviceChannel.Dispose();
				serviceChannel = null;
			}

			// Delegates deinitialization
			Receive = null;
			GetProcessOwner = null;
			GetClientDatabase = null;
			LockClientDatabase = null;
			GetClient = null;
			AddClient = null;
			RemoveClient = null;
			CreateSendingChannel = null;
			DisposeSendingChannel = null;
			ConvertToModem = null;
			UnblockPin = null;
			StartConflictManager = null;
			StopConflictManager = null;
			DeactivateConflicts = null;
			IgnoreConflicts = null;
			TrackConflicts = null;
			UnlockClientDatabase = null;
		}

		private static void WriteInfoMessage(string message)
		{
			NtServiceCore.WriteInfoMessage(message);
		}

		private static void WriteErrorMessage(string message)
		{
			NtServiceCore.WriteErrorMessage(message);
		}

		#region General methods
		/// <summary>
		/// Passes 1000 to Channel.Receive and casts the result to string. Any exception, including
		/// a failed cast, yields null, which then goes to BaseProcessMessage.Import.
		/// </summary>
		private static string Receive_Orig(Channel channel)
		{
			try
			{
				return (string)channel.Receive(1000);
			}
			catch
			{
				return null;
			}
		}

		private static bool GetProcessOwner_Orig(uint processId, string processName,
			out string domain, out string user)
		{
			return WmiHandler.GetProcessOwner(processId, processName, out domain, out user);
		}

		private static ClientDatabase GetClientDatabase_Orig()
		{
			return ClientDatabase.CurrentDatabase;
		}

		private static void LockClientDatabase_Orig(ClientDatabase database)
		{
			database.Lock();
		}

		private static bool GetClient_Orig(ClientDatabase database, string domain,
			string user, out Client client)
		{
			return database.GetClient(domain, user, out client);
		}

		private static void AddClient_Orig(ClientDatabase database, Client client)
		{
			database.AddClient(client);
		}

		private static void RemoveClient_Orig(ClientDatabase database, Client client)
		{
			database.RemoveClient(client);
		}

		private static bool CreateSendingChannel_Orig(Client client)
		{
			return client.CreateSendingChannel();
		}

		private static void DisposeSendingChannel_Orig(Client client)
		{
			client.DisposeSendingChannel();
		}
		#endregion

		#region Device manager methods
		private static void ConvertToModem_Orig(string vendorName)
		{
			DeviceManager.ConvertToModem(vendorName);
		}

		private static void UnblockPin_Orig(Client client, string parameter)
		{
			DeviceManager.UnblockPin(client, parameter);
		}
		#endregion

		#region Conflict manager methods
		private static void StartConflictManager_Orig(Client client)
		{
			ConflictManager.StartConflictManager(client);
		}

		private static void StopConflictManager_Orig(bool reactivateConflicts)
		{
			ConflictManager.StopConflictManager(reactivateConflicts);
		}

		private static void DeactivateConflicts_Orig(string domain, string user, List<ushort> conflictIds)
		{
			ConflictManager.DeactivateConflicts(domain, user, conflictIds);
		}

		private static void IgnoreConflicts_Orig(string domain, string user, List<ushort> conflictIds)
		{
			ConflictManager.IgnoreConflicts(domain, user, conflictIds);
		}

		private static void TrackConflicts_Orig(string domain, string user, List<ushort> conflictIds)
		{
			ConflictManager.TrackConflicts(domain, user, conflictIds);
		}
		#endregion

		private static void UnlockClientDatabase_Orig(ClientDatabase database)
		{
			database.Unlock();
		}

		/// <summary>
		/// A client is added only if its sending channel was created. When creation fails, the
		/// client is dropped, and later commands from that user fail GetClient until another
		/// ClientProcessStarted succeeds.
		/// </summary>
		private static void CreateSendingChannelAddClient(ClientDatabase database, Client client)
		{
			if (!CreateSendingChannel(client)) return;

			AddClient(database, client);
		}

		/// <summary>
		/// The channel is released before the client leaves the database.
		/// </summary>
		private static void DisposeSendingChannelRemoveClient(ClientDatabase database, Client client)
		{
			DisposeSendingChannel(client);

			RemoveClient(database, client);
		}

		#region Messages
		/// <summary>
		/// This code keeps one entry per domain and user, and a newly started process replaces an
		/// older entry from the same user. Example: with a client registered for pid 100, a
		/// ClientProcessStarted from pid 200 disposes and removes the pid 100 client and adds one
		/// for pid 200. A repeat from pid 100 changes nothing, and any other notification type is
		/// ignored.
		/// </summary>
		private static void GeneralMessage(ClientDatabase database, string domain,
			string user, uint processId, GeneralProcessNotification message)
		{
			Client client;
			bool getClient = GetClient(database, domain, user, out client);

			switch (message.Type)
			{
				case GeneralProcessNotification.NotificationType.ClientProcessStarted:
					var newClient = new Client(domain, user, processId);
					if (!getClient)
					{
						CreateSendingChannelAddClient(database, newClient);
					}
					else
					{
						if (client.ProcessId == processId) return;

						DisposeSendingChannelRemoveClient(database, client);
						CreateSendingChannelAddClient(database, newClient);
					}
					break;

				case GeneralProcessNotification.NotificationType.ClientProcessTerminated:
					// Removal goes by domain and user only; processId is not compared with the
					// registered one.
					if (!getClient) return;

					DisposeSendingChannelRemoveClient(database, client);
					break;
			}
		}

		/// <summary>
		/// Commands take effect only for a user already registered through ClientProcessStarted;
		/// otherwise an error entry is logged and the command is dropped. The notification flags
		/// live on that Client instance, so a replacement client starts from a new object.
		/// </summary>
		private static void DeviceManagerMessage(ClientDatabase database, string domain,
			string user, uint processId, DeviceManagerProcessCommand message)
		{
			Client client;
			if (!GetClient(database, domain, user, out client))
			{
				WriteErrorMessage("GetClient");
				return;
			}

			switch (message.Type)
			{
				case DeviceManagerProcessCommand.CommandType.NotifyAboutDevices:
					client.DoNotSendNotificationsAboutDevices = false;
					break;

				case DeviceManagerProcessCommand.CommandType.DoNotNotifyAboutDevices:
					client.DoNotSendNotificationsAboutDevices = true;
					break;

				case DeviceManagerProcessCommand.CommandType.ConvertToModem:
					// ConvertToModem takes only the vendor name from Parameter and does not depend
					// on the requesting client, while UnblockPin receives both the client and the
					// parameter.
					ConvertToModem(message.Parameter);
					break;

				case DeviceManagerProcessCommand.CommandType.UnblockPin:
					UnblockPin(client, message.Parameter);
					break;
			}
		}

		/// <summary>
		/// Requires a registered client, like DeviceManagerMessage. Start passes the client, stop
		/// passes whether conflicts are reactivated, and the deactivate, ignore and track commands
		/// forward domain, user and the message's Ids rather than the client.
		/// </summary>
		private static void ConflictManagerMessage(ClientDatabase database, string domain,
			string user, uint processId, ConflictManagerProcessCommand message)
		{
			Client client;
			if (!GetClient(database, domain, user, out client))
			{
				WriteErrorMessage("GetClient");
				return;
			}

			switch (message.Type)
			{
				case ConflictManagerProcessCommand.CommandType.StartConflictManager:
					StartConflictManager(client);
					break;

				case ConflictManagerProcessCommand.CommandType.StopConflictManagerAndReactivateConflicts:
					StopConflictManager(true);
					break;

				case ConflictManagerProcessCommand.CommandType.StopConflictManagerWithoutReactivateConflicts:
					StopConflictManager(false);
					break;

				case ConflictManagerProcessCommand.CommandType.NotifyAboutConflicts:
					client.DoNotSendNotificationsAboutConflicts = false;
					break;

				case ConflictManagerProcessCommand.CommandType.DoNotNotifyAboutConflicts:
					client.DoNotSendNotificationsAboutConflicts = true;
					break;

				case ConflictManagerProcessCommand.CommandType.DeactivateConflict:
					DeactivateConflicts(domain, user, message.Ids);
					break;

				case ConflictManagerProcessCommand.CommandType.IgnoreConflict:
					IgnoreConflicts(domain, user, message.Ids);
					break;

				case ConflictManagerProcessCommand.CommandType.TrackConflict:
					TrackConflicts(domain, user, message.Ids);
					break;
			}
		}
		#endregion // !Messages

		/// <summary>
		/// Handles one receive. A failed Import ends the pass without logging, while a failed owner
		/// lookup or a missing database is logged as an error before returning.
		/// </summary>
		private static void ProcessServiceChannelMessage()
		{
			var incomingMessage = Receive(serviceChannel);
			uint processId;
			List<BaseProcessMessage> messages;
			var result = BaseProcessMessage.Import(incomingMessage, out processId, out messages);
			if (!result)
			{
				return;
			}

			WriteInfoMessage(string.Format("IMP: pid={0}", processId));

			string domain;
			string user;
			result = GetProcessOwner(processId, applicationName, out domain, out user);
			if (!result)
			{
				WriteErrorMessage("GetProcessOwner");
				return;
			}

			var database = GetClientDatabase();
			if (database == null)
			{
				WriteErrorMessage("GetClientDatabase");
				return;
			}

			// All messages of one batch are handled under a single lock. The catch encloses the
			// whole loop, so an exception in one message skips the rest of that batch but does not
			// stop the receiving thread, and the finally always unlocks.
			LockClientDatabase(database);
			try
			{
				// Messages apply in batch order, so a ClientProcessStarted earlier in the same
				// batch registers the client that later commands in that batch look up.
				foreach (var message in messages)
				{
					if (message is GeneralProcessNotification)
					{
						GeneralMessage(database, domain, user, processId,
							(GeneralProcessNotification)message);
					}
					else if (message is DeviceManagerProcessCommand)
					{
						DeviceManagerMessage(database, domain, user, processId,
							(DeviceManagerProcessCommand)message);
					}
					else if (message is ConflictManagerProcessCommand)
					{
						ConflictManagerMessage(database, domain, user, processId,
							(ConflictManagerProcessCommand)message);
					}
				}
			}
			catch
			{
			}
			finally
			{
				UnlockClientDatabase(database);
			}
		}

		/// <summary>
		/// The flag is checked once per pass, so each pass completes its receive and processing
		/// before the thread can exit.
		/// </summary>
		private static void Receiving()
		{
			while (isReceivingThreadRunning)
			{
				ProcessServiceChannelMessage();
			}
		}
	}
}
