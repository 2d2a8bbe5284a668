/*
 * Encodes and decodes a device-manager command as a two-letter code, optionally followed by a
 * comma and one escaped parameter string. Both directions apply the same rule per command.
 * UnblockPin, SetIpSettings, EnableIpSix, DisableIpSix and MoveRndisBindingPathAfter must carry a
 * parameter, while StartWlanService and ConfigureWlanApiSecurity must not, and any violation
 * returns false. The parameter passes through StringHandling so an embedded comma never adds a
 * field.
 */
using System;
using System.Globalization;

namespace Galrotro.Base.Internals.ServiceProcessCommunication
{
	internal class DeviceManagerProcessCommand : BaseProcessMessage
	{
		private const char Comma = ',';
		private const string UnblockPin = "UP";
		private const string SetIpSettings = "IP";
		private const string StartWlanService = "WL";
		private const string EnableIpSix = "E6";
		private const string DisableIpSix = "D6";
		private const string MoveRndisBindingPathAfter = "RB";
		private const string ConfigureWlanApiSecurity = "CS";

		private string parameter;

		public enum CommandType
		{
			Unknown = 0,
			UnblockPin,
			SetIpSettings,
			StartWlanService,
			EnableIpSix,
			DisableIpSix,
			MoveRndisBindingPathAfter,
			ConfigureWlanApiSecurity
		}

		public CommandType Type { get; private set; }
		public string Parameter
		{
			get
			{
				return parameter;
			}
		}

		protected override bool ExportValue(out string exported)
		{
			// A non-null parameter counts as present even when empty; UnblockPin with an empty
			// string exports as UP followed by a bare comma.
			bool mayHaveParameter = (parameter != null);
			bool doesHaveParameter = false;

			switch (Type)
			{
				case CommandType.UnblockPin:
					doesHaveParameter = true;
					exported = UnblockPin;
					break;
				case CommandType.SetIpSettings:
					doesHaveParameter = true;
					exported = SetIpSettings;
					break;
				case CommandType.StartWlanService:
					doesHaveParameter = false;
					exported = StartWlanService;
					break;
				case CommandType.EnableIpSix:
					doesHaveParameter = true;
					exported = EnableIpSix;
					break;
				case CommandType.DisableIpSix:
					doesHaveParameter = true;
					exported = DisableIpSix;
					break;
				case CommandType.MoveRndisBindingPathAfter:
					doesHaveParameter = true;
					exported = MoveRndisBindingPathAfter;
					break;
				case CommandType.ConfigureWlanApiSecurity:
					doesHaveParameter = false;
					exported = ConfigureWlanApiSecurity;
					break;
				default:
					exported = null;
					return false;
			}

			// Rejects, for example, StartWlanService with a parameter or UnblockPin without one,
			// and resets exported to null so no partial code escapes.
			if (mayHaveParameter != doesHaveParameter)
			{
				exported = null;
				return false;
			}

			if (mayHaveParameter)
			{
				// A parameter a,b is escaped to a%2cb, so SetIpSettings with it exports as
				// IP,a%2cb.
				string escaped = StringHandling.EscapeString(parameter, Comma);
				exported = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", exported, Comma, escaped);
			}

			return true;
		}

		protected override bool ImportValue(string imported)
		{
			// Cleared up front so a rejected import never leaves an earlier parameter visible.
			parameter = null;

			string[] imports = imported.Split(Comma);
			int fieldCount = imports.Length;

			// Because export escapes commas inside the parameter, a valid line has at most two
			// fields; more means raw commas and is refused.
			if (fieldCount < 1 || fieldCount > 2)
			{
				Type = CommandType.Unknown;
				return false;
			}

			bool mayHaveParameter = false;
			if (fieldCount == 2)
			{
				mayHaveParameter = true;
			}

			bool doesHaveParameter = false;

			switch (imports[0])
			{
				case UnblockPin:
					doesHaveParameter = true;
					Type = CommandType.UnblockPin;
					break;
				case SetIpSettings:
					doesHaveParameter = true;
					Type = CommandType.SetIpSettings;
					break;
				case StartWlanService:
					doesHaveParameter = false;
					Type = CommandType.StartWlanService;
					break;
				case EnableIpSix:
					doesHaveParameter = true;
					Type = CommandType.EnableIpSix;
					break;
				case DisableIpSix:
					doesHaveParameter = true;
					Type = CommandType.DisableIpSix;
					break;
				case MoveRndisBindingPathAfter:
					doesHaveParameter = true;
					Type = CommandType.MoveRndisBindingPathAfter;
					break;
				case ConfigureWlanApiSecurity:
					doesHaveParameter = false;
					Type = CommandType.ConfigureWlanApiSecurity;
					break;
				default:
					Type = CommandType.Unknown;
					return false;
			}

			// The field count must match the command's rule, so a bare UP or WL with a trailing
			// field resets Type to Unknown.
			if (mayHaveParameter != doesHaveParameter)
			{
				Type = CommandType.Unknown;
				return false;
			}

			if (mayHaveParameter)
			{
				string escaped = imports[1];
				bool conversionOk = StringHandling.UnescapeString(escaped, out parameter);
				if (!conversionOk)
				{
					// On a malformed escape both Type and parameter are reset, so a failed import
					// can be recognised from Type alone.
					Type = CommandType.Unknown;
					parameter = null;
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// The parameter defaults to null, which passes export only for StartWlanService and
		/// ConfigureWlanApiSecurity; the other commands fail in ExportValue unless one is given.
		/// </summary>
		public DeviceManagerProcessCommand(CommandType commandType, string parameter = null)
		{
			Type = commandType;
			this.parameter = parameter;
		}
	}
}
