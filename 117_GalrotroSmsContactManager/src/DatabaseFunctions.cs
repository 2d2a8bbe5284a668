/*
 * Keeps SMS messages, contacts and personal folder names in a single Jet database file, reached
 * through one static OleDbConnection that every method shares. OpenConnection must run before any
 * other call, because it opens that connection and prepares the one command that is reused, the
 * server-order count. Each query or update builds its SQL text from the values passed in, runs it
 * at once on the shared connection and turns the rows into Contact or Sms objects, lists,
 * DataTables or strings. Most writes log a warning when the affected row count is not exactly one,
 * and text fields that are NULL in the database come back as empty strings. Timestamps are read as
 * strings and converted through Utilities.GetLocalizedDateTime.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Text;
using Galrotro.Common;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.SmsContactManager
{
	/// <summary>
	/// Holds only static state: the logger, the shared connection, the last-built command and one
	/// prepared count command. Every method therefore works against whichever database
	/// OpenConnection opened most recently.
	/// </summary>
	internal static class DatabaseFunctions
	{

		/// <summary>
		/// Set when the class is first used and never reassigned; every method logs through the
		/// Logger property rather than this field.
		/// </summary>
		private static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.SmsContactManager);
		internal static Logger Logger
		{
			get { return logger; }
		}
		#region Connection Handling
		/// <summary>
		/// Set by OpenConnection and never cleared, so after CloseConnection it still refers to the
		/// closed connection and its State tells the two apart.
		/// </summary>
		private static OleDbConnection connection;
		/// <summary>
		/// Rebuilt from scratch by each write or count method, so it never carries SQL text or
		/// parameters from one call into the next.
		/// </summary>
		private static OleDbCommand command;

		/// <summary>
		/// Tries the full connection string first; if opening throws, it logs the error and retries
		/// with only Data Source and Provider, dropping the locking-mode, engine-type and OLE DB
		/// services settings. If the retry also throws, the exception reaches the caller and the
		/// server-order count command is never bound.
		/// </summary>
		internal static void OpenConnection(string filename)
		{
			try
			{
				connection = new OleDbConnection(BuildConnectionString(filename));
				connection.Open();
			}
			catch(Exception ex)
			{
				Logger.Log(TraceLevel.Error, ex, "OpenConnection");
				// The fallback string repeats the first two settings of BuildConnectionString and
				// omits the rest.
				OleDbConnectionStringBuilder builder = new OleDbConnectionStringBuilder();
				builder.ConnectionString = "Data Source=" + filename;
				builder.Add("Provider", "Microsoft.Jet.Oledb.4.0");
				string cs = builder.ConnectionString;
				Logger.Log(TraceLevel.Verbose, cs);
				connection = new OleDbConnection(cs);
				connection.Open();
			}
			// Binding and preparing here is what makes GetNumberOfServerSmsOrders usable, since
			// that command is created at class load time without a connection.
			getNumberOfServerSmsOrdersCommand.Connection = connection;
			getNumberOfServerSmsOrdersCommand.Prepare();
		}
		/// <summary>
		/// Combines the file path with the Jet provider name, pessimistic locking, the engine-type
		/// value and the OLE DB services flag from the constants at the end of the class. It logs
		/// the result and returns it without opening anything.
		/// </summary>
		internal static string BuildConnectionString(string filename)
		{
			OleDbConnectionStringBuilder builder = new OleDbConnectionStringBuilder();
			builder.ConnectionString = "Data Source=" + filename;
			builder.Add("Provider", "Microsoft.Jet.Oledb.4.0");
			builder.Add("Jet OLEDB:Database Locking Mode", DB_LOCKING_MODE_PESSIMISTIC);
			builder.Add("Jet OLEDB:Engine Type", DB_ENGINE_OLEDB_ENGINE_TYPE_JET_5X);
			builder.OleDbServices = DB_ENUM_OLE_DB_SERVICE_DISABLE_CURSORENGINE;
			string cs = builder.ConnectionString;
			Logger.Log(TraceLevel.Verbose, "OpenConnection: " + cs);
			return cs;
		}

		/// <summary>
		/// Closes the connection only when it is open; in every other state it logs an error and
		/// leaves the connection as it is. Calling it twice therefore logs an error the second
		/// time, with State reported as Closed.
		/// </summary>
		internal static void CloseConnection()
		{
			if (connection != null)
			{
				if (connection.State == ConnectionState.Open)
				{
					Logger.Log(TraceLevel.Verbose, "CloseConnection");
					connection.Close();
				}
				else
				{
					Logger.Log(TraceLevel.Error, "CloseConnection: connection state=" + connection.State);
				}
			}
			else
			{
				Logger.Log(TraceLevel.Error, "CloseConnection: No open connection!");
			}
		}
		#endregion

		#region Contact
		#region Contact CRUD
		/// <summary>
		/// Name, DisplayName and Id go into the SQL text, while the two phone values are sent as
		/// positional '?' parameters. TimeCreated is always the current local time, not a value
		/// taken from the contact.
		/// </summary>
		internal static void InsertContact(Contact contact)
		{
			Logger.Log(TraceLevel.Verbose, "InsertContact: " + contact);
			command = new OleDbCommand();
			command.Connection = connection;
			command.CommandText = 
				"Insert into ContactList (Id, DisplayName, [Name], DisplayPhone, Phone, TimeCreated) VALUES ("
				+ Utilities.MKguid(contact.Id) + ", " + Utilities.QA(contact.DisplayName) + ", " 
				+ Utilities.QA(contact.Name) + ", "
				+ "?, ?, "
				+ Utilities.MKdateTime(DateTime.Now) + ");";
			// OleDb binds '?' placeholders by position, so these two calls must stay in the order
			// DisplayPhone, Phone to match the column list above.
			AddTextParameter(command, contact.DisplayPhone);
			AddTextParameter(command, contact.Phone);
			Logger.Log(TraceLevel.Verbose, "InsertContact:" + command.CommandText);
			int rows = command.ExecuteNonQuery();
			if (rows != 1)
			{
				Logger.Log(TraceLevel.Warning, "InsertContact Rows=" + rows);
			}
		}
		/// <summary>
		/// Deletes by Id and only warns when the deleted row count is not one, so an unknown Id is
		/// not an error to the caller.
		/// </summary>
		internal static void DeleteContact(Guid id)
		{
			Logger.Log(TraceLevel.Verbose, "DeleteContact:" + id);
			command = new OleDbCommand();
			command.Connection = connection;
			command.CommandText = "DELETE FROM ContactList WHERE (Id = " + Utilities.MKguid(id) + ");";
			Logger.Log(TraceLevel.Verbose, "DeleteContact:" + command.CommandText);
			int rows = command.ExecuteNonQuery();
			if (rows != 1)
			{
				Logger.Log(TraceLevel.Warning, "DeleteContact Rows=" + rows);
			}
		}

		/// <summary>
		/// Returns the number of rows removed, which is zero on an already empty table.
		/// </summary>
		internal static int RemoveAllContacts()
		{
			command = new OleDbCommand();
			command.Connection = connection;
			command.CommandText = "DELETE FROM ContactList;";
			Logger.Log(TraceLevel.Verbose, "RemoveAllContacts:" + command.CommandText);
			return command.ExecuteNonQuery();
		}
		/// <summary>
		/// Returns a contact only when exactly one row matches. Zero rows or duplicates give null,
		/// with a warning logged in both cases.
		/// </summary>
		internal static Contact ReadContact(Guid id)
		{
			int n = 0;
			string cmdText = "SELECT Id, DisplayName, DisplayPhone FROM ContactList WHERE (Id = " + Utilities.MKguid(id) + ");";
			Contact foundContact = new Contact();
			OleDbCommand myCommand = new OleDbCommand(cmdText, connection);
			OleDbDataReader dataReader = myCommand.ExecuteReader();
			// Each row overwrites the same object, so with two matching rows n ends at 2 and the
			// switch below discards the contact.
			while (dataReader.Read())
			{	
				foundContact.Id = dataReader.GetGuid(0);
				if (dataReader.IsDBNull(1))
				{
					foundContact.DisplayName = String.Empty;
				}
				else
				{
					foundContact.DisplayName = dataReader.GetString(1);
				}
				if (dataReader.IsDBNull(2))
				{
					foundContact.DisplayPhone = String.Empty;
				}
				else
				{
					foundContact.DisplayPhone = dataReader.GetString(2);
				}
				n++;
			}
			// The reader is closed before the switch so that the early returns do not leave it
			// open on the shared connection.
			dataReader.Close();
			myCommand.Dispose();
			switch (n)
			{
				case 0:
					Logger.Log(TraceLevel.Warning, "ReadContact: No hit! " + cmdText);
					return null;
				case 1:
					return foundContact;
				default:
					Logger.Log(TraceLevel.Warning, "ReadContact: More than 1 hits! " + cmdText);
					return null;
			}
		}
		/// <summary>
		/// Parameter order matters here: the text places Phone before DisplayPhone, so the
		/// parameters are added in that order, which is the reverse of InsertContact.
		/// </summary>
		internal static void UpdateContact(Contact contact)
		{
			command = new OleDbCommand();
			command.Connection = connection;
			command.CommandText = "UPDATE ContactList SET [Name] = " + Utilities.QA(contact.Name) 
				+ ", Phone = ?" 
				+ ", DisplayName = " + Utilities.QA(contact.DisplayName) 
				+ ", DisplayPhone = ?" 
				+ " WHERE (Id = " + Utilities.MKguid(contact.Id) + ");";
			AddTextParameter(command, contact.Phone);
			AddTextParameter(command, contact.DisplayPhone);
			Logger.Log(TraceLevel.Verbose, "UpdateContact:" + command.CommandText);
			int rows = command.ExecuteNonQuery();
			if (rows != 1)
			{
				Logger.Log(TraceLevel.Warning, "UpdateContact Rows=" + rows);
			}
		}
		#endregion

		#region Contact information
		/// <summary>
		/// Counts every row in ContactList; the cast to int expects the provider to return COUNT(*)
		/// as an Int32.
		/// </summary>
		internal static int GetNumberOfContacts()
		{
			command = new OleDbCommand();
			command.Connection = connection;
			command.CommandText = "SELECT COUNT(*) FROM ContactList ;";
			int nb = (int)command.ExecuteScalar();
			Logger.Log(TraceLevel.Verbose, "GetNumberOfContacts: Nb=" + nb);
			return nb;
		}
		/// <summary>
		/// Looks for contacts matching both phone and name. Zero rows gives false and one row gives
		/// true; two or more also give true, but that case is logged at error level with the count.
		/// Any database exception is logged with the name and phone and then rethrown.
		/// </summary>
		internal static bool ContactExist(string name, string phone)
		{
			string text = "Name=" + name + ";Phone=" + phone;
			try
			{
				int n = 0;
				string cmdText = "SELECT Id, [Name], Phone FROM ContactList WHERE (Phone = " + Utilities.QA(phone) + " AND [Name] = " + Utilities.QA(name) + ");";

				OleDbCommand myCommand = new OleDbCommand(cmdText, connection);
				OleDbDataReader dataReader = myCommand.ExecuteReader();
				// Rows are only counted, not read, so the selected columns do not affect the
				// result.
				while (dataReader.Read())
				{
					n++;
				}
				dataReader.Close();
				myCommand.Dispose();
				if (n == 0)
				{
					text += " not exists!";
					Logger.Log(TraceLevel.Verbose, "ContactExist:" + text);
					return false;
				}
				else if (n == 1)
				{
					text += " exists!";
					Logger.Log(TraceLevel.Verbose, "ContactExist;" + text);
					return true;
				}
				else
				{
					text = text + " ERROR! Count=" + n;
					Logger.Log(TraceLevel.Error, "ContactExist;" + text);
					return true;
				}
			}
			catch (Exception ex)
			{
				Logger.Log(TraceLevel.Error, ex, "ContactExist:" + text);
				throw;
			}
		}
		/// <summary>
		/// Works like the two-argument overload but matches on Name alone, so contacts that share a
		/// name with different phones all count, and two or more still return true after an error
		/// log.
		/// </summary>
		internal static bool ContactExist(string name)
		{
			string text = "Name=" + name;
			try
			{
				int n = 0;
				string cmdText = "SELECT Id, [Name], Phone FROM ContactList WHERE ([Name] = " + Utilities.QA(name) + ");";

				OleDbCommand myCommand = new OleDbCommand(cmdText, connection);
				OleDbDataReader dataReader = myCommand.ExecuteReader();
				while (dataReader.Read())
				{
					n++;
				}
				dataReader.Close();
				myCommand.Dispose();
				if (n == 0)
				{
					text += " not exists!";
					Logger.Log(TraceLevel.Verbose, "ContactExist:" + text);
					return false;
				}
				else if (n == 1)
				{
					text += " exists!";
					Logger.Log(TraceLevel.Verbose, "ContactExist;" + text);
					return true;
				}
				else
				{
					text = text + " ERROR! Count=" + n;
					Logger.Log(TraceLevel.Error, "ContactExist;" + text);
					return true;
				}
			}
			catch (Exception ex)
			{
				Logger.Log(TraceLevel.Error, ex, "ContactExist:" + text);
				throw;
			}
		}
		/// <summary>
		/// Lets the database count the rows through COUNT(*) instead of reading them as
		/// ContactExist does; failures are logged and rethrown.
		/// </summary>
		internal static int NumberContactsUsingName(string name)
		{
			string text = "Name=" + name;
			try
			{
				command = new OleDbCommand();
				command.Connection = connection;
				command.CommandText = "SELECT COUNT(*) FROM ContactList WHERE ([Name] = " + Utilities.QA(name) + ");";
				int nb = (int)command.ExecuteScalar();
				Logger.Log(TraceLevel.Verbose, "NumberContactsUsingName: Nb=" + nb);
				return nb;
			}
			catch (Exception ex)
			{
				Logger.Log(TraceLevel.Error, ex, "NumberContactsUsingName:" + text);
				throw;
			}
		}
		/// <summary>
		/// Matches on the stored Phone column exactly as given, with no national or international
		/// variants (GetNameOfPhone tries those). Only the first row fills the result; later rows
		/// only raise n, so duplicates still return the first contact but log a warning with the
		/// count.
		/// </summary>
		internal static Contact GetContact(string phone)
		{
			string cmdText = "SELECT Id, DisplayName, DisplayPhone FROM ContactList WHERE (Phone = " + Utilities.QA(phone) + ");";
			Contact foundContact = null;
			int n = 0;
			OleDbCommand myCommand = new OleDbCommand(cmdText, connection);
			OleDbDataReader dataReader = myCommand.ExecuteReader();
			while (dataReader.Read())
			{
				if (n == 0)
				{
					foundContact = new Contact();
					foundContact.Id = dataReader.GetGuid(0);
					if (!dataReader.IsDBNull(1))
					{
						foundContact.DisplayName = dataReader.GetString(1);
					}
					else
					{
						foundContact.DisplayName = String.Empty;
					}
					if (!dataReader.IsDBNull(2))
					{
						foundContact.DisplayPhone = dataReader.GetString(2);
					}
					else
					{
						foundContact.DisplayPhone = String.Empty;
					}
				}
				n++;
			}
			dataReader.Close();
			myCommand.Dispose();
			if (n == 0)
			{
				Logger.Log(TraceLevel.Verbose, "GetContact: Phone=" + phone + "-> *null*");
				return null;
			}
			else if (n == 1)
			{
				Logger.Log(TraceLevel.Verbose, "GetContact: Phone=" + phone + "->" + foundContact);
				return foundContact;
			}
			else
			{
				Logger.Log(TraceLevel.Warning, "GetContact: Phone=" + phone + "->" + foundContact + "; Count=" + n);
				return foundContact;
			}
		}
		/// <summary>
		/// Despite the name, it looks a contact up by DisplayName and returns the whole first
		/// matching contact, or null when none matches. Duplicate matches are logged at error level
		/// but the first one is still returned.
		/// </summary>
		internal static Contact GetPhone(string displayName)
		{
			string cmdText = "SELECT Id, DisplayName, DisplayPhone FROM ContactList WHERE (DisplayName = " + Utilities.QA(displayName) + ");";
			Contact foundContact = null;
			int n = 0;
			OleDbCommand myCommand = new OleDbCommand(cmdText, connection);
			OleDbDataReader dataReader = myCommand.ExecuteReader();
			while (dataReader.Read())
			{
				if (n == 0)
				{
					foundContact = new Contact();
					foundContact.Id = dataReader.GetGuid(0);
					if (!dataReader.IsDBNull(1))
					{
						foundContact.DisplayName = dataReader.GetString(1);
					}
					else
					{
						foundContact.DisplayName = String.Empty;
					}
					if (!dataReader.IsDBNull(2))
					{
						foundContact.DisplayPhone = dataReader.GetString(2);
					}
					else
					{
						foundContact.DisplayPhone = String.Empty;
					}
				}
				n++;
			}
			dataReader.Close();
			myCommand.Dispose();
			if (foundContact == null)
			{
				Logger.Log(TraceLevel.Verbose, "GetPhone: DisplayName=" + displayName + " not found!");
			}
			else if (n == 1)
			{
				Logger.Log(TraceLevel.Verbose, "GetPhone: DisplayName=" + displayName + "->" + foundContact);
			}
			else
			{
				Logger.Log(TraceLevel.Error, "GetPhone: DisplayName=" + displayName + "->" + foundContact + "; Count=" + n);
			}
			return foundContact;
		}
		/// <summary>
		/// Builds one line per contact, ordered by DisplayName, as Id, display name, display phone
		/// and creation time.
		/// </summary>
		internal static string ContactsToString()
		{
			StringBuilder dest = new StringBuilder(400);
			string cmdText = "SELECT Id, DisplayName, DisplayPhone, TimeCreated FROM ContactList ORDER BY DisplayName";

			OleDbCommand myCommand = new OleDbCommand(cmdText, connection);
			OleDbDataReader dataReader = myCommand.ExecuteReader();
			while (dataReader.Read())
			{
				dest.Append(dataReader.GetGuid(0)).Append(": ");
				dest.Append(dataReader.GetString(1)).Append(" ").Append(dataReader.GetString(2)).Append(" ");
				// GetDateTime turns the stored text into a DateTime and gives the current time if
				// it cannot.
				dest.Append(GetDateTime(dataReader, 3) + Environment.NewLine);
			}
			dataReader.Close();
			myCommand.Dispose();
			return dest.ToString();
		}
		/// <summary>
		/// Lets the adapter fill a fresh table, so column names and types come from the query, in
		/// the order DisplayName, DisplayPhone, Id.
		/// </summary>
		internal static DataTable ReadAllContacts()
		{
			string cmdText = "SELECT DisplayName, DisplayPhone, Id FROM ContactList ORDER BY DisplayName";

			OleDbCommand myCommand = new OleDbCommand(cmdText, connection);
			OleDbDataAdapter adapter = new OleDbDataAdapter(myCommand);

			DataTable dataTable = new DataTable("ContactList");
			adapter.Fill(dataTable);
			Logger.Log(TraceLevel.Verbose, "ReadAllContacts: Nb=" + dataTable.Rows.Count);
			adapter.Dispose();
			myCommand.Dispose();
			return dataTable;
		}
		/// <summary>
		/// Reads the same columns as ContactsToString but builds Contact objects; TimeCreated is
		/// selected but not used. NULL names or phones become empty strings, and the list is empty
		/// when the table is.
		/// </summary>
		internal static List<Contact> ReadContactList()
		{
			List<Contact> result = new List<Contact>();
			string cmdText = "SELECT Id, DisplayName, DisplayPhone, TimeCreated FROM ContactList ORDER BY DisplayName";

			OleDbCommand myCommand = new OleDbCommand(cmdText, connection);
			OleDbDataReader dataReader = myCommand.ExecuteReader();
			while (dataReader.Read())
			{
				{
					Guid id = dataReader.GetGuid(0);
					string displayName;
					if (!dataReader.IsDBNull(1))
					{
						displayName = dataReader.GetString(1);
					}
					else
					{
						displayName = String.Empty;
					}
					string displayPhone;
					if (!dataReader.IsDBNull(2))
					{
						displayPhone = dataReader.GetString(2);
					}
					else
					{
						displayPhone = String.Empty;
					}
					Contact contact = new Contact(id, displayName, displayPhone);
					result.Add(contact);
				}
			}
			dataReader.Close();
			myCommand.Dispose();
			Logger.Log(TraceLevel.Verbose, "ReadContactList: Nb=" + result.Count);
			return result;
		}
		#endregion
		#endregion

		#region Sms
		#region Sms CRUD
		/// <summary>
		/// Returns the message only when exactly one row has this Id; zero or duplicate hits give
		/// null and log an error. FromTo, Message, Folder and State are read without NULL checks,
		/// while Info and ReplyTo fall back to empty strings.
		/// </summary>
		internal static Sms ReadSms(Guid id)
		{
			string cmdText = "SELECT Id, FromTo, Message, TimeCreated, Folder, IsRead, TimeModified, [State], Info, ReplyTo "
				+ "FROM SmsList WHERE (Id = " + Utilities.MKguid(id) + ");";
			int n = 0;
			Sms foundSms = new Sms();
			OleDbCommand myCommand = new OleDbCommand(cmdText, connection);
			OleDbDataReader dataReader = myCommand.ExecuteReader();
			while (dataReader.Read())
			{
				foundSms.Id = dataReader.GetGuid(0);
				foundSms.FromTo = dataReader.GetString(1);
				foundSms.Message = dataReader.GetString(2);
				foundSms.TimeCreated = GetDateTime(dataReader, 3);
				foundSms.Folder = dataReader.GetString(4);
				foundSms.IsRead = dataReader.GetBoolean(5);
				foundSms.TimeModified = GetDateTime(dataReader, 6);
				string state = dataReader.GetString(7);
				// The stored state text must match an SmsState member name exactly, since parsing
				// is case-sensitive; any other text makes Enum.Parse throw out of this method.
				foundSms.State = (SmsState)Enum.Parse(typeof(SmsState), state, false);
				if (!dataReader.IsDBNull(8))
				{
					foundSms.Info = dataReader.GetString(8);
				}
				else
				{
					foundSms.Info = String.Empty;
				}
				if (!dataReader.IsDBNull(9))
				{
					foundSms.ReplyTo = dataReader.GetString(9);
				}
				else
				{
					foundSms.ReplyTo = String.Empty;
				}
				n++;
			}
			dataReader.Close();
			myCommand.Dispose();
			switch (n)
			{
				case 0:
					Logger.Log(TraceLevel.Error, "ReadSms: No hit! " + cmdText);
					return null;
				case 1:
					return foundSms;
				default:
					Logger.Log(TraceLevel.Error, "ReadSms: More than 1 hits! " + cmdText);
					return null;
			}
		}
		/// <summary>
		/// Marks one message as read by Id and warns when the updated row count is not one.
		/// </summary>
		internal static void SetIsRead(Guid id)
		{
			command = new OleDbCommand();
			command.Connection = connection;
			command.CommandText = "UPDATE SmsList SET IsRead = true WHERE (Id = " + Utilities.MKguid(id) + ");";
			Logger.Log(TraceLevel.Verbose, "SetIsRead: " + command.CommandText);
			int rows = command.ExecuteNonQuery();
			if (rows != 1)
			{
				Logger.Log(TraceLevel.Warning, "SetIsRead Rows=" + rows);
			}
		}
		/// <summary>
		/// Rewrites every column of the row with this Id from the object. Only Info travels as a
		/// '?' parameter; the other values go into the SQL text.
		/// </summary>
		internal static void UpdateSms(Sms sms)
		{
			command = new OleDbCommand();
			command.Connection = connection;
			command.CommandText = "UPDATE SmsList SET FromTo = " + Utilities.QA(sms.FromTo)
				+ ", Message = " + Tools.QuoteApo(sms.Message) + ", TimeCreated = " + Utilities.MKdateTime(sms.TimeCreated) 
				+ ", Folder = " + Utilities.QA(sms.Folder) + ", IsRead = " + sms.IsRead
				+ ", TimeModified = " + Utilities.MKdateTime(sms.TimeModified) + ", [State] = " + Utilities.Q(sms.State.ToString())
				+ ", Info = ?, ReplyTo = " + Utilities.QA(sms.ReplyTo)
				+ " WHERE (Id = " + Utilities.MKguid(sms.Id) + ");";
			AddTextParameter(command, sms.Info);
			Logger.Log(TraceLevel.Verbose, "UpdateSms:" + command.CommandText);
			int rows = command.ExecuteNonQuery();
			if (rows != 1)
			{
				Logger.Log(TraceLevel.Warning, "UpdateSms Rows=" + rows);
			}
		}
		/// <summary>
		/// Removes the row outright; ClearDeletedFolder is the bulk form that removes every row in
		/// the Deleted folder.
		/// </summary>
		internal static void DeleteSms(Guid id)
		{
			command = new OleDbCommand();
			command.Connection = connection;
			command.CommandText = "DELETE FROM SmsList WHERE (Id = " + Utilities.MKguid(id) + ");";
			Logger.Log(TraceLevel.Verbose, "DeleteSms:" + command.CommandText);
			int rows = command.ExecuteNonQuery();
			if (rows != 1)
			{
				Logger.Log(TraceLevel.Warning, "DeleteSms Rows=" + rows);
			}
		}
		/// <summary>
		/// The TimeModified column always gets the current time here, whatever sms.TimeModified
		/// holds, while TimeCreated comes from the object.
		/// </summary>
		internal static void InsertSms(Sms sms)
		{
			command = new OleDbCommand();
			command.Connection = connection;
			command.CommandText = "INSERT INTO SmsList (Id, FromTo, Message, TimeCreated, Folder, IsRead,"
				+ " TimeModified, [State], Info, ReplyTo) VALUES ("
				+ Utilities.MKguid(sms.Id) + ", " + Utilities.QA(sms.FromTo) + ", " + Tools.QuoteApo(sms.Message) + ", "
				+ Utilities.MKdateTime(sms.TimeCreated) + ", " + Utilities.QA(sms.Folder) + ", "
				+ sms.IsRead + ", " + Utilities.MKdateTime(DateTime.Now) + ", " + Utilities.Q(sms.State.ToString()) + ", "
				+ "?, " + Utilities.QA(sms.ReplyTo) + ");";
			AddTextParameter(command, sms.Info);
			Logger.Log(TraceLevel.Verbose, "InsertSms:" + command.CommandText);
			int rows = command.ExecuteNonQuery();
			if (rows != 1)
			{
				Logger.Log(TraceLevel.Warning, "InsertSms Rows=" + rows);
			}
		}
		#endregion

		/// <summary>
		/// Moves the message to the Sent folder and sets its state to SendCompleted in one update.
		/// It returns true whatever row count the update reports, which is only logged.
		/// </summary>
		internal static bool SmsSentOk(Guid id)
		{
			command = new OleDbCommand();
			command.Connection = connection;
			command.CommandText = "UPDATE SmsList SET Folder = " + Utilities.QA(SmsFolder.Sent.ToString()) + ", [State] = " 
				+ Utilities.Q(SmsState.SendCompleted.ToString()) + " WHERE (Id = " + Utilities.MKguid(id) + ");";
				Logger.Log(TraceLevel.Verbose, "SmsSentOK: " + command.CommandText);
			int rows = command.ExecuteNonQuery();
			if (rows != 1)
			{
				Logger.Log(TraceLevel.Warning, "SmsSentOk Rows=" + rows);
			}
			return true;
		}
		/// <summary>
		/// Returns how many rows have the same sender or recipient, the same message text and the
		/// same creation time; zero means no such message is stored yet.
		/// </summary>
		internal static int SmsExist(string fromTo, string message, DateTime created)
		{
			command = new OleDbCommand();
			command.Connection = connection;
			command.CommandText = "SELECT COUNT(*) FROM SmsList WHERE FromTo=" + Utilities.QA(fromTo) + " AND Message=" 
				+ Tools.QuoteApo(message) + " AND TimeCreated=" + Utilities.MKdateTime(created) + ";";
			return (int)command.ExecuteScalar();
		}
		#region Sms Sequence
		/// <summary>
		/// The state list here must stay identical to the one in ReadClientSmsOrders, or the count
		/// and the list would disagree.
		/// </summary>
		internal static int GetNumberOfClientSmsOrders()
		{
			command = new OleDbCommand();
			command.Connection = connection;
			command.CommandText = "SELECT COUNT(*) FROM SmsList WHERE ([State] IN ('New','ToSend','Sending',"
				+ "'SendCompleted','SendCompletedWithError','ReplyTo','View','SaveContact'));";

			return (int)command.ExecuteScalar();
		}

		/// <summary>
		/// Returns every message in one of the client states, newest TimeCreated first, with NULL
		/// Info and ReplyTo read as empty strings.
		/// </summary>
		internal static List<Sms> ReadClientSmsOrders()
		{
			List<Sms> result = new List<Sms>();
			string cmdText = @"SELECT Id, FromTo, Message, TimeCreated, Folder, IsRead, TimeModified,  [State], Info, ReplyTo "
				+ "FROM SmsList  WHERE ([State] IN ('New','ToSend','Sending','SendCompleted','SendCompletedWithError','ReplyTo','View','SaveContact')) ORDER BY TimeCreated DESC;";

			OleDbCommand myCommand = new OleDbCommand(cmdText, connection);
			OleDbDataReader dataReader = myCommand.ExecuteReader();
			while (dataReader.Read())
			{
				Guid id = dataReader.GetGuid(0);
				string fromTo = dataReader.GetString(1);
				string message = dataReader.GetString(2);
				DateTime timeCreated = GetDateTime(dataReader, 3);
				string folder = dataReader.GetString(4);
				bool isRead = dataReader.GetBoolean(5);
				DateTime timeModified = GetDateTime(dataReader, 6);
				string tempState = dataReader.GetString(7);
				SmsState state = (SmsState)Enum.Parse(typeof(SmsState), tempState, false);
				string info;
				if (!dataReader.IsDBNull(8))
				{
					info = dataReader.GetString(8);
				}
				else
				{
					info = String.Empty;
				}
				string replyTo;
				if (!dataReader.IsDBNull(9))
				{
					replyTo = dataReader.GetString(9);
				}
				else
				{
					replyTo = String.Empty;
				}
				Sms sms = new Sms(id, fromTo, message, timeCreated, folder);
				sms.IsRead = isRead;
				sms.TimeModified = timeModified;
				sms.State = state;
				sms.Info = info;
				sms.ReplyTo = replyTo;
				result.Add(sms);
			}
			dataReader.Close();
			myCommand.Dispose();
			return result;
		}

		/// <summary>
		/// Runs the command prepared by OpenConnection, which counts rows in state New or NewINC;
		/// calling this before OpenConnection leaves the command with no connection to run on.
		/// </summary>
		internal static int GetNumberOfServerSmsOrders()
		{
			return (int)getNumberOfServerSmsOrdersCommand.ExecuteScalar();
		}
		/// <summary>
		/// Created when the class loads but has no connection until OpenConnection binds and
		/// prepares it.
		/// </summary>
		private static OleDbCommand getNumberOfServerSmsOrdersCommand = new OleDbCommand(@"SELECT COUNT(*) FROM SmsList WHERE ([State] IN ('New','NewINC'))");
		/// <summary>
		/// Reads messages in state New only, newest first, filling each Sms the same way
		/// ReadClientSmsOrders does.
		/// </summary>
		internal static List<Sms> ReadServerSmsOrders()
		{
			List<Sms> result = new List<Sms>();
			string cmdText = @"SELECT Id, FromTo, Message, TimeCreated, Folder, IsRead, TimeModified, [State], Info, ReplyTo "
				+ "FROM SmsList WHERE (State IN ('New')) ORDER BY TimeCreated DESC;";

			OleDbCommand myCommand = new OleDbCommand(cmdText, connection);
			OleDbDataReader dataReader = myCommand.ExecuteReader();
			while (dataReader.Read())
			{
				Guid id = dataReader.GetGuid(0);
				string fromTo = dataReader.GetString(1);
				string message = dataReader.GetString(2);
				DateTime timeCreated = GetDateTime(dataReader, 3);
				string folder = dataReader.GetString(4);
				bool isRead = dataReader.GetBoolean(5);
				DateTime timeModified = GetDateTime(dataReader, 6);
				string tempState = dataReader.GetString(7);
				SmsState state = (SmsState)Enum.Parse(typeof(SmsState), tempState, false);
				string info;
				if (!dataReader.IsDBNull(8))
				{
					info = dataReader.GetString(8);
				}
				else
				{
					info = String.Empty;
				}
				string replyTo;
				if (!dataReader.IsDBNull(9))
				{
					replyTo = dataReader.GetString(9);
				}
				else
				{
					replyTo = String.Empty;
				}
				Sms sms = new Sms(id, fromTo, message, timeCreated, folder);
				sms.IsRead = isRead;
				sms.TimeModified = timeModified;
				sms.State = state;
				sms.Info = info;
				sms.ReplyTo = replyTo;
				result.Add(sms);
			}
			dataReader.Close();
			myCommand.Dispose();
			return result;
		}
		#endregion

		#region Service methods
		/// <summary>
		/// Builds an outgoing message in the Outbox folder, already marked read and in state
		/// ToSend, with empty Info, and stores it through InsertSms. Because InsertSms writes the
		/// current time into TimeModified, the earlier timestamp set here does not reach the stored
		/// row.
		/// </summary>
		internal static void InsertNewSmsToSend(Guid id, string to, string message)
		{
			Sms sms = new Sms(id, to, message, DateTime.Now);
			sms.Info = String.Empty;
			sms.IsRead = true;
			sms.State = SmsState.ToSend;
			TimeSpan oneSec = new TimeSpan(0, 0, 1);
			sms.TimeModified = DateTime.Now.Subtract(oneSec);
			sms.Folder = SmsFolder.Outbox.ToString();
			InsertSms(sms);
		}
		/// <summary>
		/// Reuses an existing row: the Id must match exactly one message, otherwise ReadSms gives
		/// null and the first assignment throws a NullReferenceException. The new recipient, text,
		/// Outbox folder, ToSend state and read flag are then written back through UpdateSms.
		/// </summary>
		internal static void PrepareSmsToSend(Guid id, string to, string message)
		{
			Sms foundSms = ReadSms(id);
			foundSms.FromTo = to;
			foundSms.Message = message;
			foundSms.Folder = SmsFolder.Outbox.ToString();
			foundSms.State = SmsState.ToSend;
			foundSms.IsRead = true;
			foundSms.TimeModified = DateTime.Now;
			UpdateSms(foundSms);
		}
		/// <summary>
		/// Permanently removes every message whose folder is Deleted, with no row-count check.
		/// </summary>
		internal static void ClearDeletedFolder()
		{
			command = new OleDbCommand();
			command.Connection = connection;
			command.CommandText = "DELETE FROM SmsList WHERE (Folder = 'Deleted');";
			Logger.Log(TraceLevel.Verbose, "ClearDeletedFolder:" + command.CommandText);
			command.ExecuteNonQuery();
		}
		#endregion

		#region SmsState Methods
		/// <summary>
		/// Changes only State and Info for one message; Info is passed as a parameter, so a null
		/// value is stored as NULL.
		/// </summary>
		internal static void UpdateSmsState(Guid id, SmsState newState, string info)
		{
			command = new OleDbCommand();
			command.Connection = connection;
			command.CommandText = "UPDATE SmsList SET [State] = " + Utilities.Q(newState.ToString())
				+ ", Info = ? WHERE (Id = " + Utilities.MKguid(id) + ");";
			AddTextParameter(command, info);
			Logger.Log(TraceLevel.Verbose, "UpdateSmsState:" + command.CommandText);
			int rows = command.ExecuteNonQuery();
			if (rows != 1)
			{
				Logger.Log(TraceLevel.Warning, "UpdateSmsState Rows=" + rows);
			}
		}
		/// <summary>
		/// Moves every message in the given state back to None and logs how many rows changed.
		/// </summary>
		internal static void ResetSmsState(SmsState oldState)
		{
			command = new OleDbCommand();
			command.Connection = connection;
			command.CommandText = "UPDATE SmsList SET [State] = " + Utilities.Q(SmsState.None.ToString())
				+ " WHERE (State = " + Utilities.Q(oldState.ToString()) + ");";
			int nb = command.ExecuteNonQuery();
			Logger.Log(TraceLevel.Verbose, "ResetSmsState:" + oldState + "; Nb=" + nb);
		}

		/// <summary>
		/// Returns messages stuck in New, Sending, ReplyTo, View or SaveContact to None. ToSend and
		/// the two SendCompleted states keep their value.
		/// </summary>
		internal static void ResetServerSmsState()
		{
			command = new OleDbCommand();
			command.Connection = connection;
			command.CommandText = "UPDATE SmsList SET [State] = " + Utilities.Q(SmsState.None.ToString())
				+ " WHERE ([State] IN ('New','Sending','ReplyTo','View','SaveContact'));";
			int nb = command.ExecuteNonQuery();
			Logger.Log(TraceLevel.Info, "SmsContactManager ResetServerSmsState: Nb=" + nb);
		}
		/// <summary>
		/// Sets State to None on every row of SmsList regardless of its current value.
		/// </summary>
		internal static void ResetSmsState()
		{
			command = new OleDbCommand();
			command.Connection = connection;
			command.CommandText = "UPDATE SmsList SET [State] = " + Utilities.Q(SmsState.None.ToString())
				+ ";";
			int nb = command.ExecuteNonQuery();
			Logger.Log(TraceLevel.Verbose, "ResetSmsState(): Nb=" + nb);
		}
		#endregion

		#region Folder Methods
		/// <summary>
		/// Renames a folder by rewriting the folder value of all its messages; a folder that holds
		/// no messages changes nothing and raises no error.
		/// </summary>
		internal static void UpdateFolder(string oldFolderName, string newFolderName)
		{
			command = new OleDbCommand();
			command.Connection = connection;
			command.CommandText = "UPDATE SmsList SET Folder = " + Utilities.QA(newFolderName)
				+ " WHERE (Folder = " + Utilities.QA(oldFolderName) + ");";
			command.ExecuteNonQuery();
		}
		/// <summary>
		/// Counts messages whose Folder equals the name exactly, read or not.
		/// </summary>
		internal static int GetNumberOfSMSes(string folderName)
		{
			command = new OleDbCommand();
			command.Connection = connection;
			command.CommandText = "SELECT COUNT(*) FROM SmsList WHERE (Folder = " + Utilities.QA(folderName) + ");";
			int nb = (int)command.ExecuteScalar();
			Logger.Log(TraceLevel.Verbose, "GetNumberOfSMSes: Folder=" + folderName + "; Nb=" + nb);
			return nb;
		}
		/// <summary>
		/// Same count as GetNumberOfSMSes but limited to messages whose IsRead is false.
		/// </summary>
		internal static int GetNumberOfUnreadSMSes(string folderName)
		{
			command = new OleDbCommand();
			command.Connection = connection;
			command.CommandText = "SELECT COUNT(*) FROM SmsList WHERE (Folder = " + Utilities.QA(folderName) + " AND IsRead = false);";
			return (int)command.ExecuteScalar();
		}
		/// <summary>
		/// Builds a header line with the folder name, then one line per message, newest first,
		/// holding Id, both timestamps, FromTo, folder, text, read flag, state, Info and ReplyTo.
		/// </summary>
		internal static string SMSesToString(string folderName)
		{
			StringBuilder dest = new StringBuilder(2000);
			dest.Append("=================== ").AppendLine(folderName);
			string cmdText = @"SELECT Id, FromTo, Message, TimeCreated, Folder, IsRead, TimeModified, [State], Info, ReplyTo "
				+ "FROM SmsList WHERE Folder =" + Utilities.QA(folderName) + @" ORDER BY TimeCreated DESC";

			OleDbCommand myCommand = new OleDbCommand(cmdText, connection);
			OleDbDataReader dataReader = myCommand.ExecuteReader();
			while (dataReader.Read())
			{
				dest.Append(dataReader.GetGuid(0)).Append(": ");
				dest.Append(GetDateTime(dataReader, 3)).Append(" ");
				dest.Append(GetDateTime(dataReader, 6)).Append(" ");
				dest.Append(dataReader.GetString(1)).Append(" ");
				dest.Append(dataReader.GetString(4)).Append(" ");
				dest.Append(dataReader.GetString(2)).Append(" ");
				dest.Append(dataReader.GetBoolean(5)).Append(" ");
				dest.Append(dataReader.GetString(7)).Append(" ");
				dest.Append(dataReader.GetString(8)).Append(" ");
				dest.AppendLine(dataReader.GetString(9));
			}
			dataReader.Close();
			myCommand.Dispose();
			return dest.ToString();
		}

		/// <summary>
		/// Fills the table from CreateTable so the grid gets typed columns. FromTo shows contact
		/// names instead of phone numbers, and the message text is passed through
		/// Tools.IgnoreWhiteSpaces.
		/// </summary>
		internal static DataTable ReadAllSMSes(string folderName)
		{
			string cmdText = "SELECT FromTo, Message, TimeCreated, Id, IsRead FROM SmsList "
				+ " WHERE Folder =" + Utilities.QA(folderName)
				+ " ORDER BY TimeCreated DESC";
			DataTable dataTable = CreateTable();
			OleDbCommand myCommand = new OleDbCommand(cmdText, connection);
			OleDbDataReader dataReader = myCommand.ExecuteReader();
			while (dataReader.Read())
			{
				DataRow row = dataTable.NewRow();
				row["FromTo"] = ReplacePhoneWithName(dataReader.GetString(0));
				row["Message"] = Tools.IgnoreWhiteSpaces(dataReader.GetString(1));
				row["TimeCreated"] = GetDateTime(dataReader, 2);
				row["Id"] = dataReader.GetGuid(3);
				row["IsRead"] = dataReader.GetBoolean(4);
				// Id is the table's primary key, so a second row with the same Id makes Rows.Add
				// throw a ConstraintException.
				dataTable.Rows.Add(row);
			}
			dataReader.Close();
			myCommand.Dispose();
			Logger.Log(TraceLevel.Verbose, "ReadAllSMSes: Folder=" + folderName + "; Nb=" + dataTable.Rows.Count);
			return dataTable;
		}
		/// <summary>
		/// Defines five columns: FromTo, Message, TimeCreated, Id and IsRead. Id is read-only,
		/// unique and the primary key, which lets callers find a row by the message's Guid.
		/// </summary>
		private static DataTable CreateTable()
		{
			DataTable dataTable = new DataTable("SmsList");
			DataColumn dataColumn = new DataColumn("FromTo", Type.GetType("System.String"));
			dataColumn.ReadOnly = false;
			dataColumn.Unique = false;
			dataTable.Columns.Add(dataColumn);

			dataColumn = new DataColumn("Message", Type.GetType("System.String"));
			dataColumn.ReadOnly = false;
			dataColumn.Unique = false;
			dataTable.Columns.Add(dataColumn);

			dataColumn = new DataColumn("TimeCreated", Type.GetType("System.DateTime"));
			dataColumn.ReadOnly = false;
			dataColumn.Unique = false;
			dataTable.Columns.Add(dataColumn);

			dataColumn = new DataColumn();
			dataColumn.DataType = Type.GetType("System.Guid");
			dataColumn.ColumnName = "Id";
			dataColumn.ReadOnly = true;
			dataColumn.Unique = true;
			dataTable.Columns.Add(dataColumn);

			dataColumn = new DataColumn();
			dataColumn.DataType = Type.GetType("System.Boolean");
			dataColumn.ColumnName = "IsRead";
			dataColumn.ReadOnly = false;
			dataColumn.Unique = false;
			dataTable.Columns.Add(dataColumn);

			dataTable.PrimaryKey = new DataColumn[] { dataTable.Columns["Id"] };
			return dataTable;
		}

		/// <summary>
		/// Returns an empty list, logging the caller's name, when no connection was ever opened; it
		/// does not check whether the connection is still open. Otherwise it fills a DataTable and
		/// maps each row to an Sms. Any failure while filling or mapping is logged with the folder
		/// name and rethrown, and the table, adapter and command are disposed either way.
		/// </summary>
		internal static List<Sms> FolderList(string folderName)
		{
			List<Sms> result = new List<Sms>();
			if (connection == null)
			{
				Logger.Log(TraceLevel.Error, string.Format
					("FolderList: Caller={0} Folder={1} Connection not yet opened", StackHandler.GetCaller(), folderName));
				return result;
			}
			string cmdText = "SELECT FromTo, Message, TimeCreated, Id, [State], Info, TimeModified, IsRead, ReplyTo "
				+ "FROM SmsList "
				+ " WHERE Folder =" + Utilities.QA(folderName)
				+ " ORDER BY TimeCreated DESC";
			OleDbCommand myCommand = new OleDbCommand(cmdText, connection);
			OleDbDataAdapter adapter = new OleDbDataAdapter(myCommand);
			DataTable dataTable = new DataTable("SmsList");
			try
			{
				adapter.Fill(dataTable);
				foreach (DataRow row in dataTable.Rows)
				{
					// Columns are read by position, so the order of the SELECT list above must not
					// change; a NULL FromTo or Message would fail these casts.
					string fromTo = (string)row[0];
					string message = (string)row[1];
					// The timestamps arrive as text and are converted here, the same way
					// GetDateTime converts them for data readers.
					DateTime tempTimeCreated = Utilities.GetLocalizedDateTime((string)row[2]);
					Guid id = (Guid)row[3];
					string tempState = (string)row[4];
					SmsState state = (SmsState)Enum.Parse(typeof(SmsState), tempState, false);

					string info = row.IsNull(5) ? String.Empty : (string)row[5];
					DateTime tempModified = Utilities.GetLocalizedDateTime((string)row[6]);
					bool isRead = (bool)row[7];
					string replyTo = row.IsNull(8) ? String.Empty : (string)row[8];
					Sms sms = new Sms(id, fromTo, message, tempTimeCreated);
					sms.Folder = folderName;
					sms.Info = info;
					sms.IsRead = isRead;
					sms.State = state;
					sms.TimeModified = tempModified;
					sms.ReplyTo = replyTo;

					result.Add(sms);
				}
			}
			catch (Exception ex)
			{
				Logger.Log(TraceLevel.Error, ex, "FolderList: Folder=" + folderName);
				throw;
			}
			finally
			{
				dataTable.Dispose();
				adapter.Dispose();
				myCommand.Dispose();
			}
			return result;
		}

		/// <summary>
		/// Maps each non-empty number in a ';'-separated list to a name through GetNameOfPhone and
		/// joins the results with ';'. For example "111;;222;" splits into "111", "", "222" and "";
		/// the empty parts are skipped and the result is the two names joined by one ';'. The exact
		/// text *unknown-contact* gives an empty string.
		/// </summary>
		private static string ReplacePhoneWithName(string s)
		{	// input is a ';'-separated list of phone numbers
			string result;

			if (s == "*unknown-contact*")
			{
				return string.Empty;
			}
			string[] parts = s.Split(';');
			result = string.Empty;
			foreach (string phone in parts)
			{
				if (phone.Length > 0)
				{
					result += GetNameOfPhone(phone) + ';';
				}
			}
			// Each name was appended with a ';', so the last character is always one of those
			// separators whenever anything was added.
			if (result.Length > 0)
				result = result.Substring(0, result.Length - 1);	// remove trailing ';'
			return result;
		}
		/// <summary>
		/// Matches the stored Phone against the number as given and against its national and
		/// international forms, built from the SMSC prefixes in OpcoSettings. Only the first
		/// matching row is used. With no match the number itself is returned; a match with a NULL
		/// DisplayName returns an empty string.
		/// </summary>
		internal static string GetNameOfPhone(string phone)
		{
			string cmdText = "SELECT Id, DisplayName, DisplayPhone FROM ContactList WHERE Phone = " + Utilities.QA(phone)
				+ " OR Phone = " + Utilities.QA(Tools.GetNationalPhoneNumber(phone,
				OpcoSettings.Profile.OpcoData.SmscPhonePrefix,
				OpcoSettings.Profile.OpcoData.SmscTrunkPrefix))
				+ " OR Phone = " + Utilities.QA(Tools.GetInternationalPhoneNumber(phone,
				OpcoSettings.Profile.OpcoData.SmscPhonePrefix,
				OpcoSettings.Profile.OpcoData.SmscTrunkPrefix));
			string displayName = phone;
			OleDbCommand myCommand = new OleDbCommand(cmdText, connection);
			OleDbDataReader dataReader = myCommand.ExecuteReader();
			while (dataReader.Read())
			{
				if (!dataReader.IsDBNull(1))
				{
					displayName = dataReader.GetString(1);
				}
				else
				{
					displayName = String.Empty;
				}
				// Stops after the first row, so the contact's name comes from whichever match the
				// reader returns first.
				break;
			}
			dataReader.Close();
			myCommand.Dispose();
			return displayName;
		}
		#endregion

		#region PersonalFolders Methods
		/// <summary>
		/// Inserts the name as given and does not check for an existing folder of the same name;
		/// PersonalFolderExist is the check for that.
		/// </summary>
		internal static void InsertPersonalFolder(string folderName)
		{
			command = new OleDbCommand();
			command.Connection = connection;
			command.CommandText = "INSERT INTO PersonalFolders (FolderName) VALUES (" + Utilities.QA(folderName) + ");";
			command.ExecuteNonQuery();
		}
		/// <summary>
		/// Removes the folder entry only; messages whose Folder holds this name stay in SmsList.
		/// </summary>
		internal static void DeletePersonalFolder(string folderName)
		{
			command = new OleDbCommand();
			command.Connection = connection;
			command.CommandText = "DELETE FROM PersonalFolders WHERE (FolderName = " + Utilities.QA(folderName) + ");";
			Logger.Log(TraceLevel.Verbose, "DeletePersonalFolder:" + command.CommandText);
			int rows = command.ExecuteNonQuery();
			if (rows != 1)
			{
				Logger.Log(TraceLevel.Warning, "DeletePersonalFolder Rows=" + rows);
			}
		}
		internal static int GetNumberOfPersonalFolders()
		{
			command = new OleDbCommand();
			command.Connection = connection;
			command.CommandText = "SELECT COUNT(*) FROM PersonalFolders ;";
			return (int)command.ExecuteScalar();
		}
		/// <summary>
		/// True as soon as one row matches; reading stops at the first row, so duplicates do not
		/// change the answer.
		/// </summary>
		internal static bool PersonalFolderExist(string folderName)
		{
			string cmdText = "SELECT FolderName FROM PersonalFolders WHERE (FolderName = " + Utilities.QA(folderName) + ");";
			bool result = false;
			OleDbCommand myCommand = new OleDbCommand(cmdText, connection);
			OleDbDataReader dataReader = myCommand.ExecuteReader();
			while (dataReader.Read())
			{
				result = true;
				break;
			}
			dataReader.Close();
			myCommand.Dispose();
			return result;
		}
		/// <summary>
		/// The array is sized from a separate count query, so the read loop relies on the row count
		/// not changing between the two queries; otherwise the array and the rows read disagree.
		/// </summary>
		internal static string[] GetPersonalFolders()
		{
			int antall = GetNumberOfPersonalFolders();
			string[] result = new string[antall];
			string cmdText = "SELECT FolderName FROM PersonalFolders ORDER BY FolderName;";
			OleDbCommand myCommand = new OleDbCommand(cmdText, connection);
			OleDbDataReader dataReader = myCommand.ExecuteReader();
			antall = 0;
			while (dataReader.Read())
			{
				result[antall] = dataReader.GetString(0);
				antall++;
			}
			dataReader.Close();
			myCommand.Dispose();
			Logger.Log(TraceLevel.Verbose, "GetPersonalFolders: Nb=" + antall);
			return result;
		}
		#endregion

		/// <summary>
		/// Each call appends one positional '?' parameter, so calls must come in the same order as
		/// the placeholders in the SQL text. A null string is sent as DBNull.Value and stored as
		/// NULL.
		/// </summary>
		private static void AddTextParameter(OleDbCommand cmd, string value)
		{
			cmd.Parameters.AddWithValue("?", (object)value ?? DBNull.Value);
		}

		/// <summary>
		/// Timestamps are stored as text; this reads the column as a string and converts it with
		/// Utilities.GetLocalizedDateTime. Any failure, a NULL column or unparsable text alike, is
		/// logged and turns into the current local time rather than an exception.
		/// </summary>
		private static DateTime GetDateTime(OleDbDataReader dataReader, int index)
		{
			try
			{
				string s = dataReader.GetString(index);
				return Utilities.GetLocalizedDateTime(s);
			}
			catch (Exception ex)
			{
				Logger.Log(TraceLevel.Error, ex, "GetDateTime");
			}
			return DateTime.Now;
		}
		#endregion

		#region SQL
		#region Constants
		/// <summary>
		/// Used by BuildConnectionString as the Jet OLEDB:Database Locking Mode setting.
		/// </summary>
		private const short DB_LOCKING_MODE_PESSIMISTIC = 1;

		/// <summary>
		/// Used by BuildConnectionString as the Jet OLEDB:Engine Type setting.
		/// </summary>
		private const short DB_ENGINE_OLEDB_ENGINE_TYPE_JET_5X = 5;

		/// <summary>
		/// Assigned to OleDbServices in BuildConnectionString; the fallback string in
		/// OpenConnection does not set it.
		/// </summary>
		private const short DB_ENUM_OLE_DB_SERVICE_DISABLE_CURSORENGINE = 0;
		#endregion
		#endregion
	}
}
