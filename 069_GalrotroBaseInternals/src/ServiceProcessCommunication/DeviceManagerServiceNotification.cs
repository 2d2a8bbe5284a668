/*
 * Encodes and decodes a device-manager notification as a two-letter code with at most one escaped
 * parameter after a comma. In both methods the flag haveNoParameter stays true only for
 * PinUnblocked. Comparing that flag with whether a parameter is present makes PinUnblocked require
 * a parameter, while DeviceInformationChanged and IpSixSet must have none.
 */
using System;
using System.Globalization;

namespace Galrotro.Base.Internals.ServiceProcessCommunication
{
	internal class DeviceManagerServiceNotification : BaseServiceMessage
	{
		public enum NotificationType
		{
			Unknown = 0,
			PinUnblocked,
			DeviceInformationChanged,
			IpSixSet
		}

		private const char Comma = ',';
		private const string PinUnblocked = "PU";
		private const string DeviceInformationChanged = "DI";
		private const string IpSixSet = "I6";

		private string parameter;

		public NotificationType Type { get; private set; }
		public string Parameter
		{
			get
			{
				return parameter;
			}
		}

		protected override bool ExportValue(out string exported)
		{
			bool haveParameter = true;
			if (parameter == null)
			{
				haveParameter = false;
			}

			// Stays true only for PinUnblocked, and the check below demands a parameter exactly
			// when it is true.
			bool haveNoParameter = true;

			switch (Type)
			{
				case NotificationType.PinUnblocked:
					exported = PinUnblocked;
					break;
				case NotificationType.DeviceInformationChanged:
					haveNoParameter = false;
					exported = DeviceInformationChanged;
					break;
				case NotificationType.IpSixSet:
					haveNoParameter = false;
					exported = IpSixSet;
					break;
				default:
					exported = null;
					return false;
			}

			// PinUnblocked with a null parameter gives true != false and fails;
			// DeviceInformationChanged with null gives false == false and exports a bare DI.
			if (haveNoParameter != haveParameter)
			{
				exported = null;
				return false;
			}

			if (!haveParameter)
			{
				return true;
			}

			// The comma is escaped so that the parameter always stays a single field for
			// ImportValue.
			string escaped = StringHandling.EscapeString(parameter, Comma);
			exported = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", exported, Comma.ToString(CultureInfo.InvariantCulture), escaped);

			return true;
		}

		protected override bool ImportValue(string imported)
		{
			parameter = null;

			string[] imports = imported.Split(Comma);
			int fieldCount = imports.Length;

			// A valid line has one field, or two when the parameter is present; a third field can
			// only come from a raw comma.
			if (fieldCount < 1 || fieldCount > 2)
			{
				Type = NotificationType.Unknown;
				return false;
			}

			bool haveParameter = false;
			if (fieldCount == 2)
			{
				haveParameter = true;
			}

			bool haveNoParameter = true;

			switch (imports[0])
			{
				case PinUnblocked:
					Type = NotificationType.PinUnblocked;
					break;
				case DeviceInformationChanged:
					Type = NotificationType.DeviceInformationChanged;
					haveNoParameter = false;
					break;
				case IpSixSet:
					Type = NotificationType.IpSixSet;
					haveNoParameter = false;
					break;
				default:
					Type = NotificationType.Unknown;
					return false;
			}

			// Enforces the same per-kind rule as export: a bare PU, or DI or I6 followed by a
			// field, resets Type to Unknown.
			if (haveNoParameter != haveParameter)
			{
				Type = NotificationType.Unknown;
				return false;
			}

			if (!haveParameter)
			{
				return true;
			}

			string escaped = imports[1];
			// A malformed escape resets both Type and parameter, so no partial value survives.
			bool conversionOk = StringHandling.UnescapeString(escaped, out parameter);
			if (!conversionOk)
			{
				Type = NotificationType.Unknown;
				parameter = null;
				return false;
			}

			return true;
		}

		/// <summary>
		/// There is no default here, so callers pass null explicitly for the two kinds that carry
		/// no parameter.
		/// </summary>
		public DeviceManagerServiceNotification(NotificationType notificationType, string parameter)
		{
			Type = notificationType;
			this.parameter = parameter;
		}
	}
}
