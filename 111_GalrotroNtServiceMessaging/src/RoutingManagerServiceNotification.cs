/*
 * Encodes routing-manager notifications as a two-letter code, with optional escaped information
 * text after a comma, and parses it back. ExportValue and ImportValue keep the same pairing,
 * decided by the code: Performed carries no information, and NotPerformed must carry it.
 */
using System;

namespace Galrotro.NtServiceMessaging {
	/// <summary>
	/// Class that is used to inform about Routing Manager notifications received by
	/// an external process.
	/// </summary>
	public class RoutingManagerServiceNotification : BaseServiceMessage {
		// Character that separates sub-component entries in the exported message format.
		const char comma = ',';

		// Message type information used when exporting and importing notifications.
		const string performed    = "YP";
		const string notPerformed = "NP";

		// Description of the Routing Manager action performed or not.
		private string information;
		
		/// <summary>
		/// Class constructor.
		/// </summary>
		/// <param name="notificationType">
		/// Initial notification type represented by this instance.
		/// </param>
		/// <param name="information">
		/// Initial description of the Routing Manager action performed or not.
		/// </param>
		public RoutingManagerServiceNotification(NotificationType notificationType,
			string information) {
			// Values are stored unchecked; the pairing of type and information is enforced only on
			// export and import.
			this.Type = notificationType;
			this.information = information;
		}

		/// <summary>
		/// List of possible notification types to inform the occurrence of an event.
		/// </summary>
		public enum NotificationType {
			/// <summary>
			/// Unknown notification.
			/// </summary>
			Unknown = 0,

			/// <summary>
			/// Indicates that a Routing Manager action was performed.
			/// </summary>
			Performed = 1,

			/// <summary>
			/// Indicates that a Routing Manager action was not performed.
			/// </summary>
			NotPerformed = 2,
		}

		/// <summary>
		/// Property which represents the type of notification sent to by
		/// the NT Service.
		/// </summary>
		public NotificationType Type { get; private set; }

		/// <summary>
		/// Gets the description of the Routing Manager action.
		/// </summary>
		public string Information {
			get { return this.information; }
		}

		#region Implementation of abstract base class.
		/// <summary>
		/// Method that receives a message and exports its contents using module rules.
		/// </summary>
		/// <param name="exported">
		/// Message exported after having being processed using module rules.
		/// </param>
		/// <returns>
		/// True if method succeeds. False otherwise.
		/// </returns>
		protected override bool ExportValue(out string exported) {
			// Only null counts as missing; an empty string counts as present and exports as NP
			// followed by a comma.
			bool informationPresent = (this.information != null);
			bool missingInformationOK = true;

			// Determine notification type to use.
			switch (this.Type) {
				case NotificationType.Performed:
					missingInformationOK = false;
					exported      = performed;
					break;
				case NotificationType.NotPerformed:
					exported      = notPerformed;
					break;
				default:
					exported = null;
					return false;
			}
			// missingInformationOK is cleared for Performed, so the check fails when Performed has
			// information or NotPerformed has none. Example: Performed with null gives YP, and
			// NotPerformed with busy gives NP,busy.
			if (missingInformationOK != informationPresent) {
				exported = null;
				return false;
			}
			else if (!informationPresent) {
				return true;
			}

			// Add the information of the Routing Manager notification.
			string newParameter = EscapeString(this.information, comma);
			// The text is escaped with comma as the extra separator, so no raw comma, colon or
			// semicolon reaches the wire; for example, a:b becomes a%3ab.
			exported = String.Format("{0}{1}{2}",
				exported,
				comma,
				newParameter);
			return true;
		}

		/// <summary>
		/// Method that receives a message exported using module rules and
		/// imports its contents.
		/// </summary>
		/// <param name="imported">
		/// Message previously exported using module rules, and to be imported 
		/// into a message object.
		/// </param>
		/// <returns>
		/// True if method succeeds. False otherwise.
		/// </returns>
		protected override bool ImportValue(string imported) {
			// information is cleared first, so a failed import leaves no old text behind.
			this.information = null;

			// Divide the received message into its sub-components.
			string[] subComponents = imported.Split(comma);
			int newLength = subComponents.Length;
			// One part means a code alone and two mean code and text; a second raw comma fails.
			if ((newLength != 1) &&
				(newLength != 2)) {
				this.Type = NotificationType.Unknown;
				return false;
			}
			bool informationPresent = (newLength == 2);
			bool missingInformationOK = true;

			// Determine the type of notification received.
			switch (subComponents[0]) {
				case performed:
					this.Type    = NotificationType.Performed;
					missingInformationOK = false;
					break;
				case notPerformed:
					this.Type    = NotificationType.NotPerformed;
					break;
				default:
					this.Type = NotificationType.Unknown;
					return false;
			}
			// YP must stand alone and NP must have text; otherwise Type becomes Unknown.
			if (missingInformationOK != informationPresent) {
				this.Type = NotificationType.Unknown;
				return false;
			}
			else if (!informationPresent) {
				return true;
			}

			// Unescape the information that describes the Routing Manager message.
			string escaped = subComponents[1];
			// Text that fails to unescape resets both Type and information.
			if (!UnescapeString(escaped, out this.information)) {
				this.Type = NotificationType.Unknown;
				this.information = null;
				return false;
			}
			return true;
		}
		#endregion
	}
}
