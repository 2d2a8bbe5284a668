/*
 * Reversibly escapes strings so they can sit inside comma-separated message fields. EscapeString
 * replaces percent, semicolon, colon and one caller-chosen separator with a percent sign and two
 * lowercase hex digits, and UnescapeString turns each percent-hex triple back into its character.
 * The message classes escape each text payload with a comma as the separator before joining fields
 * and unescape each field after splitting, so a split never cuts inside a value.
 */
using System;
using System.Globalization;
using System.Text;

namespace Galrotro.Base.Internals.ServiceProcessCommunication
{
	internal static class StringHandling
	{
		private const char Percent = '%';
		private const char Semicolon = ';';
		private const char Colon = ':';

		internal static string EscapeString(string original, char extraSeparator)
		{
			// Each replacement is % plus the character code in two lowercase hex digits: % becomes
			// %25, ; becomes %3b, : becomes %3a and a comma separator becomes %2c.
			string percentAsString = string.Format(
				CultureInfo.InvariantCulture,
				"{0}{1}",
				Percent, Convert.ToByte(Percent).ToString("x2", CultureInfo.InvariantCulture));

			string semicolonAsString = string.Format(
				CultureInfo.InvariantCulture,
				"{0}{1}",
				Percent, Convert.ToByte(Semicolon).ToString("x2", CultureInfo.InvariantCulture));

			string colonAsString = string.Format(
				CultureInfo.InvariantCulture,
				"{0}{1}",
				Percent, Convert.ToByte(Colon).ToString("x2", CultureInfo.InvariantCulture));

			string extraSeparatorAsString = string.Format(CultureInfo.InvariantCulture, "{0}{1}", Percent, ((byte)extraSeparator).ToString("x2", CultureInfo.InvariantCulture));

			// The capacity is only the original length; each escaped character adds two more, and
			// the builder grows to fit.
			StringBuilder result = new StringBuilder(original.Length);

			foreach (char c in original)
			{
				// Percent itself is escaped so a literal % in the input is never read as an escape
				// on the way back; with a comma separator, 50%,x becomes 50%25%2cx.
				if (c == Percent)
				{
					result.Append(percentAsString);
				}
				else if (c == Semicolon)
				{
					result.Append(semicolonAsString);
				}
				else if (c == Colon)
				{
					result.Append(colonAsString);
				}
				else if (c == extraSeparator)
				{
					result.Append(extraSeparatorAsString);
				}
				else
				{
					result.Append(c);
				}
			}

			return result.ToString();
		}

		internal static bool UnescapeString(string escaped, out string original)
		{
			original = null;

			int length = escaped.Length;
			StringBuilder result = new StringBuilder(length);
			// hexQueue is 0 outside an escape, 1 right after a percent and 2 after one hex digit;
			// the second digit raises it to 3, which emits the character.
			byte hexQueue = 0;
			byte hexResult = 0;

			foreach (char c in escaped)
			{
				if (hexQueue > 0)
				{
					byte tempForConversion;
					// Upper- and lowercase hex digits are both accepted; any other character
					// inside an escape fails the whole conversion and leaves original null.
					if (c >= '0' && c <= '9')
					{
						tempForConversion = (byte)(c - '0');
					}
					else if (c >= 'a' && c <= 'f')
					{
						tempForConversion = (byte)(c - 'a' + 10);
					}
					else if (c >= 'A' && c <= 'F')
					{
						tempForConversion = (byte)(c - 'A' + 10);
					}
					else
					{
						return false;
					}

					++hexQueue;
					// Shifting and then OR-ing builds the byte from two digits: for %2c, hexResult
					// becomes 0x2 and then 0x2c, which is appended as a comma.
					hexResult <<= 4;
					hexResult |= tempForConversion;

					if (hexQueue > 2)
					{
						hexQueue = 0;
						result.Append((char)hexResult);
						hexResult = 0;
					}
				}
				else
				{
					// Characters outside escapes are copied unchanged, including ones EscapeString
					// would have escaped.
					if (c != Percent)
					{
						result.Append(c);
					}
					else
					{
						hexQueue = 1;
					}
				}
			}

			// A string ending in % or %2 leaves an escape unfinished and is rejected.
			if (hexQueue > 0)
			{
				return false;
			}

			original = result.ToString();

			return true;
		}
	}
}
