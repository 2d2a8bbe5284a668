using System;
using System.Diagnostics;
using System.Net;
using System.Text;

using Galrotro.Base.Contracts;

namespace Galrotro.Common
{
	/// <summary>
	/// Formats values for log lines and checks stored values against their expected format
	/// and length.
	/// </summary>
	public static class FormatHandler
	{
		#region Membermethods
		/// <summary>
		/// Short form of a flag for log lines.
		/// </summary>
		/// <param name="value">flag to show</param>
		/// <returns>"T" for true, "F" for false</returns>
		public static string TF(this bool value)
		{
			return value ? "T" : "F";
		}

		/// <summary>
		/// Cuts a value to its maximum length. Sets changed when the value was cut and leaves
		/// it as it is otherwise, so several checks can share one flag.
		/// </summary>
		/// <param name="name">name of the value, for the log</param>
		/// <param name="value">value to check, may be null</param>
		/// <param name="maxLength">maximum number of characters</param>
		/// <param name="changed">set to true when the value was cut</param>
		/// <returns>the value, cut to maxLength</returns>
		public static string Check(string name, string value, int maxLength, ref bool changed)
		{
			if ((value != null) && (value.Length > maxLength))
			{
				CommonLogger.CL.Log(TraceLevel.Warning, "FormatHandler.Check: {0} cut from {1} to {2} characters", name, value.Length, maxLength);
				value = value.Substring(0, maxLength);
				changed = true;
			}

			return value;
		}

		/// <summary>
		/// Checks a value against its format, with an empty value not allowed.
		/// </summary>
		/// <param name="value">value to check, may be null</param>
		/// <param name="formatType">expected format</param>
		/// <returns>the value in its stored form</returns>
		public static string Check(string value, FormatType formatType)
		{
			return Check(value, formatType, false);
		}

		/// <summary>
		/// Brings a value into its stored form: trimmed, never null, and for phone numbers and
		/// prefixes without separators (blanks, '-', '/', '.', brackets). A value that does not
		/// fit its format, or is empty where that is not allowed, is kept and logged as a
		/// warning.
		/// </summary>
		/// <param name="value">value to check, may be null</param>
		/// <param name="formatType">expected format</param>
		/// <param name="emptyAllowed">true when an empty value is valid</param>
		/// <returns>the value in its stored form</returns>
		public static string Check(string value, FormatType formatType, bool emptyAllowed)
		{
			string result = (value == null) ? string.Empty : value.Trim();

			if (result.Length == 0)
			{
				if (!emptyAllowed)
				{
					CommonLogger.CL.Log(TraceLevel.Warning, "FormatHandler.Check: empty value for " + formatType);
				}

				return result;
			}

			bool valid;
			switch (formatType)
			{
				case FormatType.PhoneNumber:
					result = RemoveSeparators(result);
					valid = IsDialString(result, "0123456789*#");
					break;

				case FormatType.PhonePrefix:
					result = RemoveSeparators(result);
					valid = IsDialString(result, "0123456789");
					break;

				case FormatType.TrunkPrefix:
					result = RemoveSeparators(result);
					valid = IsDigits(result);
					break;

				case FormatType.IpAddress:
					IPAddress address;
					valid = IPAddress.TryParse(result, out address);
					break;

				case FormatType.EmailAddress:
					int at = result.IndexOf('@');
					valid = (at > 0) && (at == result.LastIndexOf('@')) && (at < result.Length - 1) && (result.IndexOf(' ') < 0);
					break;

				case FormatType.Url:
					Uri uri;
					valid = Uri.TryCreate(result, UriKind.Absolute, out uri);
					break;

				default:
					valid = true;
					break;
			}

			if (!valid)
			{
				CommonLogger.CL.Log(TraceLevel.Warning, "FormatHandler.Check: '{0}' is no valid {1}", result, formatType);
			}

			return result;
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Removes the separators people write into phone numbers.
		/// </summary>
		private static string RemoveSeparators(string value)
		{
			StringBuilder builder = new StringBuilder(value.Length);
			foreach (char c in value)
			{
				if ((c != ' ') && (c != '-') && (c != '/') && (c != '.') && (c != '(') && (c != ')'))
				{
					builder.Append(c);
				}
			}

			return builder.ToString();
		}

		/// <summary>
		/// True when value is an optional leading '+' followed by allowed characters only.
		/// </summary>
		private static bool IsDialString(string value, string allowed)
		{
			int start = value.StartsWith("+", StringComparison.Ordinal) ? 1 : 0;
			if (start >= value.Length)
			{
				return false;
			}

			for (int i = start; i < value.Length; i++)
			{
				if (allowed.IndexOf(value[i]) < 0)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// True when value holds the digits 0-9 only.
		/// </summary>
		private static bool IsDigits(string value)
		{
			foreach (char c in value)
			{
				if ((c < '0') || (c > '9'))
				{
					return false;
				}
			}

			return true;
		}
		#endregion
	}
}
