/*
 * Encodes conflict-manager notifications as a one-letter code, optionally followed by
 * comma-separated decimal conflict IDs, and parses that text back. ExportValue and ImportValue
 * apply the same pairing rule: Started and Stopped carry no IDs, while the three conflict
 * notifications need at least one. IDs are plain numbers, so no escaping is used.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.NtServiceMessaging {
	/// <summary>
	/// Message that conveys information about changes to a ConflictManager component
	/// specified conflict(s).
	/// </summary>
	public class ConflictManagerServiceNotification : BaseServiceMessage {
		// Character that separates sub-component entries in the exported message format.
		const char comma = ',';

		// Message type information used when exporting and importing notifications.
		const string started             = "S";
		/// <summary>
		/// One-letter codes that follow the CMSN header; they are matched exactly on import.
		/// </summary>
		const string stopped             = "P";
		const string conflictsDeactivated = "D";
		const string conflictsIgnored     = "I";
		const string conflictsFound       = "F";

		/// <summary>
		/// Class constructor.
		/// </summary>
		/// <param name="notificationType">
		/// Type of conflict that is being notified.
		/// </param>
		/// <param name="conflictIds">
		/// List of conflict IDs whose type changes are being notified about.
		/// </param>
		public ConflictManagerServiceNotification(NotificationType notificationType,
			List<ushort> conflictIds) {
			// The list reference is stored as given, so later changes the caller makes to that
			// list show up in the next export.
			this.Type = notificationType;
			this.Ids = conflictIds;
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
			/// ConflictManager component has been started.
			/// </summary>
			Started = 1,

			/// <summary>
			/// ConflictManager component has been stopped.
			/// </summary>
			Stopped = 2,

			/// <summary>
			/// Indicates that a conflict has been deactivated.
			/// </summary>
			ConflictsDeactivated = 3,

			/// <summary>
			/// Indicates that a conflict has been ignored.
			/// </summary>
			ConflictsIgnored = 4,

			/// <summary>
			/// Indicates that one or more conflicts have been found.
			/// </summary>
			ConflictsFound = 5,
		}

		/// <summary>
		/// Property which represents the type of notification associated to one or more
		/// conflicts.
		/// </summary>
		public NotificationType Type { get; private set; }

		/// <summary>
		/// Gets the identifier of the conflicts being notified.
		/// </summary>
		public List<ushort> Ids { get; private set; }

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
			// missingInformationOK is cleared for Started and Stopped. The check below fails when
			// it differs from idsPresent, so those two types must have no IDs and every other type
			// must have some.
			bool missingInformationOK = true;
			bool idsPresent = true;

			// Check if information needs to be present.
			if ((this.Ids == null) ||
				(this.Ids.Count < 1)) {
				// A null list and an empty list both count as no IDs.
				idsPresent = false;
			}

			// Determine the notification type to use.
			switch (this.Type) {
				case NotificationType.Started:
					missingInformationOK = false;
					exported             = started;
					break;
				case NotificationType.Stopped:
					missingInformationOK = false;
					exported             = stopped;
					break;
				case NotificationType.ConflictsDeactivated:
					exported             = conflictsDeactivated;
					break;
				case NotificationType.ConflictsIgnored:
					exported             = conflictsIgnored;
					break;
				case NotificationType.ConflictsFound:
					exported             = conflictsFound;
					break;
				default:
					exported = null;
					return false;
			}
			// Example: Started with IDs [4] fails and ConflictsFound with no IDs fails, while
			// Started with none exports just S.
			if (missingInformationOK != idsPresent) {
				exported = null;
				return false;
			}
			else if (!idsPresent) {
				return true;
			}

			// Add the conflict IDs.
			foreach (ushort id in this.Ids) {
				// Each ID is appended after a comma, so ConflictsFound with [3, 7] gives F,3,7.
				exported = String.Format("{0}{1}{2}",
					exported,
					comma,
					id);
			}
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
			// Ids is cleared first, so a failed import never leaves an old list behind.
			this.Ids = null;

			// Divide the received message into its sub-components.
			string[] subComponents = imported.Split(comma);
			int newLength = subComponents.Length;
			if (newLength < 1) {
				this.Type = NotificationType.Unknown;
				return false;
			}
			bool idsPresent = false;
			// Any comma means IDs are expected, so F, gives an empty ID that later fails to parse.
			if (newLength > 1) {
				idsPresent = true;
			}
			bool missingInformationOK = true;

			// Determine the type of notification received.
			switch (subComponents[0]) {
				case started:
					this.Type             = NotificationType.Started;
					missingInformationOK = false;
					break;
				case stopped:
					this.Type             = NotificationType.Stopped;
					missingInformationOK = false;
					break;
				case conflictsDeactivated:
					this.Type             = NotificationType.ConflictsDeactivated;
					break;
				case conflictsIgnored:
					this.Type             = NotificationType.ConflictsIgnored;
					break;
				case conflictsFound:
					this.Type             = NotificationType.ConflictsFound;
					break;
				default:
					this.Type = NotificationType.Unknown;
					return false;
			}
			if (missingInformationOK != idsPresent) {
				this.Type = NotificationType.Unknown;
				return false;
			}
			else if (!idsPresent) {
				return true;
			}

			// Parse the conflict IDs.
			this.Ids = new List<ushort>(newLength - 1);
			for (int i = 1; i < newLength; i++) {
				ushort id;
				bool success = UInt16.TryParse(subComponents[i], out id);
				if (!success) {
					this.Type = NotificationType.Unknown;
					this.Ids = null;
					return false;
				}
				this.Ids.Add(id);
			}
			return true;
		}
		#endregion
	}
}
