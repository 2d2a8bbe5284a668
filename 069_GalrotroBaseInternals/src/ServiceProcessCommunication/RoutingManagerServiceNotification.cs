/*
 * Encodes and decodes the outcome of a routing request as YP or NP, optionally followed by a comma
 * and one escaped information string. In both methods the flag doesHaveNoInformation stays true
 * only for NotPerformed. The shared comparison therefore makes NotPerformed require information
 * and Performed forbid it, and any mismatch returns false.
 */
using System;
using System.Globalization;

namespace Galrotro.Base.Internals.ServiceProcessCommunication
{
	internal class RoutingManagerServiceNotification : BaseServiceMessage
	{
		private const char Comma = ',';
		private const string Performed = "YP";
		private const string NotPerformed = "NP";

		private string information;

		public enum NotificationType
		{
			Unknown = 0,
			Performed,
			NotPerformed
		}

		public NotificationType Type { get; private set; }
		public string Information
		{
			get
			{
				return information;
			}
		}

		protected override bool ExportValue(out string exported)
		{
			bool mayOrDoesHaveInformation = (information != null);
			// Stays true only for NotPerformed; the check below demands information exactly when
			// it is true.
			bool doesHaveNoInformation = true;

			switch (Type)
			{
				case NotificationType.Performed:
					doesHaveNoInformation = false;
					exported = Performed;
					break;
				case NotificationType.NotPerformed:
					exported = NotPerformed;
					break;
				default:
					exported = null;
					return false;
			}

			// NotPerformed with information x exports NP,x; Performed with any non-null
			// information, even an empty string, fails.
			if (doesHaveNoInformation != mayOrDoesHaveInformation)
			{
				exported = null;
				return false;
			}

			// Only Performed reaches this point without information, and it exports as the bare
			// code YP.
			if (!mayOrDoesHaveInformation)
			{
				return true;
			}

			string escaped = StringHandling.EscapeString(information, Comma);
			exported = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", exported, Comma.ToString(CultureInfo.InvariantCulture), escaped);

			return true;
		}

		protected override bool ImportValue(string imported)
		{
			information = null;

			string[] imports = imported.Split(Comma);
			int fieldCount = imports.Length;

			// One or two fields are valid because the escaped information string contains no raw
			// comma.
			if (fieldCount != 1 && fieldCount != 2)
			{
				Type = NotificationType.Unknown;
				return false;
			}

			bool mayOrDoesHaveInformation = (fieldCount == 2);

			bool doesHaveNoInformation = true;

			switch (imports[0])
			{
				case Performed:
					Type = NotificationType.Performed;
					doesHaveNoInformation = false;
					break;
				case NotPerformed:
					Type = NotificationType.NotPerformed;
					break;
				default:
					Type = NotificationType.Unknown;
					return false;
			}

			// A bare NP, or YP followed by a field, is rejected and Type is reset to Unknown.
			if (doesHaveNoInformation != mayOrDoesHaveInformation)
			{
				Type = NotificationType.Unknown;
				return false;
			}

			if (!mayOrDoesHaveInformation)
			{
				return true;
			}

			string escaped = imports[1];
			bool conversionOk = StringHandling.UnescapeString(escaped, out information);
			if (!conversionOk)
			{
				// A malformed escape resets both Type and information, so no partial value
				// survives.
				Type = NotificationType.Unknown;
				information = null;
				return false;
			}

			return true;
		}

		public RoutingManagerServiceNotification(NotificationType notificationType, string information)
		{
			Type = notificationType;
			this.information = information;
		}
	}
}
