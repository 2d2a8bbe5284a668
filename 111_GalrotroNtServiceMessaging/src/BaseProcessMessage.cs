/*
 * Defines the text format for messages an external process sends to the service, and converts
 * between message objects and that text. Each subclass turns its own fields into parameter text
 * through ExportValue and reads it back through ImportValue. The private Export puts a type header
 * and a colon in front of that text, and the public exports join the results with semicolons
 * behind a decimal process id. The static Import splits such text, picks a subclass by its header
 * and lets it parse the rest. EscapeString and UnescapeString let subclasses carry free text as
 * percent plus two hex digits, so raw semicolons and colons only ever act as separators.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Galrotro.NtServiceMessaging {
	/// <summary>
	/// Base class for NtServiceMessaging module messages sent from an external process
	/// to a PC Connect NT service.
	/// </summary>
	public abstract class BaseProcessMessage {
		// Special characters that limit how message info may be composed.
		const char percent = '%';
		/// <summary>
		/// The semicolon separates the process id from the first message and each message from the
		/// next; the colon below separates a header from its parameters, so neither may appear raw
		/// inside parameters.
		/// </summary>
		const char semicolon = ';';
		const char colon = ':';

		// Header text of all message formats supported.
		const string generalNotificationHeader   = "GPN";
		/// <summary>
		/// Headers are matched exactly, and case-sensitively, by the switch in Import and are
		/// chosen by runtime type in the private Export, so a new message class needs an entry in
		/// both places.
		/// </summary>
		const string deviceManagerCommandHeader   = "DMPC";
		const string conflictManagerCommandHeader = "CMPC";
		const string routingManagerCommandHeader  = "RMPC";

		/// <summary>
		/// Method that receives a message and exports its contents using the module's
		/// set of rules.
		/// </summary>
		/// <param name="exported">
		/// Message exported after having being processed using the module's rules.
		/// </param>
		/// <returns>
		/// True if method succeeds. False otherwise.
		/// </returns>
		protected abstract bool ExportValue(out string exported);

		/// <summary>
		/// Method that receives a message exported using the module's rules and imports
		/// its contents.
		/// </summary>
		/// <param name="imported">
		/// Message exported using the module's rules and to be imported into a message.
		/// </param>
		/// <returns>
		/// True if method succeeds. False otherwise.
		/// </returns>
		protected abstract bool ImportValue(string imported);

		/// <summary>
		/// Method that receives a list of messages, and exports them to a unique string
		/// using the module's rules.
		/// </summary>
		/// <param name="processId">
		/// Process identifier of the process that queues this messages.
		/// </param>
		/// <param name="messages">
		/// List of messages to export into a single string according to the module's rules.
		/// </param>
		/// <param name="exported">
		/// Exported string that contains formatted information about the messages.
		/// </param>
		/// <returns>
		/// True if method succeeds. False otherwise.
		/// </returns>
		public static bool Export(uint processId,
			List<BaseProcessMessage> messages,
			out string exported) {
			// exported stays null on every false return, including for a null or empty list.
			exported = null;
			if ((messages == null) ||
				(messages.Count < 1)) {
				return false;
			}

			// Export messages.
			bool first = true;
			bool returnValue = false;
			string value;
			bool success;
			// Each message goes through the private Export, which adds its header; a message that
			// fails to export is left out without notice and the rest still go in.
			foreach (BaseProcessMessage message in messages) {
				success = message.Export(out value);
				if (success) {
					// Prepare to return valid data.
					returnValue = true;
					if (first) {
						// The process id is written once, in front of the first message that
						// succeeds. Example: id 42 with messages giving GPN:a and RMPC:b yields
						// 42;GPN:a;RMPC:b.
						exported = String.Format("{0}{1}{2}",
							processId,
							semicolon,
							value);
						first = false;
					}
					else {
						// Each later message is appended after another semicolon, and each append
						// formats a new copy of the whole string.
						exported = String.Format("{0}{1}{2}",
							exported,
							semicolon,
							value);
					}
				}
			}
			// True if at least one message exported; false only if every one failed.
			return returnValue;
		}

		/// <summary>
		/// Method that receives a string already exported using the module's rules
		/// and imports its contents to re-create a list of messages that conform
		/// to the convention specified.
		/// </summary>
		/// <param name="imported">
		/// String with formatted message(s) information to be imported and used to
		/// create one or more message objects.
		/// </param>
		/// <param name="processId">
		/// Extracted process identifier of the process that queues this messages
		/// indicated in the imported string.
		/// </param>
		/// <param name="messages">
		/// List of imported messages.
		/// </param>
		/// <returns>
		/// True if method succeeds. False otherwise.
		/// </returns>
		public static bool Import(string imported,
			out uint processId,
			out List<BaseProcessMessage> messages) {
			// Both outputs keep these values on every false return; processId is set only once a
			// message has been imported.
			processId = 0;
			messages = null;
			if (imported == null) {
				return false;
			}

			// Divide the imported string into formatted messages,
			// which are delimited by semicolon characters.
			string[] formattedMessages = imported.Split(semicolon);

			// Divide the information about the process into the string
			// and message information.
			int formattedMessagesLength = formattedMessages.Length;
			// At least one segment must follow the process id, so input with no semicolon is
			// rejected. A trailing semicolon gives an empty last segment, which is later skipped
			// because it has no colon.
			if (formattedMessagesLength < 2) {
				return false;
			}
			string processIdString = formattedMessages[0];
			uint parsedProcessId;
			// The leading segment must be an unsigned 32-bit decimal; a negative, non-numeric or
			// too large value fails the whole import.
			bool success = UInt32.TryParse(processIdString, out parsedProcessId);
			if (!success) {
				return false;
			}

			// Iterate to divide each formatted message into
			// the pair type and parameters.
			bool first = true;
			bool returnValue = false;
			BaseProcessMessage messageObject;

			string[] messageTypeAndParameters;
			string messageType;
			string parameters;
			// Segments start at index 1 because index 0 holds the process id.
			for (int i = 1; i < formattedMessagesLength; i++) {
				// Use the second delimiter character to divide the header from
				// the message parameters.
				messageTypeAndParameters = formattedMessages[i].Split(colon);
				// Exactly one colon is required. Parameters escape their colons, so a second raw
				// colon marks a malformed segment, and that segment is skipped rather than failing
				// the whole import.
				if (messageTypeAndParameters.Length == 2) {
					// Determine which header is used to identify the message type.
					messageType = messageTypeAndParameters[0];
					// Each known header creates a blank instance of its subclass, built with
					// Unknown type (and null data for the commands), for ImportValue to fill; an
					// unknown header moves on to the next segment.
					switch (messageType) {
						case generalNotificationHeader:
							messageObject = new GeneralProcessNotification(
								GeneralProcessNotification.NotificationType.Unknown);
							break;
						case deviceManagerCommandHeader:
							messageObject = new DeviceManagerProcessCommand(
								DeviceManagerProcessCommand.CommandType.Unknown, null);
							break;
						case conflictManagerCommandHeader:
							messageObject = new ConflictManagerProcessCommand(
								ConflictManagerProcessCommand.CommandType.Unknown, null);
							break;
						case routingManagerCommandHeader:
							messageObject = new RoutingManagerProcessCommand(
								RoutingManagerProcessCommand.CommandType.Unknown);
							break;
						default:
							continue;
					}

					// Message object class created. Get to the message parameters
					// and import them according to the rules defined.
					parameters = messageTypeAndParameters[1];
					// The subclass parses the parameter text in place; a segment that fails is
					// dropped, so one bad message does not stop the others from being returned.
					success = messageObject.ImportValue(parameters);
					if (success) {
						// Succeeded to import message contents. Add it to the imported list.
						returnValue = true;
						// The list and the process id are set only at the first success, so
						// messages is null, never empty, when nothing was imported. Example:
						// 7;GPN:x;ZZZ:y returns a single message if GPN accepts x, because ZZZ is
						// not a known header.
						if (first) {
							processId = parsedProcessId;
							messages = new List<BaseProcessMessage>();
							first = false;
						}
						messages.Add(messageObject);
					}
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Method that exports a message into a text string according to
		/// the preset rules, preceded by the process identifier.
		/// </summary>
		/// <remarks>
		/// This is basically a multiplexer method which determines which change
		/// type the message is, and applies the rules corresponding to that change.
		/// After exporting the message contents, it adds the specifier prefix
		/// plus the mandatory separator between the specifier and the remaining
		/// message contents.
		/// </remarks>
		/// <param name="processId">
		/// Process identifier of the process that queues this messages.
		/// </param>
		/// <param name="exported">
		/// The exported message with the module's sweeteners used to
		/// facilitate parsing.
		/// </param>
		/// <returns>
		/// True if method succeeds (non-null string returned). False otherwise.
		/// </returns>
		public bool Export(uint processId, out string exported) {
			// Produces the same layout as the list export does for a one-item list: process id,
			// semicolon, header, colon and parameters.
			exported = null;
			string parameters;
			bool success = Export(out parameters);
			if (!success) {
				return false;
			}
			exported = String.Format("{0}{1}{2}", processId, semicolon, parameters);
			return true;
		}

		/// <summary>
		/// Escapes a string's sweetener characters (automatically protects also
		/// percent character) using module rules.
		/// </summary>
		/// <remarks>
		/// The sweetener characters are "%", ";", ":" and the extra separator.
		/// Percent character is also protected automatically by this method.
		/// </remarks>
		/// <param name="original">
		/// Original string contents.
		/// </param>
		/// <param name="extraSeparator">
		/// Extra separator character to the defaults, which are percent, semicolon,
		/// and colon.
		/// </param>
		/// <returns>
		/// Escaped string using module rules.
		/// </returns>
		protected static string EscapeString(string original, char extraSeparator) {
			// Each escape is a percent followed by the character code as two lowercase hex digits:
			// percent becomes %25, semicolon %3b and colon %3a, and a comma given as
			// extraSeparator becomes %2c.
			string percentSeparator     = String.Format("{0}{1}", percent, ((byte)percent).ToString("x2"));
			string semicolonSeparator   = String.Format("{0}{1}", percent, ((byte)semicolon).ToString("x2"));
			string colonSeparator       = String.Format("{0}{1}", percent, ((byte)colon).ToString("x2"));
			string extraSeparatorString = String.Format("{0}{1}", percent, ((byte)extraSeparator).ToString("x2"));
			// original must not be null, because its Length is read at once.
			StringBuilder builder = new StringBuilder(original.Length);
			char character;
			foreach (char currentChar in original) {
				character = currentChar;
				// Percent is escaped first, so a literal percent in the text can never be taken
				// for the start of an escape on decode. Example: 50%;x becomes 50%25%3bx.
				if (character == percent) {
					builder.Append(percentSeparator);
				}
				else if (character == semicolon) {
					builder.Append(semicolonSeparator);
				}
				else if (character == colon) {
					builder.Append(colonSeparator);
				}
				else if (character == extraSeparator) {
					builder.Append(extraSeparatorString);
				}
				else {
					builder.Append(character);
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Unescapes a string to obtain the original string's contents.
		/// </summary>
		/// <param name="escaped">
		/// The string that has been escaped using module rules.
		/// </param>
		/// <param name="original">
		/// The resulting string once the one escaped has been unescaped.
		/// </param>
		/// <returns>
		/// True if method succeeds. False otherwise.
		/// </returns>
		protected static bool UnescapeString(string escaped, out string original) {
			// escaped must not be null; original stays null on every false return.
			original = null;
			int length = escaped.Length;
			StringBuilder builder = new StringBuilder(length);
			// specialCharCount is 0 outside an escape, 1 right after a percent and 2 after the
			// first hex digit; specialCode collects the digits.
			byte specialCharCount = 0;
			byte specialCode = 0;
			byte codeValue;
			char character;
			foreach (char currentChar in escaped) {
				character = currentChar;

				// Determine if current character is part of a special
				// separator character and handle it if needed.
				if (specialCharCount > 0) {
					// Determine character's value.
					if ((character >= '0') &&
						(character <= '9')) {
						codeValue = (byte)(character - '0');
					}
					else if ((character >= 'a') &&
						(character <= 'f')) {
						codeValue = (byte)(character - 'a' + 10);
					}
					else if ((character >= 'A') &&
						(character <= 'F')) {
						codeValue = (byte)(character - 'A' + 10);
					}
					else {
						// Any character other than a hex digit after a percent fails the whole
						// string. Upper- and lowercase digits are both accepted, so %3B and %3b
						// decode alike.
						return false;
					}

					// Increment the character count hexadecimal processed.
					specialCharCount++;

					// Form the separator character desired and continue
					// processing the escaped message.
					specialCode <<= 4;
					// Two digits shifted in form one byte. Example: %3b gives 3, then 3<<4 | 11 =
					// 59, the semicolon.
					specialCode |= codeValue;
					// The count reaches 3 after the second digit, which closes the escape and
					// appends the decoded character.
					if (specialCharCount > 2) {
						specialCharCount = 0;
						builder.Append((char)specialCode);
						specialCode = 0;
					}
				}
				else if (character != percent) {
					builder.Append(character);
				}
				else {
					// A percent opens an escape and is not copied itself.
					specialCharCount = 1;
				}
			}

			// Determine if there was a special character not entered in the right
			// way when being escaped.
			if (specialCharCount > 0) {
				// A percent or a single hex digit at the very end, as in abc% or abc%3, leaves an
				// escape open and rejects the string.
				return false;
			}
			original = builder.ToString();
			return true;
		}

		/// <summary>
		/// Method that exports a message into a text string according to
		/// the preset rules.
		/// </summary>
		/// <remarks>
		/// This is basically a multiplexer method which determines which change
		/// type the message is, and applies the rules corresponding to that change.
		/// After exporting the message contents, it adds the specifier prefix
		/// plus the mandatory separator between the specifier and the remaining
		/// message contents.
		/// </remarks>
		/// <param name="exported">
		/// The exported message with the module's sweeteners used to
		/// facilitate parsing.
		/// </param>
		/// <returns>
		/// True if method succeeds (non-null string returned). False otherwise.
		/// </returns>
		private bool Export(out string exported) {
			// The subclass parameters are produced first; a header is chosen only if that
			// succeeds.
			exported = null;
			string parameters;
			bool success = ExportValue(out parameters);
			if (!success) {
				return false;
			}

			// Determine message type and hence header to use.
			string header;
			// The header follows the runtime type of this object; any other subclass of this base
			// cannot be exported and returns false.
			if (this is GeneralProcessNotification) {
				header = generalNotificationHeader;
			}
			else if (this is DeviceManagerProcessCommand) {
				header = deviceManagerCommandHeader;
			}
			else if (this is ConflictManagerProcessCommand) {
				header = conflictManagerCommandHeader;
			}
			else if (this is RoutingManagerProcessCommand) {
				header = routingManagerCommandHeader;
			}
			else {
				return false;
			}

			// Add message header using needed convention.
			exported = String.Format("{0}{1}{2}",
				header,
				colon,
				parameters);
			return true;
		}
	}
}
