/*
 * Encodes and decodes the single routing-manager command, Perform, as P followed by a comma and
 * one escaped parameter string. ExportValue and ImportValue both insist on that parameter, so a
 * bare P or a Perform with a null parameter fails. Any other code sets Type to Unknown.
 */
using System;
using System.Globalization;

namespace Galrotro.Base.Internals.ServiceProcessCommunication
{
	internal class RoutingManagerProcessCommand : BaseProcessMessage
	{
		private const char Comma = ',';
		private const string Perform = "P";

		private string parameter;

		public enum CommandType
		{
			Unknown = 0,
			Perform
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
			// An empty string is non-null and is accepted, exporting as P followed by a comma and
			// an empty field.
			bool mayOrDoesHaveParameter = (parameter != null);
			bool doesHaveParameter = false;

			switch (Type)
			{
				case CommandType.Perform:
					doesHaveParameter = true;
					exported = Perform;
					break;
				default:
					exported = null;
					return false;
			}

			// Perform with a null parameter fails here, and so does any object whose Type is not
			// Perform, which was already rejected in the switch.
			if (mayOrDoesHaveParameter != doesHaveParameter)
			{
				exported = null;
				return false;
			}

			if (mayOrDoesHaveParameter)
			{
				string escaped = StringHandling.EscapeString(parameter, Comma);
				exported = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", exported, Comma, escaped);
			}

			return true;
		}

		protected override bool ImportValue(string imported)
		{
			parameter = null;

			// Because export escapes commas in the parameter, a valid Perform line splits into
			// exactly two fields.
			string[] imports = imported.Split(Comma);
			int fieldCount = imports.Length;

			if (fieldCount < 1 || fieldCount > 2)
			{
				Type = CommandType.Unknown;
				return false;
			}

			bool mayOrDoesHaveParameter = false;
			if (fieldCount == 2)
			{
				mayOrDoesHaveParameter = true;
			}

			bool doesHaveParameter = false;

			switch (imports[0])
			{
				case Perform:
					doesHaveParameter = true;
					Type = CommandType.Perform;
					break;
				default:
					Type = CommandType.Unknown;
					return false;
			}

			// A bare P has one field and is rejected here, since Perform always requires its
			// parameter.
			if (mayOrDoesHaveParameter != doesHaveParameter)
			{
				Type = CommandType.Unknown;
				return false;
			}

			if (mayOrDoesHaveParameter)
			{
				string escaped = imports[1];
				bool conversionOk = StringHandling.UnescapeString(escaped, out parameter);
				if (!conversionOk)
				{
					// A malformed escape resets Type and parameter so the failure leaves no
					// partial state.
					Type = CommandType.Unknown;
					parameter = null;
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// The parameter is required by the signature, though a null still passes through and makes
		/// ExportValue fail.
		/// </summary>
		public RoutingManagerProcessCommand(CommandType commandType, string parameter)
		{
			Type = commandType;
			this.parameter = parameter;
		}
	}
}
