/*
 * Encodes and decodes a start or stop notification as text. Started is S followed by an escaped
 * domain name and user name, each after a comma, and Stopped is a bare P. Both methods enforce
 * that pairing and return false otherwise, and escaping keeps commas inside either name from
 * changing the field count.
 */
using System;
using System.Globalization;

namespace Galrotro.Base.Internals.ServiceProcessCommunication
{
	internal class GeneralProcessNotification : BaseProcessMessage
	{
		private const char Comma = ',';
		private const string Started = "S";
		private const string Stopped = "P";

		private string domainName;
		private string userName;

		public enum NotificationType
		{
			Unknown = 0,
			Started,
			Stopped
		}

		public NotificationType Type { get; private set; }
		public string DomainName
		{
			get
			{
				return domainName;
			}
		}
		public string UserName
		{
			get
			{
				return userName;
			}
		}

		protected override bool ExportValue(out string exported)
		{
			// The names count as present only when both are non-null, so with just one set,
			// Started fails and Stopped still exports a bare P without it.
			bool optionalParametersPresent = true;
			if (domainName == null || userName == null)
			{
				optionalParametersPresent = false;
			}

			// Set true only for Started, the one kind that requires both names.
			bool mandatoryParametersPresent = false;

			switch (Type)
			{
				case NotificationType.Started:
					mandatoryParametersPresent = true;
					exported = Started;
					break;
				case NotificationType.Stopped:
					exported = Stopped;
					break;
				default:
					exported = null;
					return false;
			}

			if (optionalParametersPresent != mandatoryParametersPresent)
			{
				exported = null;
				return false;
			}

			if (optionalParametersPresent)
			{
				string escapedA = StringHandling.EscapeString(domainName, Comma);
				string escapedB = StringHandling.EscapeString(userName, Comma);
				// The format uses {1} for both commas, so Started with domain d and user u gives
				// S,d,u.
				exported = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}{1}{3}", exported, Comma, escapedA, escapedB);
			}

			return true;
		}

		protected override bool ImportValue(string imported)
		{
			domainName = null;
			userName = null;

			string[] imports = imported.Split(Comma);
			int fieldCount = imports.Length;

			// Only 1 field (bare code) or 3 fields (code, domain, user) are valid; 2 or 4 or more
			// are refused before the code is read.
			switch (fieldCount)
			{
				case 1:
				case 3:
					break;
				default:
					Type = NotificationType.Unknown;
					return false;
			}

			bool optionalParametersPresent = false;
			if (fieldCount == 3)
			{
				optionalParametersPresent = true;
			}

			bool mandatoryParametersPresent = false;

			switch (imports[0])
			{
				case Started:
					mandatoryParametersPresent = true;
					Type = NotificationType.Started;
					break;
				case Stopped:
					Type = NotificationType.Stopped;
					break;
				default:
					Type = NotificationType.Unknown;
					return false;
			}

			if (optionalParametersPresent != mandatoryParametersPresent)
			{
				Type = NotificationType.Unknown;
				return false;
			}

			if (optionalParametersPresent)
			{
				string escapedDomainName = imports[1];
				string escapedUserName = imports[2];
				// The && stops at a failed domain conversion, leaving the user name unconverted;
				// both are reset to null below either way.
				bool allConversionsOk = StringHandling.UnescapeString(escapedDomainName, out domainName) && StringHandling.UnescapeString(escapedUserName, out userName);
				if (!allConversionsOk)
				{
					Type = NotificationType.Unknown;
					domainName = null;
					userName = null;
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Both names default to null, which passes export only for Stopped; Started needs both
		/// names supplied.
		/// </summary>
		public GeneralProcessNotification(NotificationType notificationType, string domainName = null, string userName = null)
		{
			Type = notificationType;
			this.domainName = domainName;
			this.userName = userName;
		}
	}
}
