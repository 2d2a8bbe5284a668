/*
 * Encodes device-manager notifications as a two-letter code, a comma and one escaped text
 * parameter, and parses that text back. ExportValue always requires a parameter and escapes it
 * with the comma as extra separator. ImportValue can therefore rely on exactly one raw comma
 * between code and parameter, unescape the text and then map the code to a type.
 */
using System;

namespace Galrotro.NtServiceMessaging {
	/// <summary>
	/// Class that is used to inform about Device Manager notifications received by
	/// an external process.
	/// </summary>
	public class DeviceManagerServiceNotification : BaseServiceMessage {
		// Character that separates sub-component entries in the exported message format.
		const char comma = ',';

		// Message type information used when exporting and importing notifications.
		const string portInserted           = "YP";
		/// <summary>
		/// Codes that follow the DMSN header, matched exactly on import.
		/// </summary>
		const string portRemoved            = "NP";
		const string diskInserted           = "YD";
		const string diskRemoved            = "ND";
		const string pinUnblocked           = "PU";
		const string deviceInformationChanged = "DI";

		// Parameter of the device manager notification that could vary according
		// to the notification type.
		private string parameter;

		/// <summary>
		/// Class constructor.
		/// </summary>
		/// <param name="notificationType">
		/// Initial notification type represented by this instance.
		/// </param>
		/// <param name="parameter">
		/// Initial notification parameter.
		/// </param>
		public DeviceManagerServiceNotification(NotificationType notificationType,
			string parameter) {
			// Values are stored without checks; an instance with a null parameter or Unknown type
			// can exist but cannot be exported.
			this.Type = notificationType;
			this.parameter = parameter;
		}

		/// <summary>
		/// List of possible notification types to inform
		/// the occurrence of an event.
		/// </summary>
		public enum NotificationType {
			/// <summary>
			/// Unknown notification.
			/// </summary>
			Unknown = 0,

			/// <summary>
			/// Indicates that a MachineInterface has been inserted.
			/// </summary>
			PortInserted = 1,

			/// <summary>
			/// Indicates that a MachineInterface has been removed.
			/// </summary>
			PortRemoved = 2,

			/// <summary>
			/// Indicates that a PC Connect disk has been inserted.
			/// </summary>
			DiskInserted = 3,

			/// <summary>
			/// Indicates that a PC Connect disk has been removed.
			/// </summary>
			DiskRemoved = 4,

			/// <summary>
			/// Indicates that the device that has started operation after
			/// having its PIN unblocked.
			/// </summary>
			PinUnblocked = 5,

			/// <summary>
			/// Indicates that the device information of an inserted
			/// device has changed.
			/// </summary>
			DeviceInformationChanged = 6,
		}

		/// <summary>
		/// Property which represents the type of notification sent to by
		/// the NT Service.
		/// </summary>
		public NotificationType Type { get; private set; }

		/// <summary>
		/// Gets the notification parameter.
		/// </summary>
		public string Parameter {
			get { return this.parameter; }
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
			// A null parameter fails for every type; an empty string is accepted and exports as
			// the code followed by a lone comma.
			if (this.parameter == null) {
				exported = null;
				return false;
			}

			// Determine notification type to use.
			switch (this.Type) {
				case NotificationType.PortInserted:
					exported = portInserted;
					break;
				case NotificationType.PortRemoved:
					exported = portRemoved;
					break;
				case NotificationType.DiskInserted:
					exported = diskInserted;
					break;
				case NotificationType.DiskRemoved:
					exported = diskRemoved;
					break;
				case NotificationType.PinUnblocked:
					exported = pinUnblocked;
					break;
				case NotificationType.DeviceInformationChanged:
					exported = deviceInformationChanged;
					break;
				default:
					exported = null;
					return false;
			}

			// Add notification information.
			string newParameter = EscapeString(this.parameter, comma);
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
			// Type is reset first, so it is Unknown after any failure, and every failing path also
			// sets parameter to null.
			this.Type = NotificationType.Unknown;

			// Divide the received message into its sub-components.
			string[] subComponents = imported.Split(comma);
			// Exactly one raw comma is required; a missing parameter or an extra raw comma fails.
			if (subComponents.Length != 2) {
				this.parameter = null;
				return false;
			}

			// The second component of the message block contains the notification
			// parameter, which would be escaped. Unescape it to obtain the parameter.
			string escaped = subComponents[1];
			// The parameter is unescaped before the code is checked. A badly escaped parameter
			// therefore fails even with a valid code, and a good parameter is discarded if the
			// code is unknown.
			if (!UnescapeString(escaped, out this.parameter)) {
				this.parameter = null;
				return false;
			}

			// Determine the type of notification received.
			switch (subComponents[0]) {
				// On a match, the already unescaped parameter is kept and only Type is set.
				case portInserted:
					this.Type           = NotificationType.PortInserted;
					return true;
				case portRemoved:
					this.Type           = NotificationType.PortRemoved;
					return true;
				case diskInserted:
					this.Type           = NotificationType.DiskInserted;
					return true;
				case diskRemoved:
					this.Type           = NotificationType.DiskRemoved;
					return true;
				case pinUnblocked:
					this.Type           = NotificationType.PinUnblocked;
					return true;
				case deviceInformationChanged:
					this.Type           = NotificationType.DeviceInformationChanged;
					return true;
				default:
					this.parameter = null;
					return false;
			}
		}
		#endregion
	}
}
